/*
 * Drives the robot's behavior tree from the physics step. Awake caches the StateManager,
 * ActionManager and CurrentBT components and gives the actuator's ActuatorControl to the
 * ActionManager. Start takes whatever tree CurrentBT holds. Each FixedUpdate ticks that tree
 * unless StateManager reports a compile or reset in progress. When StateManager signals that
 * compiling has finished, the tree is re-read and both compile flags are cleared, so ticking
 * resumes.
 */
using UnityEngine;
using System.Collections.Generic;
using CleverCrow.Fluid.BTs.Trees;

public class MainBT : MonoBehaviour {
    public GameObject actuator;
    public float startTime;
    public float currentTime;

    public GameObject currentBTObj;
    public GameObject actionManagerObj;
    public GameObject stateManagerObj;

    public CurrentBT currentBTManagerThis;
    public ActionManager actionManagerThis;
    public StateManager stateManagerThis;
    private int firstFrame;

    public List<Collider> collisionList = new List<Collider>();
    

    [SerializeField]
    BehaviorTree currentBT;
    [SerializeField]
    private Vector3 newPosition;

     void Awake() {
        // get required handles
        stateManagerThis = stateManagerObj.GetComponent<StateManager>();
        actionManagerThis = actionManagerObj.GetComponent<ActionManager>();
        actionManagerThis.actuatorControl = actuator.GetComponent<ActuatorControl>();
        currentBTManagerThis = currentBTObj.GetComponent<CurrentBT>();
 }

    void Start() {

        InitBT();
    }

    void InitBT() {
       // initial Robot BT
        currentBT = currentBTManagerThis.currentTree;
        firstFrame = 1;
    }
    void FixedUpdate() {
 
        if (firstFrame == 0) {
            // reboot BT for the first frame
            InitBT();
        }
        // if not unusable state tick the current BT
        if (!stateManagerThis._compileBTF & !stateManagerThis._resetBTF) {
            currentBT.Tick();
            }
        // check if compiling BT is complete
        if (stateManagerThis._compileBTCompleteF == true) {
            // The swap comes after this step's tick, so the newly compiled tree first ticks on the
            // next FixedUpdate.
            currentBT = currentBTManagerThis.currentTree;
            stateManagerThis._compileBTCompleteF = false;
            stateManagerThis._compileBTF = false;
        }
        
    }
}
