using UnityEngine;
using CleverCrow.Fluid.BTs.Trees;

public class StringBTManager : MonoBehaviour {

	public string stringBT;
	public GameObject stateManagerObj;

	StateManager stateManager_this;
	
	void Awake () {
		
		}
	// the listener in the non-requesting robots BT process the queryb string
	public string queryBT(string queryString){
		// Returns the query unchanged; no tree is processed here.
		return queryString;
		}

	}
