/*
 * Holds this robot's StateManager, looked up in Awake, so TeachBT on another robot can read this
 * robot's query and write its learning state.
 */
using UnityEngine;

public class StateActionAccess : MonoBehaviour {
	
	public GameObject _stateManager_Obj;
	public GameObject _actionManager_Obj;
	public StateManager stateManager_this;
	public StateManager actionManager_this;
    // Use this for initialization
    void Awake () {
		
		stateManager_this = _stateManager_Obj.GetComponent<StateManager>();
		actionManager_this = _actionManager_Obj.GetComponent<StateManager>();
		
		}
}
