using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using CleverCrow.Fluid.BTs.Trees;

/// <summary>
/// Each fixed step does one of two things. In buffer mode it asks for teaching on the sensed
/// treasure's tag. In passive mode it takes one unknown message from the shared buffer. Buffer mode
/// wins when both flags are set.
/// </summary>
public class PassLearnBT : MonoBehaviour
{

    public GameObject stateManagerObj;
    public GameObject messageManagerObj;
    StateManager stateManagerThis;
    MessageManager messageManagerThis;

    public string currentCondition;

    private void Start()
    {

        stateManagerThis = stateManagerObj.GetComponent<StateManager>();
        messageManagerThis = messageManagerObj.GetComponent<MessageManager>();
    }

    void FixedUpdate()
    {

        // check if Passive learning is enabled
        if (stateManagerThis._bufferLearnF)
        {

            // if tagerted treasure sensed & cp not sensed then request to learn
            if (stateManagerThis._tsrDetectedF && stateManagerThis._tsrEnableF && !stateManagerThis._treasureOnBoardF)
            {

                // check for  treasure target to gather string
                if (stateManagerThis.tsrObject != null)
                {

                    string tagName = stateManagerThis.tsrObject.tag;
                    // This string is the key for both messageList and KnownConditions, so teachers
                    // must write exactly this form; e.g. tag Treasure_R gives
                    // tsrObject.tag=="Treasure_R".
                    currentCondition = "tsrObject.tag==\"" + tagName + "\"";
                }
                else
                {
                    currentCondition = "";
                }

                // check if learning condition is known
                if (!stateManagerThis.KnownConditions.Contains(currentCondition))
                {

                    CheckBufferMessages(currentCondition, 1);
                }

                else
                {
                    // An already known condition drops its pending message so it is not applied
                    // twice.
                    messageManagerThis.messageList.Remove(currentCondition);
                }
            }

        } else if (stateManagerThis._passLearnF)
        {
            // passive learning
            if (messageManagerThis.messageList.Count != 0)
            {
                // Keys are copied first so entries can be removed inside the loop.
                List<string> tempKeys = messageManagerThis.messageList.Keys.ToList();
                foreach (string i in tempKeys)
                {
                    if (!stateManagerThis.KnownConditions.Contains(i))
                    {
                        CheckBufferMessages(i, 2);
                        // Known messages ahead of it are removed; later ones wait for the next
                        // step.
                        break; // one message a step: CurrentBT builds the tree from the one learntString
                    }
                    else
                    {
                        messageManagerThis.messageList.Remove(i);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Does nothing if no message exists yet, so a buffer request retries every step until one
    /// arrives. typeChk 1 counts a buffer learning, 2 a passive one; other values learn without
    /// counting.
    /// </summary>
    void CheckBufferMessages(string currentCondition, int typeChk)
    {

        if (messageManagerThis.messageList.ContainsKey(currentCondition))
        {
            if (typeChk == 1) { stateManagerThis.bufferLearntCount++; }
            if (typeChk == 2) { stateManagerThis.passiveLearntCount++; }
            // get current teach in buffer
            string teachBT;
            // ContainsKey was checked above, so teachBT receives the stored value.
            messageManagerThis.messageList.TryGetValue(currentCondition, out teachBT);

            // add learnt string to state
            stateManagerThis.learntString = teachBT;
            // add to known conditions list
            stateManagerThis.KnownConditions.Add(currentCondition);
            // reset is taught flag
            stateManagerThis._isTaughtF = false;
            // reset learning flag
            stateManagerThis._learnRequestF = false;
            // start compiling BT
            stateManagerThis._compileBTF = true;
            // remove current Condition from the message buffer
            messageManagerThis.messageList.Remove(currentCondition);
        }
    }
}
