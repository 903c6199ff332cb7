using System;
using UnityEngine;

public class ActuatorControl : MonoBehaviour
{
    //Actuator GameObject Vars
    public Vector3 resultantVelocity;
    //X,Y,Z values according to the movement rquired without approaching the LimitLinearVelocity
    public GameObject robotBody;    
    //Robot body GameObject 
    //Robot Variables
    public bool testMode; 
    //For movement tests - Actuator becomes static when true
    public float maxLinearVelocity;
    //Max Lin Vel
    public float maxAngularVelocity;
    //Max Ang Vel
    //Processed RigidBody Variables
    public Vector3 _adjustedVelocity;
    private Rigidbody _actuator;
    //Ray and raycast 
    private RaycastHit hit;
    public float currentAngle;
    private Vector3 rotationDirectionVector;
    private Vector3 rayVec;
    
    //Start is only called once
    void Start()
    {
        maxLinearVelocity = 300f;
        maxAngularVelocity = 200f;
        _actuator = robotBody.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        /*
     * Velocity in 'Y' direction is disabled due to collisions and 'camera vs. Scene' design.
     */
        rotationDirectionVector.y = 2.5f;
        rotationDirectionVector = Vector3.Normalize(resultantVelocity);
        rotationDirectionVector.x += 0.0001f; //To allow rotation towards 0 angular rotations/
        Quaternion targetRotation = Quaternion.LookRotation(rotationDirectionVector);
        currentAngle = Quaternion.Angle(robotBody.transform.rotation, targetRotation);

        /*
         * Calculate the rotations needed 
         */
        if (currentAngle > -5 && currentAngle < 5) // Move Forward
        {
            _adjustedVelocity.y = 2.5f;
            _adjustedVelocity = Vector3.Normalize(resultantVelocity) *
                                maxLinearVelocity;
        }
        else // Only Rotate 
        {
            _adjustedVelocity = Vector3.zero;
            float thisRotationSpeed = maxAngularVelocity * Time.deltaTime;
            robotBody.transform.rotation = Quaternion.RotateTowards(robotBody.transform.rotation, targetRotation,
                thisRotationSpeed);
        }

        /*
         * Update the velocity variable. Do not update velocity if on Test Mode.
         */
        if (testMode)
        {
            _actuator.velocity = Vector3.zero;
        }
        else
        {
            _actuator.velocity = _adjustedVelocity;
            rayVec = Vector3.Normalize(resultantVelocity) * 100f;
            rayVec.y = 10f;
        }
    }
}
