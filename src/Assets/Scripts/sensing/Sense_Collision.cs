/*
 * Tracks wall, collision-perimeter and BigRobot colliders currently inside this trigger and
 * reports them to StateManager. Entries raise the collision flag, and exits clear it once none
 * remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sense_Collision : MonoBehaviour
{

    private List<Collider> currentCollisions = new List<Collider>();
	StateManager stateManagerThis;
	public GameObject stateManagerObj;

    void Start()
    {
		stateManagerThis = stateManagerObj.GetComponent<StateManager>();
		stateManagerThis._collisionDetectedF = false;
        }


    void FixedUpdate()
    {
      
        }

    void OnTriggerEnter(Collider otherCollider)
    {

        if (otherCollider.tag == "wall")
        {
            currentCollisions.Add(otherCollider);
            stateManagerThis._collisionDetectedF = true;
            // This hands over the list itself, so StateManager's CollisionList and this list are
            // the same object and share later changes.
            stateManagerThis.CollisionList = currentCollisions;
        }

		if (otherCollider.tag == "CollisionPerimeter")
		{
			currentCollisions.Add(otherCollider);
			stateManagerThis._collisionDetectedF = true;
			stateManagerThis.CollisionList = currentCollisions;
		}

		if (otherCollider.tag == "BigRobot")
		{
			currentCollisions.Add(otherCollider);
			stateManagerThis._collisionDetectedF = true;
			stateManagerThis.CollisionList = currentCollisions;
		}

    }

    void OnTriggerExit(Collider otherCollider)
    {
        // Any exiting collider is removed here, tracked or not; List.Remove just returns false
        // when it is absent.
        currentCollisions.Remove(otherCollider);
        stateManagerThis.CollisionList = currentCollisions;

        if (currentCollisions.Count == 0)
        {
            // if collision buffer is empty
            stateManagerThis._collisionDetectedF = false;
        }
    }
}
