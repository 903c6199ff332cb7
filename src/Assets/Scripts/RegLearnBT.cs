using UnityEngine;
using System.Linq;
using CleverCrow.Fluid.BTs.Trees;

public class RegLearnBT : MonoBehaviour
{

    public GameObject stateManagerObj;
    public GameObject messageManagerObj;
	public GameObject actionManagerObj;
    StateManager stateManagerThis;
    MessageManager messageManagerThis;
	ActionManager actionManagerThis;

	public bool _checkBufferC;
	public bool _learningAllowedC;
	public int _waitTimeCount;
	public int _waitLimit;
	public int _coolDownCount;
	public int _coolDownLimit;
	public string currentCondition;
	bool _localWaitC;
	bool _waitCheckC;
	bool _coolDownCheckC;

	private void Start()
    {


        stateManagerThis = stateManagerObj.GetComponent<StateManager>();
        messageManagerThis = messageManagerObj.GetComponent<MessageManager>();
		actionManagerThis = actionManagerObj.GetComponent<ActionManager>();
        
		_checkBufferC = false;
		// check if any learning is allowed in the current scenario
		_learningAllowedC = stateManagerThis._regLearnF | stateManagerThis._ephiLearnF | stateManagerThis._bufferLearnF | stateManagerThis._passLearnF;
    }

    void FixedUpdate()
    {
		// check if robot can learn from teachers
       
		_waitCheckC=actionManagerThis.WaitCheck();
		_coolDownCheckC=actionManagerThis.CoolDownCheck();

		// if tagerted treasure sensed & cp not sensed then request to learn
		if (	_learningAllowedC && 
				!_waitCheckC && 
				!_coolDownCheckC && 
				!stateManagerThis._teachStateF && 
				stateManagerThis._tsrDetectedF && 
				stateManagerThis._tsrEnableF && 
				!stateManagerThis._treasureOnBoardF) 
			{
			// check for  treasure target to gather string
			if (stateManagerThis.tsrObject != null){
				string tagName=stateManagerThis.tsrObject.tag;
				currentCondition="tsrObject.tag==\"" + tagName + "\"";
				} else{
					currentCondition="";
					}

			// check if learning condition is known
			if (!stateManagerThis.KnownConditions.Contains(currentCondition)) {

				// if in buffered learning mode then check the buffer before sending out a learn request
				if (stateManagerThis._bufferLearnF){
					// check if current condition is in the buffer message
					_checkBufferC = messageManagerThis.messageList.ContainsKey(currentCondition);
					}else{
						_checkBufferC = false;
					}
					// if no learning  in the buffer
					if (!_checkBufferC){
						 actionManagerThis.LearnRequest(currentCondition);
						 }

					} 
				}
    }


}
