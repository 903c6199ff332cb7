/*
 * Keeps query-to-teach string pairs keyed by query, holding only the first teach string given for
 * each query, and copies the pair count every physics step.
 */
using UnityEngine;
using System.Collections.Generic;
using CleverCrow.Fluid.BTs.Trees;

public class MessageManager : MonoBehaviour {

    public Dictionary<string, string> messageList = new Dictionary<string, string>();
    public int curMessageQSize;

    public void MessageHandler(string queryString, string teachString)
    {
        if (!messageList.ContainsKey(queryString))
        {
            messageList.Add(queryString, teachString);
        }
    }

    void FixedUpdate() {

        curMessageQSize = messageList.Count;
    }
}
