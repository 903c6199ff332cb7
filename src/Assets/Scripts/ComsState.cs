using UnityEngine;

public class ComsState : MonoBehaviour
{
    //State Managers
    public GameObject stateManager_Obj;
    private StateManager stateManager_this;
    
    //Communication variables
    public bool learnReq;
    public bool isTaught;
    public string queryRequest;
    public string taughtString;

    // Start is called before the first frame update
    private void Awake()
    {
        stateManager_this = stateManager_Obj.GetComponent<StateManager>();
        isTaught = false;
    }
}
