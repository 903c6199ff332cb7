/*
 * Builds a trial from the GameManager's text settings and ends it after a set real time. Start
 * parses the settings, shows each enabled collection point and scatters its treasures, sets the
 * obstacles, then spawns every robot. Each new robot's StateManager reads robotType, robotMode,
 * comsRange and memoryDuration from this object in OnEnable, which runs inside Instantiate. So
 * these fields must hold the right values before each spawn loop. FixedUpdate checks only the
 * elapsed time.
 */
using UnityEngine;

public class TrialManager : MonoBehaviour {
	// has all the hard coded methods to initialize the model to produce quick results

	public int robotType;
	public string robotMode;
	public GameObject gameManager_obj;
	public GameObject dataCollector_obj;
	public GameObject cpR_obj;
	public GameObject cpG_obj;
	public GameObject cpY_obj;
	public GameObject cpB_obj;
	public GameObject obs_obj;
	public GameObject robotObj;

	public GameObject tR_Obj;
	public GameObject tG_Obj;
	public GameObject tY_Obj;
	public GameObject tB_Obj;

	public int ntR;
	public int ntG;
	public int ntY;
	public int ntB;

	// com range
	public int comsRange;

	// time scale 
	public float defaultTimeScale;

	public float targetPercent;
	public float memoryDuration;
	public DataCollection dataCollectorThis;
	public GameManager gameManagerThis;
	public string savePath;
	public string saveFileName;

public double lastInterval;
public double timeElapsed;
public bool simStopF;

	// Use this for initialization
	void Start () {

		// Taken once and never reset, so FixedUpdate measures real seconds since Start, unaffected
		// by Time.timeScale.
		lastInterval = Time.realtimeSinceStartup;
		simStopF = false;

		defaultTimeScale=Time.timeScale;

		gameManagerThis = gameManager_obj.GetComponent<GameManager>();
		dataCollectorThis = dataCollector_obj.GetComponent<DataCollection>();

		savePath =gameManagerThis.dataSavePath;
		saveFileName=gameManagerThis.dataSaveName;

		// parse the floats from the string
		targetPercent = float.Parse(gameManagerThis.targetPerc);
		// Parsed before any robot spawns because each robot's OnEnable reads comsRange and
		// memoryDuration; int.Parse and float.Parse throw on text that is not a number.
		comsRange = int.Parse(gameManagerThis.comsRange);
		memoryDuration = float.Parse(gameManagerThis.memoryDuration);

			

			// Each collection point starts hidden and is shown only when its zone flag is set; its
			// treasure count is parsed only in that case.
			cpR_obj.SetActive(false);
			
			if (gameManagerThis.redZone==true) 	{
				cpR_obj.SetActive(true); 
				ntR=int.Parse(gameManagerThis.targ1);
				
				// Runs from 1 through n inclusive, so targ1 "5" spawns five red treasures, each at
				// a random x and z in -2000 to 2000 with y at 0; a count of 0 spawns none.
				for (int i = 1; i <= ntR; i++) {
					Instantiate(tR_Obj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				} 

			}


			cpG_obj.SetActive(false);
			if (gameManagerThis.greenZone==true) {
				cpG_obj.SetActive(true); 
				ntG=int.Parse(gameManagerThis.targ2);

				for (int i = 1; i <= ntG; i++) {
					Instantiate(tG_Obj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				}
			}


			cpY_obj.SetActive(false);
			if (gameManagerThis.yellowZone==true) {
				cpY_obj.SetActive(true); 
				ntY=int.Parse(gameManagerThis.targ3);

				for (int i = 1; i <= ntY; i++) {
					Instantiate(tY_Obj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				}
			}


			cpB_obj.SetActive(false);
			if (gameManagerThis.blueZone==true) 	{
				cpB_obj.SetActive(true); 
				ntB=int.Parse(gameManagerThis.targ4);

				for (int i = 1; i <= ntB; i++) {
					Instantiate(tB_Obj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				}
			}

			// set obstacles flag
			obs_obj.SetActive(gameManagerThis.obstaclesFlag=="True");

			// generate robots
			string scenarioSelected=gameManagerThis.selectedScenario;
		
			// Overwrite the state manager for big robots
			robotType=0;
			// Read by every robot's StateManager during Instantiate below.
			robotMode = scenarioSelected;
			// The count is parsed again on each pass; ri "3" gives three robots of type 0.
			for (int i = 1; i <=int.Parse(gameManagerThis.ri); i++) {
				GameObject newRobot = Instantiate(robotObj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				dataCollectorThis.robotList.Add(newRobot);
			} 

			// Robot_Large_Mini
			robotType = 1;
			// robotType is changed before each loop, so the loops for rm, r1, r2, r3 and r4 spawn
			// types 1 to 5 in turn.
			for (int i = 1; i <=int.Parse(gameManagerThis.rm); i++) {
				GameObject newRobot = Instantiate(robotObj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				dataCollectorThis.robotList.Add(newRobot);
			} 

			// Robot_r1

			robotType = 2;
			for (int i = 1; i <=int.Parse(gameManagerThis.r1); i++) {
				GameObject newRobot = Instantiate(robotObj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				dataCollectorThis.robotList.Add(newRobot);
			}

			//Robot_r2

			robotType = 3;
			for (int i = 1; i <= int.Parse(gameManagerThis.r2); i++) {
				GameObject newRobot = Instantiate(robotObj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				dataCollectorThis.robotList.Add(newRobot);
			} 

			// Robot_r3
			robotType = 4;
			for (int i = 1; i <= int.Parse(gameManagerThis.r3); i++) {
				GameObject newRobot = Instantiate(robotObj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				dataCollectorThis.robotList.Add(newRobot);
			} 

			// Robot_r4
			robotType = 5;
			for (int i = 1; i <= int.Parse(gameManagerThis.r4); i++) {
				GameObject newRobot = Instantiate(robotObj, new Vector3(Random.Range(-2000.0f, 2000.0f), 0.0f, Random.Range(-2000.0f, 2000.0f)), Quaternion.identity);
				dataCollectorThis.robotList.Add(newRobot);
			} 
	}

	void FixedUpdate () {

float timeNow = Time.realtimeSinceStartup;
		timeElapsed = timeNow - lastInterval ;
// for timed eval
			if (gameManagerThis.timed=="true" || gameManagerThis.timed=="True"){
				// For example, timeDura "600" sets appQuitF once 600 real seconds have passed, and
				// again on every step after that.
				if (timeElapsed >= double.Parse(gameManagerThis.timeDura))
				{
					gameManagerThis.appQuitF=true;
					}
				}
		}
	}
