/*
 * Carries out the robot's behaviour-tree actions. Each public method either writes a steering
 * vector into ActuatorControl.resultantVelocity or changes flags, counters and object references
 * on the robot's StateManager. The tree's conditions read those StateManager values on later
 * ticks. Picking a treasure, assigning a collection point, walking to it and placing it form one
 * cycle, linked only through those shared flags. The wait and cooldown checks count calls rather
 * than seconds. Awake must resolve the StateManager before any action runs, and Start finds the
 * four collection points that the AssignCP methods hand out.
 */
using System;
using System.Collections.Generic;
using CleverCrow.Fluid.BTs.Trees;    //BT functionality
using UnityEngine;
using Random = UnityEngine.Random;

public class ActionManager : MonoBehaviour
{
    //Actuator variables
    public ActuatorControl actuatorControl;

    //Object variables
    public GameObject treasureCarryObj;
    public GameObject stateManagerObj;
    public StateManager stateManagerThis;
    public GameObject CP1, CP2, CP3, CP4;

    //Action time variables
    private float currentTime;
    private float randomStayDuration;
    private float maxRandomStayDuration;
    private int randomDirectionMultiplier;
    private Vector3 newPosition;

    void Awake()
    {
        stateManagerThis = stateManagerObj.GetComponent<StateManager>();
        maxRandomStayDuration = 5f;
        randomStayDuration = Random.Range(0, maxRandomStayDuration);
        currentTime = 0f;
        // Sign of every steering rotation below; it is private and set only here, so all turns go
        // the same way.
        randomDirectionMultiplier = -1; //Start left
    }

    void Start()
    {
        CP1 = GameObject.FindGameObjectWithTag("CollectionPoint1");
        CP2 = GameObject.FindGameObjectWithTag("CollectionPoint2");
        CP3 = GameObject.FindGameObjectWithTag("CollectionPoint3");
        CP4 = GameObject.FindGameObjectWithTag("CollectionPoint4");
    }
    public void CollisionAvoidance()
    {
        // Sums, over every listed collider, the vector from that collider (height zeroed) to this
        // robot, which gives a direction away from the group; an empty list leaves the sum at
        // zero, which stops the robot.
        List<Collider> collisionList = stateManagerThis.CollisionList;
        newPosition = Vector3.zero;
        Vector3 enemyPos;

        //Do not target y while targeting means no targeting but very little y velocity is preferred
        foreach (Collider collidee in collisionList)
        {
            enemyPos = collidee.gameObject.transform.position;
            enemyPos.y = 0;
            newPosition += -enemyPos + transform.position;
        }
        // Turns that vector about the vertical axis by -70 to -79 degrees (the integer
        // Random.Range excludes 80, and the multiplier is -1), so the robot veers sideways past
        // obstacles instead of backing straight away.
        actuatorControl.resultantVelocity =
            Quaternion.AngleAxis(randomDirectionMultiplier * Random.Range(70,80), Vector3.up) * 
            newPosition;
    }
    public void RandomWalk()
    {
        // A new heading is chosen only when the current leg's duration has passed; between those
        // calls the previous velocity stays in ActuatorControl.
        currentTime = currentTime + Time.deltaTime;
        if (currentTime > randomStayDuration)
        {
            // Only the direction matters, because ActuatorControl normalises resultantVelocity;
            // the next leg then lasts 1 to 5 seconds, using the float overload.
            newPosition = new Vector3(Random.Range(-10000, 10000), 0f, Random.Range(-10000, 10000));
            actuatorControl.resultantVelocity = newPosition - transform.position;
            currentTime = 0f;
            randomStayDuration = Random.Range(1, maxRandomStayDuration);
        }
        
        if (stateManagerThis._ephiLearnF) //This option requests a BT reset after the memory duration
        {
            stateManagerThis.memoryTimer += Time.deltaTime;
            // The memory expires after half the memory duration scaled by timeScale:
            // memoryDuration 60 at timeScale 2 gives 60*2/2 = 60 seconds of random walking before
            // a tree reset is requested. The timer advances only here and is set back to zero by
            // PickTreasure and by CurrentBT after each compile.
            if (stateManagerThis.memoryTimer > stateManagerThis.memoryDuration*Time.timeScale/2)
            {
                stateManagerThis._resetBTF = true;
                stateManagerThis.memoryTimer = 0f;
            }
        }

        stateManagerThis._randomWalkStateF = true;
    }
    public void PickTreasure() // Once any CP is assigned, carry Treasure
    {
        GameObject tempObject = stateManagerThis.tsrObject;
        tempObject.transform.parent = treasureCarryObj.transform;
        tempObject.transform.localPosition = Vector3.zero;
        stateManagerThis.memoryTimer = 0f;
        stateManagerThis._treasureOnBoardF = true;
        stateManagerThis._randomWalkStateF = false;
        stateManagerThis._collectionStateF = true;
        stateManagerThis._tsrEnableF = false;
        // Prefixing the tag stops tag-equality conditions such as tsrObject.tag=="Treasure-1" from
        // matching the carried object again.
        stateManagerThis.tsrObject.tag = ("Picked-" + stateManagerThis.tsrObject.tag);
        stateManagerThis.requestingRobot = null;
        
    }
    public void PlaceTreasure() // Place Treasure once any CP is reached
    {
        stateManagerThis._waitF = true;
        stateManagerThis._coolDownF = true;
        // Points tsrObject at the dummy object, so tag conditions no longer see the delivered
        // treasure.
        stateManagerThis.tsrObject = stateManagerThis.dummyObject;
        stateManagerThis._treasureOnBoardF = false;
        stateManagerThis._randomWalkStateF = false;
        stateManagerThis._collectionStateF = false;
        stateManagerThis._tsrDetectedF = false;
        stateManagerThis._inZoneF = false;
        stateManagerThis._knownTreasureF = false;
        stateManagerThis._tsrEnableF = true;
        stateManagerThis.currentCP = null;
        stateManagerThis.targetsCarriedCount++;
    }
    public void WalkToCollection() // Walk towards the assigned collection point
    {
        // Needs currentCP set by an AssignCP method; PlaceTreasure sets it back to null.
        GameObject thisPoint = stateManagerThis.currentCP;
        newPosition = thisPoint.transform.position - transform.position;
        // Adds a wobble of -4 to 5 degrees (integer range -5..4 times -1) on each call.
        newPosition = Quaternion.AngleAxis(randomDirectionMultiplier * Random.Range(-5, 5), Vector3.up) * newPosition;
        actuatorControl.resultantVelocity = newPosition;
        stateManagerThis._randomWalkStateF = false;
    }

