using UnityEngine;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine.SocialPlatforms.Impl;


public class BTResult : MonoBehaviour
{
    //GameObjects
    private StateManager StateManager;
    public GameObject StateManagerObject;
    public GameObject HighLevelControl;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }
}
