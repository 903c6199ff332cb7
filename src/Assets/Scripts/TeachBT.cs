using UnityEngine;
using System.Linq;
using CleverCrow.Fluid.BTs.Trees;

public class TeachBT : MonoBehaviour {

	public GameObject stateManagerObj;
	public GameObject currentBTObj;
	public GameObject actionManagerObj;
	StateManager stateManagerThis;
	StateManager stateManagerThat;
	ActionManager actionManagerThis;
	public CurrentBT currentBTThis;
	
	public bool _teachingAllowedC; // scenario setting teaching
	public bool _justTaughtC;
	public bool _localWaitF;
	
	public string currentRequest; // local request in the learner based on state

	bool _localWaitC;
	bool _waitCheckC;
	bool _coolDownCheckC;
	// Use this for initialization
	void Start () {
		
		stateManagerThis =stateManagerObj.GetComponent<StateManager>();
		currentBTThis =currentBTObj.GetComponent<CurrentBT>();
		actionManagerThis=actionManagerObj.GetComponent<ActionManager>();
		
		_teachingAllowedC= stateManagerThis._regLearnF | stateManagerThis._ephiLearnF | stateManagerThis._bufferLearnF | stateManagerThis._passLearnF;

		}
	
	void FixedUpdate () {
		// check if teaching is possible
		_waitCheckC=actionManagerThis.WaitCheck();
		_coolDownCheckC=actionManagerThis.CoolDownCheck();// for the first few states 

		if (_teachingAllowedC && !stateManagerThis._learnRequestF && 
				!_waitCheckC && !_coolDownCheckC && 
				stateManagerThis.requestingRobot!=null && 
				!stateManagerThis._treasureOnBoardF) {
			
			// get gameObject of the requesting robot from teacher state
			GameObject requestingRobot = stateManagerThis.requestingRobot;

			// get requesting robot state
			stateManagerThat = requestingRobot.GetComponent<StateActionAccess>().stateManager_this;

			// for regular learning robot  - will always teach until asked		

			if (stateManagerThis.KnownConditions.Contains(stateManagerThat.queryString) && !stateManagerThat._isTaughtF){
				
				stateManagerThis._teachStateF = true;
				// get the query to match the conditon and find the full bt
				stateManagerThis.queriedString = stateManagerThat.queryString;

				// find teach level
				stateManagerThis.teachString = InitiateTeaching();

				// send teach with ephegenetic start string as learnString to be fed to the learner
				stateManagerThat.learntString = stateManagerThis.teachString;

				//add the taught condition to the stack and queriedTeach stack
				stateManagerThat.KnownConditions.Add(stateManagerThat.queryString);
				
				// add to the queriedValues structure to assign values in non full training settings
				stateManagerThis.QueriednTaught.Add(stateManagerThat.queryString);

				// tell learner to start the ephegenetics
				stateManagerThat._ephiSetF=true;
				// changethe taught flag
				stateManagerThat._isTaughtF = true;

				// start the compiling process
				stateManagerThat._compileBTF=true;

				// activate wait buffer -> set waiting flag so the other robot does not send more requests
				stateManagerThis._waitF=true;

				// cold dowm to allow for teach -related activites to finish
				stateManagerThis._coolDownF=true;
				//instead of directly invoking learner BT set the teaching prosprites for learner and teacher state
				// reset random walk behavior to ensure teacher starts moving and does not stall
				stateManagerThis._randomWalkStateF=false; 

				//update metrics
				stateManagerThis.teachResponseCount++;
				stateManagerThat.directLearntCount++;
				stateManagerThat.memoryTimer=0.0f;
				stateManagerThis.memoryTimer=0.0f;
				}

			}

	}

	string InitiateTeaching(){
		string learntString="";
		// search through the current satck to find FUll for the learner BT
		foreach (var item in currentBTThis.modBTList){
			if (item.Contains(stateManagerThat.queryString)) {learntString=item; break;}
		}
		return learntString;
	}
}
