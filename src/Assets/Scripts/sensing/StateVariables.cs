using UnityEngine;

public class StateVariables : MonoBehaviour {
    /*
     *
     * This script contains new game manager variables.
     * Variables can be used to control BT
     *
     * */


    // state variable
    public int TreasurePicked;

    // variables hard coded into the scripts
    public int MaxTreasureAllowed;
    public float RandomWalkInterval;
    public float MaxVelocity;
    public float MaxVelocity_Set;
    public float VelocityDropRate;
    public float MinVelocity_Searcher;



    // state transition controller
    public bool RandomWalkFlag;
    public bool SafetyFlag;
    public bool PauseFlag;
    public bool TreasureDetectFlag;
    public bool CommunicationDetectFlag;
    public bool TreasurePlaceFlag;
    public bool StopFlag;
    public bool TreasureShortRangeFlag;


    // Use this for initialization
    void Start () {
        
        PauseFlag = false;
        
        resetValues();
    }
	
	void FixedUpdate () {

        // simple check for velocity
        if (this.gameObject.tag == "BigRobot")
        {
            MaxVelocity = 200.0f;
        }
        if (this.gameObject.tag == "SmallRobot")
        {
            MaxVelocity = 100.0f;
        }


        // simple state machine, if treasure target or interaction is detected or receives a message or  or mode is not set to default the rest random.
        if (CommunicationDetectFlag  ||  TreasureDetectFlag  || TreasurePlaceFlag)
        {
            RandomWalkFlag = false;
        }
        else
        {
            RandomWalkFlag = true;
        }
    }

    public void resetValues ()
    {
        // minimum velocity for searcher when treasure is being continuously searched
        MinVelocity_Searcher = 30.0f;

        // maximum treasure allowed that can be carried
        MaxTreasureAllowed = 1;

        // time interval to initiate a random walk after last treasure interaction
        RandomWalkInterval = 1.0f;

        // maximum speed of the robot
        if (this.gameObject.tag == "BigRobot")
        {
            MaxVelocity_Set = 200.0f;
        }
        else if (this.gameObject.tag == "SmallRobot")
        {
            MaxVelocity_Set = 100.0f;
        }
        
        // rate at which the velocity is reduced when robot is driving close to any smth 
        VelocityDropRate = 1.4f;

        RandomWalkFlag = true;
        SafetyFlag = false;
        TreasureDetectFlag = false;
        CommunicationDetectFlag = false;
        TreasurePlaceFlag = false;
        StopFlag = false;
        TreasureShortRangeFlag = false;

        TreasurePicked = 0;
    }
}
