/*
 * Sets the robot's light each physics step: cyan when _waitF is clear; while waiting, it pulses
 * from cyan toward blue for a learn request or toward red for teaching.
 */
using UnityEngine;

public class lightingControl : MonoBehaviour {
	StateManager stateManagerThis;
	public GameObject StateManagerObj;
	public Light thisLight;

	float duration = 3.0F;
	Color color0 = Color.clear;
	Color colorRun = Color.cyan;
	Color colorLearn = Color.blue;
	Color colorAsk = Color.red;
	Color colorTeach = Color.red;
	private float glowTimer;
	bool learnMode;
	bool teachMode;
	bool stopMode;
	bool askMode;
	// Use this for initialization
	void Start () {
		stateManagerThis=StateManagerObj.GetComponent<StateManager>();
	}
	
	void FixedUpdate () {
		
		stopMode = stateManagerThis._waitF;

		if (!(stopMode)){
			thisLight.color=colorRun;
		}	
		else{
			learnMode = stateManagerThis._learnRequestF;
			teachMode = stateManagerThis._teachStateF;
			
				// The value ramps 0 to 1 over 3 s and back; Time.time 4.5 gives 0.5.
				glowTimer = Mathf.PingPong(Time.time, duration) / duration;
				if (learnMode){
					thisLight.color=Color.Lerp(colorRun, colorLearn, glowTimer);
					}
				else if (teachMode){
					thisLight.color=Color.Lerp(colorRun, colorTeach, glowTimer);
					}
				}
		}
}
