/*
 * Keeps StateManager.robotsInComsRange in step with BigRobot-tagged colliders entering and leaving
 * a sphere trigger, and scans that list on every physics step. The first robot in list order that
 * asks to learn and has not been taught becomes this robot's requestingRobot. Robots in teaching
 * state with a non-empty teach string pass their queried and taught strings to MessageManager,
 * unless this robot's _ephiLearnF is set. Nothing is scanned while this robot has its own pending
 * learn request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Unity.VisualScripting;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class CommsSensor : MonoBehaviour
{
    //Private StateManager
    private StateManager stateManagerThis;
    //Other StateManager
    public StateManager stateManagerThat;
    //MessageManger
    public MessageManager messageManagerThis;
    //TeachingRobot
    public List<GameObject> teachingRobots = new List<GameObject>();
    
    public GameObject stateManagerObj;
    public GameObject messageManagerObj;
    public int messageQSize;
    public int listLength;
    
    private bool _reqRobotSetC;
    
    //Start is only called once
    void Start()
    {
        stateManagerThis = stateManagerObj.GetComponent<StateManager>();
        messageManagerThis = messageManagerObj.GetComponent<MessageManager>();
        //Set communication range
        gameObject.GetComponent<SphereCollider>().radius = stateManagerThis.comsSensorRange;
    }

    private void FixedUpdate()
    {
        _reqRobotSetC = false;
        if ((stateManagerThis.robotsInComsRange.Count != 0) && (stateManagerThis._learnRequestF == false))
        {
            foreach (GameObject candidateRobot in stateManagerThis.robotsInComsRange)
            {
                // Every robot in range must carry a StateActionAccess component.
                stateManagerThat = candidateRobot.GetComponent<StateActionAccess>().stateManager_this;
                if (stateManagerThat._learnRequestF && !stateManagerThat._isTaughtF && _reqRobotSetC == false)
                {//Learning & Teaching to robot(s) who wants to learn
                    stateManagerThis.requestingRobot = candidateRobot;
                    _reqRobotSetC = true;                    
                }
                else if (stateManagerThat._teachStateF && stateManagerThat.teachString != "" && !stateManagerThis._ephiLearnF)
                {//This part for teaching robots in proximity – teach if learn request (also learn if teach)
                    messageManagerThis.MessageHandler(stateManagerThat.queriedString, stateManagerThat.teachString);
                }
            }

            // Clears requestingRobot when no learner was found this step; when the scan is
            // skipped, the previous value is kept.
            stateManagerThis.requestingRobot = _reqRobotSetC == false ? null : stateManagerThis.requestingRobot; 
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        // The Contains check stops repeated enter events from listing a robot twice.
        if (other.tag == "BigRobot" && !stateManagerThis.robotsInComsRange.Contains(other.gameObject))
        {//Register robots in coms range
            stateManagerThis.robotsInComsRange.Add(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "BigRobot" && stateManagerThis.robotsInComsRange.Contains(other.gameObject))
        {//Register robots leaving
            stateManagerThis.robotsInComsRange.Remove(other.gameObject);
        }
    }
}
