using UnityEngine;

public class Sensor_CollectionPoint : MonoBehaviour
{
	StateManager stateManagerThis;
	public GameObject stateManagerObj;

	void Awake () {
		stateManagerThis = stateManagerObj.GetComponent<StateManager>();
		}

    /// <summary>
    /// Sets _inZoneF only while carrying treasure. currentCP must then be non-null, since its tag
    /// is read unchecked.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
		// check treasure on board flag
		if (stateManagerThis._treasureOnBoardF)
		{
			// check if current zone is true with the incoming collider
			if (other.tag==stateManagerThis.currentCP.tag) { stateManagerThis._inZoneF = true; }
		}
    }

    void OnTriggerExit(Collider other)
    {
		// make sure CP target was not relsed mid way
		if (stateManagerThis.currentCP!=null){
				// Leaving the zone clears the flag whether or not treasure is on board.
				if (other.tag==stateManagerThis.currentCP.tag) {stateManagerThis._inZoneF = false;}
			}
    }
}
