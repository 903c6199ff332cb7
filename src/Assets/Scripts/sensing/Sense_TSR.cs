/*
 * A short-range treasure sensor: trigger events set or clear the detected flag and tsrObject on
 * the StateManager, and put tsrObject back to dummyObject when clearing.
 */
using UnityEngine;

public class Sense_TSR : MonoBehaviour {
	StateManager stateManagerThis;
	public GameObject stateManagerObj;

    /*
     * 
     * Treasure short range sensor
     */
    void Start () {
		stateManagerThis = stateManagerObj.GetComponent<StateManager>();
		stateManagerThis._tsrDetectedF = false;
        }


    void OnTriggerEnter(Collider other)
    {
        // Only unpicked treasures count; with sensing off, an entry clears detection.
        if (other.tag.Contains("Treasure") && !other.tag.Contains("Picked"))
        {
            if (stateManagerThis._tsrEnableF)
            {
                stateManagerThis._tsrDetectedF = true;
                stateManagerThis.tsrObject = other.gameObject;
            }
            else
            {
                stateManagerThis._tsrDetectedF = false;
                stateManagerThis.tsrObject = stateManagerThis.dummyObject;
            }
        }

    }

    void OnTriggerExit(Collider other)
    {
        // Clears on any treasure tag, picked or not, even if another treasure is still in range.
        if (other.tag.Contains("Treasure"))
        {
            stateManagerThis._tsrDetectedF = false;
            stateManagerThis.tsrObject = stateManagerThis.dummyObject;
        }
    }
}
