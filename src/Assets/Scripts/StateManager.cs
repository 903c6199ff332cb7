using UnityEngine;
using System.Collections.Generic;

public class StateManager : MonoBehaviour {

	public List<Collider> CollisionList = new List<Collider>();
	public List<string> KnownConditions = new List<string>();
	public List<string> QueriednTaught = new List<string>();

	// contains list of robots in the coms range as these are only ones to be queried
	public List<GameObject> robotsInComsRange = new List<GameObject>();

	/* 
	This scripts manages the state of the Robot to be used by the BT
	*/

	// flag for setting max wait time
	public int waitLimit=1000;
	public int coolDownLimit=1000;
	public int coolDownCount=1000;
	// communication sensor range
	public float comsSensorRange=300;

	// state flags
	public bool _runStateF;
	public bool _askStateF;
	public bool _learnRequestF;  
	public bool _teachStateF;
	public bool _randomWalkStateF;
	public bool _canTeachF;
	public bool _isTaughtF;
	public bool _compileBTF;
	public bool _compileBTCompleteF;
	public bool _resetBTF;

	public bool _collisionDetectedF;
    public bool _tsrDetectedF;
    public bool _treasureOnBoardF;
    public bool _knownTreasureF;
	public bool _collectionStateF;
	public bool _inZoneF;
	public bool _tsrEnableF;
	public bool _waitF;
	public bool _coolDownF; 
	// setting teaching
	public bool _ephiSetF;
	public bool _ephiLearnF;
	public bool _regLearnF;
	public bool _bufferLearnF;
	public bool _passLearnF;

	// queries and teaching strings
	public string queryString; // used by asker
	public string queriedString; // used by teacher
	public string teachString; // used by the teacher
	public string learntString; // used by the learner
	// tsr target object
	public GameObject tsrObject; 

	// desired collection point
	public GameObject currentCP;
	public GameObject currentZone;

	public GameObject requestingRobot;
	public GameObject dummyObject;
	public GameObject trialManagerObj;
	public TrialManager trialManagerThis;
	public GameObject comsSensorObj;

	// collection counts
	public int pickedT1;
	public int pickedT2;
	public int pickedT3;
	public int pickedT4;

	// tge robot type for initialization
	public int robotType;

	// wait count var
	public int waitTimeCount;
	// memory durtion -  potent. simd by after how much time should new entries be made across con, teach or asks
	public float memoryDuration;
	public float memoryTimer;
	public int queryCounter;

	//store metrics
	public int directLearntCount;
	public int bufferLearntCount;
	public int passiveLearntCount;
	public int teachResponseCount;
	public int targetsCarriedCount;

	void Awake(){
		// init flags
		_collisionDetectedF = false;
		_inZoneF = false;
		_tsrDetectedF = false;
		_treasureOnBoardF = false;
		_compileBTF = false;
		_compileBTCompleteF = false;
		_runStateF = true;  // run state is true by default
		_randomWalkStateF = true;
		_askStateF = false;
		_learnRequestF = false;
		_teachStateF = false;
		_knownTreasureF=false;
		_collectionStateF=false;
		_tsrEnableF=true;
		_waitF = false;
		_canTeachF = false;
		_isTaughtF =false;
		_resetBTF = false;
		tsrObject=dummyObject;

		// init strings
		queryString="";
		teachString="";
		learntString="";
		queriedString="";
		robotType=0;

		memoryTimer = 0.0f;

		trialManagerObj = GameObject.FindGameObjectWithTag("TrialManager");
		trialManagerThis=trialManagerObj.GetComponent<TrialManager>();
		
		} // end of awake
	
	void OnEnable() {
		InitializeRobot(trialManagerThis.robotType, trialManagerThis.robotMode,trialManagerThis.comsRange, trialManagerThis.memoryDuration);
		}

	// Use this for initialization
	void Start () {
	}

	public void InitializeRobot(int rtType, string selectedScenario, int comsRange, float memoryDura){

		robotType = rtType;
		// assigned to the sensor variable
		var comsSensorScript = comsSensorObj.GetComponent<SphereCollider>();
		// adjust the range from played inputs
		comsSensorScript.radius=comsRange;
		comsSensorRange=comsRange;
		memoryDuration = memoryDura;
		// set up levels of learning for the robot --hard coded based on input interface
		if (selectedScenario=="NL")
			// No learning
			{
			_regLearnF = false;
			_passLearnF=false;
			_ephiLearnF = false;
			_bufferLearnF = false;
			}

		else if (selectedScenario=="RL")
			// Regular Learning
			{
			_regLearnF = true;
			_passLearnF=false;
			_ephiLearnF = false;
			_bufferLearnF = false;
			}

		else if (selectedScenario=="PL")
			// Passive Learning
			{
			_canTeachF = false;
			_regLearnF = false;
			_passLearnF = true;
			_ephiLearnF = false;
			_bufferLearnF = false;
			}
		
		else if (selectedScenario=="PLB")
			// Passive Learning Buffered
			{
			_canTeachF = false;
			_regLearnF = false;
			_passLearnF = false;
			_ephiLearnF = false;
			_bufferLearnF = true;
			}

		else if (selectedScenario=="EL")
			// Epigenetic Learning
			{
			_canTeachF = false;
			_regLearnF = false;
			_passLearnF = false;
			_ephiLearnF = true;
			_bufferLearnF = false;
			}

	}
}