    public void StopWalk() // Stop walking.
    {
        stateManagerThis._randomWalkStateF = false;
        actuatorControl.resultantVelocity = Vector2.zero;
    }
    public void AssignCP1() // To assign a known treasure with CollectionPoint 1
    {
        stateManagerThis.currentCP = CP1;
        stateManagerThis._knownTreasureF = true;
        stateManagerThis.pickedT1++;
    } 
    public void AssignCP2() // To assign a known treasure with CollectionPoint 2
    {
        stateManagerThis.currentCP = CP2;
        stateManagerThis._knownTreasureF = true;
        stateManagerThis.pickedT2++;
    } 
    public void AssignCP3() // To assign a known treasure with CollectionPoint 3
    {
        stateManagerThis.currentCP = CP3;
        stateManagerThis._knownTreasureF = true;
        stateManagerThis.pickedT3++;
    }
    public void AssignCP4() // To assign a known treasure with CollectionPoint 4
    {
        stateManagerThis.currentCP = CP4;
        stateManagerThis._knownTreasureF = true;
        stateManagerThis.pickedT4++;
    }

    public void WaitReset()
    {
        stateManagerThis._waitF = false;
        stateManagerThis._tsrEnableF = false;
    }
    
    public void ResetSensors() // Enable the treasure sensor
    {
        stateManagerThis._tsrEnableF = true;
    }
    
    /// <summary>
    /// Keeps only the first string taught since _isTaughtF was last cleared, by LearnRequest or the
    /// cooldown; later teachings are ignored.
    /// </summary>
    public void TeachString(string teachingString)
    {
        if (stateManagerThis._isTaughtF == false)
        {
            stateManagerThis.learntString = teachingString;
            stateManagerThis._isTaughtF = true;
        }
    }

    /// <summary>
    /// Returns true on every call while _waitF is set. With waitLimit 3, the count rises from 0 to
    /// 4 over four calls, and the fifth call gives up: it drops the learn request and starts a
    /// cooldown with a full count. waitTimeCount is reset only when that cooldown ends.
    /// </summary>
    public bool WaitCheck() // checks if information is received, quits if it is waiting under timeout
    {
        if (stateManagerThis._waitF)
        {
            if (stateManagerThis.waitTimeCount <= stateManagerThis.waitLimit)
            {
                stateManagerThis.waitTimeCount++;
            }
            else // if robots stops waiting
            {
                stateManagerThis._waitF = false;
                stateManagerThis._learnRequestF = false;
                stateManagerThis._teachStateF = false;
                stateManagerThis._coolDownF = true;
                stateManagerThis._randomWalkStateF = false;
                stateManagerThis._treasureOnBoardF = false;
                stateManagerThis.coolDownCount = stateManagerThis.coolDownLimit;
            }
            return (true);
        }
        return (false);
    }
    
    /// <summary>
    /// Runs only after waiting ends. Each call with a positive count decrements it and keeps
    /// teaching, learning and the treasure sensor off. The call that finds zero re-enables the
    /// sensor, ends the cooldown and reloads both counters. With coolDownLimit 2, the sensor
    /// returns on the third call.
    /// </summary>
    public bool CoolDownCheck() // Cooldown area where in the robots doesn't activate inputs to avoid loops
    {
        if (stateManagerThis._waitF ==false && stateManagerThis._coolDownF)
        {
            if (stateManagerThis.coolDownCount > 0)
            {
                stateManagerThis.coolDownCount--;
                stateManagerThis._isTaughtF = false;
                stateManagerThis._learnRequestF = false;
                stateManagerThis._teachStateF = false;
                stateManagerThis.queryString = "";
                stateManagerThis._tsrEnableF = false;
            }
            else
            {
                stateManagerThis._tsrEnableF = true;
                stateManagerThis._coolDownF = false;
                stateManagerThis.waitTimeCount = 0;
                stateManagerThis.coolDownCount = stateManagerThis.coolDownLimit;
            }
            return (true);
        }
        return (false);
    }
    
    /// <summary>
    /// Publishes the condition this robot wants taught. A nearby CommsSensor sees _learnRequestF
    /// set with _isTaughtF false and may pick this robot as its requestingRobot. This robot then
    /// waits, and afterwards cools down.
    /// </summary>
    public void LearnRequest(string currentCondition) // When requesting to learn a new condition, then waits till learnt
    {
        stateManagerThis.queryCounter++;
        stateManagerThis._isTaughtF = false;
        stateManagerThis._learnRequestF = true;
        stateManagerThis.queryString = currentCondition;
        stateManagerThis._waitF = true;
        stateManagerThis._coolDownF = true;
        stateManagerThis._randomWalkStateF = false;
    }
}
