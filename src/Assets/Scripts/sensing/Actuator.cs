/*
 * Each physics step, sets the parent Rigidbody's velocity to Velocity_re's direction scaled by
 * StateVariables.MaxVelocity.
 */
using UnityEngine;

public class Actuator : MonoBehaviour {
    
    private Rigidbody _actuator;

    
    Vector3 Velocity_adj;
    public Vector3 Velocity_re;
    public float Velocity_mag;


    private StateVariables _currentState;

    void Start () {
        _actuator = GetComponentInParent<Rigidbody>();

        _currentState = GetComponentInParent<StateVariables>();
        Velocity_re = new Vector3(50.0f, 0.0f, 0.0f);

    }
	
	void FixedUpdate () {

        Velocity_mag = _currentState.MaxVelocity;

        // Velocity_re (50,0,0) at 200 gives (200,0,0); a zero Velocity_re gives zero velocity.
        Velocity_adj = Vector3.Normalize(Velocity_re) * Velocity_mag;

        Velocity_adj.y = 0.0f;

        _actuator.velocity = Velocity_adj;



    }


}
