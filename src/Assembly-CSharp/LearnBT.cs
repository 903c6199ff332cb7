using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-robot learning logic. Each physics step it either asks for a new condition, takes an answer
/// already in the message buffer, or passively learns one buffered message.
/// </summary>
public class LearnBT : MonoBehaviour
{
    public GameObject stateManager_Obj;
    public GameObject messageManager_Obj;
    
    private StateManager stateManagerThis;
    private MessageManager messageManager_this;
    
    public bool _checkBufferC;
    public bool _learningAllowedC;
    public int _waitTimeCount;
    public int _waitLimit;
    public int _coolDownCount;
    public int _coolDownLimit;
    public string currentCondition;
    
    private bool _localWaitC;
    private bool _waitCheckC;
    private bool _coolDownCheckC;


    // Start is called before the first frame update
    void Start()
    {
        //reference to statemanager class and messagemanager class
        stateManagerThis = stateManager_Obj.GetComponent<StateManager>();
        messageManager_this = messageManager_Obj.GetComponent<MessageManager>();

        //reset _checkBufferC to 0
        _checkBufferC = false;
        
        //based upon selection of scenario the flagger is set at different classes to update its learning parameters
        _learningAllowedC = stateManagerThis._regLearnF | stateManagerThis._ephiLearnF | stateManagerThis._bufferLearnF | stateManagerThis._passLearnF;
    }

    // Called once per physics step
    void FixedUpdate()
    {
        // Both checks run every step, even when learning is off, because they advance the wait and
        // cool-down counters. WaitCheck runs first, so a wait that times out hands over to the
        // cool-down in the same step.
        _waitCheckC = WaitCheck();
        _coolDownCheckC = CoolDownCheck();

        //only when learning is allowed and wait and cool down are disabled
        if (_learningAllowedC && !_waitCheckC && !_coolDownCheckC)
        {
            //if tsr is detected at the condition only robot has not got the treasure  
            if (stateManagerThis._tsrDetectedF && stateManagerThis._tsrEnableF && !stateManagerThis._treasureOnBoardF)
            {
                //extract current condition string only if the tsr object is not null
                currentCondition = stateManagerThis.tsrObject != null ? "tsrObject.tag==\"" + stateManagerThis.tsrObject.tag + "\"" : "";
                //Check if known conditions does not contain current condition
                if (stateManagerThis.KnownConditions.Contains(currentCondition) == false)
                {
                    // The buffer is consulted only in buffer mode; otherwise an unknown condition
                    // always leads to a learn request.
                    _checkBufferC = stateManagerThis._bufferLearnF ? CheckBufferMessages(currentCondition) : false; ; //check buffer
                    if (_checkBufferC == false)
                    {
                        LearnRequest(currentCondition);
                    }
                }

            }
            else if (stateManagerThis._passLearnF == true)
            {
                if (messageManager_this.messageList.Count != 0) //empty buffer check
                {
                    // Iterates over a copy of the keys because CheckBufferMessages removes
                    // entries, and changing a Dictionary while enumerating it throws.
                    foreach (string key in new List<string>(messageManager_this.messageList.Keys))
                    {
                        if (!stateManagerThis.KnownConditions.Contains(key))  //filtring loop to exclude already known conditions
                        {
                            CheckBufferMessages(key);
                            break; // one message a step: CurrentBT builds the tree from the one learntString
                        }
                    }
                }
            }
        }
    }
    
    // Sends a learn request for the current condition and starts the wait period
    void LearnRequest(string currentCondition)
    {
        // Does nothing during cool-down or an open wait. Setting _coolDownF here has no effect
        // until the wait ends, since CoolDownCheck acts only when _waitF is false.
        if (stateManagerThis._coolDownF == false)
        {
            if (_localWaitC == false)
            {
                stateManagerThis.queryCounter += 1;
                stateManagerThis._isTaughtF = false;
                stateManagerThis._learnRequestF = true; //This updates the diagram block which results in a send message
                stateManagerThis._randomWalkStateF = false;
                stateManagerThis.queryString = currentCondition;
                _localWaitC = true;
                stateManagerThis._waitF = true; //This updates the diagram block which results in a pause where robot does not respond to any teach messages. During this period if robot receives any teach message will receive it in buffer
                stateManagerThis._coolDownF = true;
            }
        }
    }
    
    //This function checks the buffer for an already received condition and action; if found, it adds the condition to knownConditions and requests a BT compilation
    bool CheckBufferMessages(string currentCondition)
    {
        // Takes the buffered action for this condition and removes it from the buffer, so each
        // message is learnt once, then asks for a BT compilation.
        if (messageManager_this.messageList.ContainsKey(currentCondition))
        {
            string currentAction;
            messageManager_this.messageList.TryGetValue(currentCondition, out currentAction);
            
            stateManagerThis.learntString = currentAction;

            stateManagerThis.KnownConditions.Add(currentCondition); //add to known conditions
            messageManager_this.messageList.Remove(currentCondition); //remove from map
            
            stateManagerThis._isTaughtF = false;
            stateManagerThis._learnRequestF = false;
            stateManagerThis._compileBTF = true;
            
            return true;
        }
        return false;
    }
    
    // This function checks the wait status and returns 
    bool WaitCheck()
    {
        // Waits while waitTimeCount <= waitLimit. Starting from 0 with waitLimit 3, four steps
        // count up to 4 and the fifth step times out. It returns true on every one of those steps.
        if (_localWaitC == true)
        {
            if (stateManagerThis.waitTimeCount <= stateManagerThis.waitLimit) //wait for interval
            {
                stateManagerThis.waitTimeCount += 1;
            }
            else //timeout to cut the wait
            {
                _localWaitC = false;
                
                stateManagerThis._waitF = false;
                stateManagerThis._learnRequestF = false;
                stateManagerThis._teachStateF = false;
                stateManagerThis._coolDownF = true;
                stateManagerThis._randomWalkStateF = false;

                // Loads the full cool-down so CoolDownCheck starts counting from coolDownLimit.
                stateManagerThis.coolDownCount = stateManagerThis.coolDownLimit;
            }
            return true;
        }
        return false;
    }
    
    // This function checks the cool down status and updates the fields in the BT diagram block with random walk state 
    bool CoolDownCheck()
    {
        // Counts coolDownCount down with the TSR sensor off. With a limit of 3, three steps reach
        // 0 and the fourth re-enables the sensor, so it returns true four times.
        if (stateManagerThis._waitF == false)//if not in wait mode
        {
            if (stateManagerThis._coolDownF == true)
            {
                if (stateManagerThis.coolDownCount > 0) //go for cool down until reach 0
                {
                    stateManagerThis.coolDownCount -= 1;
                    stateManagerThis._isTaughtF = false;
                    stateManagerThis._learnRequestF = false;
                    stateManagerThis._teachStateF = false;
                    stateManagerThis.queryString = "";

                    //disable TSR sensor to not respond to the regions while robot is in cool down
                    stateManagerThis._tsrEnableF = false;
                }
                else //exit cooldown and start taking actions on sensors again
                {
                    stateManagerThis._tsrEnableF = true;
                    
                    stateManagerThis._coolDownF = false;
                    // Resetting the wait counter here is what lets the next LearnRequest wait its
                    // full length.
                    stateManagerThis.waitTimeCount = 0;

                    stateManagerThis.coolDownCount = stateManagerThis.coolDownLimit;
                }
                return true;
            }
        }
        return false;
    }
}
