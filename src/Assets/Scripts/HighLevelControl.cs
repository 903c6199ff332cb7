using System.Collections.Generic;
using UnityEngine;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine.UI;
using System.Linq;
using System.IO.Pipes;

//
// This is the High level control class. This class initializes the collector components and run the behavior tree after compilation from stateManager.
//
public class HighLevelControl : MonoBehaviour
{

    // list of variables being input value to the configuration window. This window is available in the unity editor in each robot
    // learning state variables
    private bool learnState;
    private bool teachState;
    private bool runState;
    private bool askState;

    //Behavior Tree related variables
    [SerializeField]
    private BehaviorTree _currentBT;

    [SerializeField]
    private Vector3 _newPosition;

    //collidingsensor related variables
    private bool collisionDetected;
    private bool randomWalkMode;
    private bool collisionAvoidanceMode;

    //GameObject references for the uschildren
    public GameObject actuator;
    private bool initTree = false;
    
    public ActuatorControl actuatorControl;
    public float startTime;
    public float currentTime;

    //Manager classes references
    public GameObject currentBT_Obj;
    public GameObject actionManager_Obj;
    public GameObject stateManager_Obj;
    public CurrentBT currentBTManager;
    public ActionManager actionManager;
    public StateManager stateManager;

    private int _firstFrame;

    private void Awake()
    {

    }

    // Start is called before the first frame update
    private void Start()
    {
        //assign state manager classes
        stateManager = stateManager_Obj.GetComponent<StateManager>();
        actionManager = actionManager_Obj.GetComponent<ActionManager>();
        actionManager.actuatorControl = actuator.GetComponent<ActuatorControl>();

        //takes a reference to currentBT class for setting up itself
        currentBTManager = currentBT_Obj.GetComponent<CurrentBT>();
    }

    void InitBT()
    {
        _currentBT = currentBTManager.currentTree;
        _firstFrame = 1;
    }

    // Picks up a newly compiled behavior tree and ticks the current one once per physics step
    private void FixedUpdate()
    {
        if(stateManager._compileBTCompleteF == true)
        {
            InitBT(); //assigns the newly compiled BT for the executor
            stateManager._compileBTCompleteF = false;
            stateManager._compileBTF = false;
        }
        _currentBT.Tick();  //Execute one time from beginning to end and so on forever
    }
    
    public List<Collider> collisionList = new List<Collider>();
}
