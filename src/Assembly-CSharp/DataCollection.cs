/*
 * Gathers simulation statistics each physics step from four zone collectors and from every robot
 * in robotList, shows them on TextMeshPro labels, and logs them to a CSV file. Start resolves the
 * components, writes the CSV header and starts a background writer thread. Each FixedUpdate
 * recounts targets and robot states, refreshes the GUI, and every fifth step appends one CSV row
 * to the shared dataWrite buffer under dataWriteLock. The writer thread drains that buffer to disk
 * every ten seconds. When the trial stops or the app is asked to quit, the thread is interrupted
 * and joined, the leftover rows are appended, and time is frozen.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.IO;
using System.Threading;
using System;

// This is main collector class. This class quickly collects all robot references at start and starts different threads for collecting and writing data. 
// It also handles GUI update function and end of simulation. At end of the simulation each data collection thread is stopped, the rows it has not written are appended and file is closed properly. 
// Note : c before parameter name means 'collected'
public class DataCollection : MonoBehaviour
{
    /// <summary>
    /// Zone 1 to 4 are paired with the red, green, yellow and blue target totals in TargetCount,
    /// and they fill the four collected columns of each CSV row in that order.
    /// </summary>
    [Header("Containers")]
    public GameObject cP1Obj;
    public GameObject cP2Obj;
    public GameObject cP3Obj;
    public GameObject cP4Obj;

    public zoneCollectors cP1ZC;
    public zoneCollectors cP2ZC;
    public zoneCollectors cP3ZC;
    public zoneCollectors cP4ZC;

    [Header("Target Count Values")]
    public GameObject cP1Txt;
    public GameObject cP2Txt;
    public GameObject cP3Txt;
    public GameObject cP4Txt;

    public GameObject redPercTxt;
    public GameObject greenPercTxt;
    public GameObject bluePercTxt;
    public GameObject yellowPercTxt;

    public int countRed = 0;
    public int countGreen = 0;
    public int countBlue = 0;
    public int countYellow = 0;

    [Header("State data")]
    public List<GameObject> robotList;

    /// <summary>
    /// Text of each zone's targetsCollected. TargetCount refreshes it every step, and both the GUI
    /// and the CSV row reuse it.
    /// </summary>
    public String cP1Data;
    public String cP2Data;
    public String cP3Data;
    public String cP4Data;
    
    //current stats
    public int learnRequestsCntCur;
    public int teachingResponseCntCur;
    public int randomStateCntCur;
    public int targetCarryStateCntCur;
    
    //cumulative stats
    public int learnRequestsCntCum;
    public int teachingResponseCntCum;
    public int directLearnCum;
    public int bufferLearnCum;
    public int passiveLearnCum;
    public int targetsCarriedCum;

    /// <summary>
    /// Number of robots whose KnownConditions contains the condition string for each treasure tag.
    /// Recomputed from zero every step.
    /// </summary>
    public int knownCondRedCnt;
    public int knownCondGreenCnt;
    public int knownCondYellowCnt;
    public int knownCondBlueCnt;
    
    /// <summary>
    /// Number of robots holding exactly 0, 1, 2, 3 or 4 known conditions. A robot with more than
    /// four falls into none of these.
    /// </summary>
    public int knownCond0TypeCnt;
    public int knownCond1TypeCnt;
    public int knownCond2TypeCnt;
    public int knownCond3TypeCnt;
    public int knownCond4TypeCnt;

    public int knownConditionsCumCnt;
    public int knownConditionsAvgCnt;

    [Header("Tracking Data")]
    public int iterationNumber;
    public string path;
    public string fileName;
    /// <summary>
    /// Pending CSV rows not yet on disk. While the writer thread runs, this string is read and
    /// cleared on that thread, so every access goes through dataWriteLock.
    /// </summary>
    public string dataWrite;

    [Header("GUI")]
    public GameObject trialManagerObj;
    public TrialManager trialManagerThis;

    //target percentage variables
    public double ntRP;
    public double ntGP;
    public double ntYP;
    public double ntBP;

    public GameObject trialTxt;
    public GameObject trialDuraTxt;
    public GameObject trialPercLimTxt;
    public GameObject fileNameTxt;
    public GameObject simModeTxt;
    public GameObject ignoRobotsTxt;
    public GameObject multiRobotsTxt;
    public GameObject redRobotsTxt;
    public GameObject greenRobotsTxt;
    public GameObject yellowRobotsTxt;
    public GameObject blueRobotsTxt;
    public GameObject redTargetsPTxt;
    public GameObject greenTargetsPTxt;
    public GameObject yellowTargetsPTxt;
    public GameObject blueTargetsPTxt;
    public GameObject redRobotsDTxt;
    public GameObject greenRobotsDTxt;
    public GameObject yellowRobotsDTxt;
    public GameObject blueRobotsDTxt;
    public GameObject kcNoneTxt;
    public GameObject kc1Txt;
    public GameObject kc2Txt;
    public GameObject kc3Txt;
    public GameObject kc4Txt;
    public GameObject iterTxt;
    public GameObject timeLapseTxt;
    public GameObject randomWalkStateTxt;
    public GameObject treasureCollectStateTxt;
    public GameObject queryStateTxt;
    public GameObject teachStateTxt;
    public GameObject cmdArgsTxt;

    public string cmdArgsStr = "";

    private Thread dataWriteThread;
    private readonly object dataWriteLock = new object();


    // Start is called before the first frame update
    private void Start()
    {
        // read all robot's zone controller class variables
        cP1ZC = cP1Obj.GetComponent<zoneCollectors>();
        cP2ZC = cP2Obj.GetComponent<zoneCollectors>();
        cP3ZC = cP3Obj.GetComponent<zoneCollectors>();
        cP4ZC = cP4Obj.GetComponent<zoneCollectors>();

        trialManagerThis = trialManagerObj.GetComponent<TrialManager>();

        // Save path and save file names are collected in GameManager that was initialized by trialManager from commandline paramters   
        path = trialManagerThis.savePath;
        fileName = trialManagerThis.saveFileName;
        
        // show the command line arguments
        String[] cmdArgsCopy = trialManagerThis.gameManagerThis.commandArgs;
        // Each argument is followed by a newline and a space. The label below shows only index 1,
        // the first argument after the executable path.
        foreach (String a in cmdArgsCopy)
        {
            cmdArgsStr += a + "\n ";
        }
        
        if (cmdArgsCopy.Length > 1)
        {   
            cmdArgsTxt.GetComponent<TextMeshProUGUI>().text = cmdArgsCopy[1];
        }
        else
        {
            cmdArgsTxt.GetComponent<TextMeshProUGUI>().text = "No cmd args";
        }
        
        //Update all GUIs with initial values right after starting the simulator
        UpdateGUIParameters();

        // Create a document file for data logging with following column header names
        using (StreamWriter sw = File.CreateText(Path.Combine(path, fileName + ".csv")))
        {
            // File.CreateText replaces any existing file of the same name. The header has 24 names
            // in the same order as the values FileDataPrepare writes, with the fourth colour
            // labelled Orange while the fields say Blue. The using block closes this writer before
            // the thread opens its own append writer on the same file.
            sw.WriteLine("Iteration,T-Red Collected,T- Green Collected,T- Yellow Collected,T- Orange Collected,Cur. Lrn Req.,Cur. Teach Resp.,Cur. RandomWalk States,Cur. Target Carry States,Cum. Lrn. Req.,Cum. Teach. Resp.,Direct Learn Cum,Buf Learn Cum.,Cum. Pass Learn,Cum Targets Carried,Cur. Known St. Red,Cur. Known St. Green,Cur. Known St. Yellow,Cur. Known St. Orange,Cur. 0 Cond. Known,Cur. 1 Cond. Known,Cur. 2 Cond. Known,Cur. 3 Cond. Known,Cur. 4 Cond. Known");
        }
        
        //Data Write thread
        dataWriteThread = new Thread(DataWriter);
        // The thread starts only after the header writer is closed, so the two writers never hold
        // the file at the same time.
        dataWriteThread.Start();
    }

    // Called once per physics step
    void FixedUpdate()
    {
        // Counts physics steps, not seconds. It becomes the first CSV column and the iteration
        // label.
        iterationNumber += 1;

        //collect target data
        TargetCount();

        //collect robot state data
        RobotStateCount();

        //update GUI 
        UpdateGUI();

        // Rows are buffered only on steps 5, 10, 15 and so on. This comes after the counts above,
        // so each row holds this step's values.
        if(iterationNumber%5 == 0)
        {
            //prepare data (string) for writing on text 
            FileDataPrepare();
        }

        // Either the trial manager's stop flag or the game manager's quit flag ends logging.
        // TargetCount can set the quit flag itself when the percentage goal is reached.
        if (trialManagerThis.simStopF || trialManagerThis.gameManagerThis.appQuitF)
        {
            // Interrupt wakes the writer out of Thread.Sleep. Join then waits until its using
            // block has closed the append writer, so the file is free and dataWrite can be used
            // without the lock.
            dataWriteThread.Interrupt();
            dataWriteThread.Join();
            // Writes the rows buffered since the writer's last flush, which would otherwise be
            // lost.
            File.AppendAllText(Path.Combine(path, fileName + ".csv"), dataWrite);
            dataWrite = "";
            // With a time scale of zero Unity runs no further physics steps, so FixedUpdate does
            // not reach this block again.
            Time.timeScale = 0;
        }
    }

    //This function updates all GUI with already known values 
    void UpdateGUIParameters()
    {
        // Called once from Start. These values come from the game manager's settings and the trial
        // manager's target totals, which stay fixed for the trial, so they are not refreshed per
        // step.
        trialTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.gameManagerThis.assignedTrial + "";
        trialDuraTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.gameManagerThis.timeDura + "";
        trialPercLimTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.gameManagerThis.targetPerc + "";
        fileNameTxt.GetComponent<TextMeshProUGUI>().text = fileName + ".csv";

        String testVal = trialManagerThis.gameManagerThis.selectedScenario;
        
        String learningModeType;
        // Maps the scenario code to a readable mode name. An unrecognised code shows an empty
        // label.
        if (testVal == "EL")
        {
            learningModeType = "Ephemeral Learning";
        }
        else if(testVal == "NL")
        {
            learningModeType = "No Learning";
        }
        else if (testVal == "RL")
        {
            learningModeType = "Regular Learning";
        }
        else if (testVal == "PLB")
        {
            learningModeType = "Passive Learning (With Buffer)";
        }
        else if (testVal == "PL")
        {
            learningModeType = "Passive Learning (Without Buffer)";
        }
        else
        {
            learningModeType = "";
        }        
        simModeTxt.GetComponent<TextMeshProUGUI>().text = learningModeType;
        
        ignoRobotsTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.gameManagerThis.ri;
        multiRobotsTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.gameManagerThis.rm;

        //Overall target initial count
        redRobotsTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.gameManagerThis.r1;
        greenRobotsTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.gameManagerThis.r2;
        yellowRobotsTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.gameManagerThis.r3;
        blueRobotsTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.gameManagerThis.r4;

        // Total target counts per colour. TargetCount divides each zone's collected count by
        // these.
        redTargetsPTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.ntR + "";
        greenTargetsPTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.ntG + "";
        yellowTargetsPTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.ntY + "";
        blueTargetsPTxt.GetComponent<TextMeshProUGUI>().text = trialManagerThis.ntB + "";
    }

    /// <summary>
    /// Runs every step after TargetCount and RobotStateCount, so the labels show the values just
    /// computed.
    /// </summary>
    void UpdateGUI()
    {
       // target collected per zone
        cP1Txt.GetComponent<TextMeshProUGUI>().text = cP1Data;
        cP2Txt.GetComponent<TextMeshProUGUI>().text = cP2Data;
        cP3Txt.GetComponent<TextMeshProUGUI>().text = cP3Data;
        cP4Txt.GetComponent<TextMeshProUGUI>().text = cP4Data;

        // Concatenating the double gives whole-number text, for example 30 becomes "30%", because
        // TargetCount already applied Math.Ceiling.
        redPercTxt.GetComponent<TextMeshProUGUI>().text = ntRP + "%";
        greenPercTxt.GetComponent<TextMeshProUGUI>().text = ntGP + "%";
        yellowPercTxt.GetComponent<TextMeshProUGUI>().text = ntYP + "%";
        bluePercTxt.GetComponent<TextMeshProUGUI>().text = ntBP + "%";

        // All robots sensors and actuators data
        redRobotsDTxt.GetComponent<TextMeshProUGUI>().text = knownCondRedCnt + "";
        greenRobotsDTxt.GetComponent<TextMeshProUGUI>().text = knownCondGreenCnt + "";
        yellowRobotsDTxt.GetComponent<TextMeshProUGUI>().text = knownCondYellowCnt + "";
        blueRobotsDTxt.GetComponent<TextMeshProUGUI>().text = knownCondBlueCnt + "";

        kcNoneTxt.GetComponent<TextMeshProUGUI>().text = knownCond0TypeCnt + "";
        kc1Txt.GetComponent<TextMeshProUGUI>().text = knownCond1TypeCnt + "";
        kc2Txt.GetComponent<TextMeshProUGUI>().text = knownCond2TypeCnt + "";
        kc3Txt.GetComponent<TextMeshProUGUI>().text = knownCond3TypeCnt + "";
        kc4Txt.GetComponent<TextMeshProUGUI>().text = knownCond4TypeCnt + "";

        iterTxt.GetComponent<TextMeshProUGUI>().text = iterationNumber + "";
        timeLapseTxt.GetComponent<TextMeshProUGUI>().text = (int)trialManagerThis.timeElapsed + "";
        randomWalkStateTxt.GetComponent<TextMeshProUGUI>().text = randomStateCntCur + "";
        treasureCollectStateTxt.GetComponent<TextMeshProUGUI>().text = targetCarryStateCntCur + "";
        queryStateTxt.GetComponent<TextMeshProUGUI>().text = learnRequestsCntCur + "";
        teachStateTxt.GetComponent<TextMeshProUGUI>().text = teachingResponseCntCur + "";
    }

    /// <summary>
    /// Holds the lock while appending so the writer thread cannot write or clear dataWrite halfway
    /// through a row.
    /// </summary>
    void FileDataPrepare()
    {
        //prepare a string to write in the file
        lock (dataWriteLock)
        {
            // The row ends with a comma before the newline, so each data line carries an empty
            // 25th field after the 24 header columns.
            dataWrite = dataWrite + iterationNumber + "," +cP1Data + "," + cP2Data + "," + cP3Data + "," + cP4Data + "," + learnRequestsCntCur + "," + teachingResponseCntCur + "," + randomStateCntCur + "," + targetCarryStateCntCur+ ","
            + learnRequestsCntCum + "," + teachingResponseCntCum + ","+ directLearnCum + "," + bufferLearnCum + "," + passiveLearnCum + "," + targetsCarriedCum + ","
            + knownCondRedCnt + "," + knownCondGreenCnt + "," + knownCondYellowCnt + "," + knownCondBlueCnt + "," + knownCond0TypeCnt + "," + knownCond1TypeCnt + ","
            + knownCond2TypeCnt + "," + knownCond3TypeCnt + "," + knownCond4TypeCnt + "," + Environment.NewLine ;
        }
    }

    /// <summary>
    /// Converts each zone's collected count to text and to a percentage of that colour's total,
    /// then checks the stop-on-target rule.
    /// </summary>
    void TargetCount()
    {
        cP1Data = cP1ZC.targetsCollected + "";
        cP2Data = cP2ZC.targetsCollected + "";
        cP3Data = cP3ZC.targetsCollected + "";
        cP4Data = cP4ZC.targetsCollected + "";

        // The 0.01 keeps the divisor nonzero when a colour has no targets. Example: 3 collected of
        // 10 gives 3/10.01*100 = 29.97, which is raised to 30. Ten of 10 gives 99.9, which is
        // raised to 100.
        ntRP = Math.Ceiling(((float)cP1ZC.targetsCollected / ((float)trialManagerThis.ntR+0.01f)) * 100);
        ntGP = Math.Ceiling(((float)cP2ZC.targetsCollected / ((float)trialManagerThis.ntG + 0.01f)) * 100);
        ntYP = Math.Ceiling(((float)cP3ZC.targetsCollected / ((float)trialManagerThis.ntY + 0.01f)) * 100);
        ntBP = Math.Ceiling(((float)cP4ZC.targetsCollected / ((float)trialManagerThis.ntB + 0.01f)) * 100);

        // Quitting needs the target setting to be "true" or "True" and all four percentages to be
        // strictly above targetPercent. With targetPercent 90, every colour must reach at least
        // 91.
        if((trialManagerThis.gameManagerThis.target == "true" || trialManagerThis.gameManagerThis.target == "True") && 
            ntRP>trialManagerThis.targetPercent && ntGP>trialManagerThis.targetPercent && ntYP>trialManagerThis.targetPercent && ntBP>trialManagerThis.targetPercent)
        {
           trialManagerThis.gameManagerThis.appQuitF = true;
        }
    }

    // This function counts all state data, called once per physics update (50fps by default)
    private void RobotStateCount()
    {
        // Every total is rebuilt from zero because each value is recomputed from the robots'
        // current state managers. A running sum across steps would count the same robot many
        // times.
        learnRequestsCntCur = 0;
        teachingResponseCntCur = 0;
        randomStateCntCur = 0;
        targetCarryStateCntCur = 0;
        
        learnRequestsCntCum = 0;
        teachingResponseCntCum = 0;
        directLearnCum = 0;
        bufferLearnCum = 0;
        passiveLearnCum = 0;
        targetsCarriedCum = 0;

        knownCondRedCnt = 0;
        knownCondGreenCnt = 0;
        knownCondYellowCnt = 0;
        knownCondBlueCnt = 0;
        
        knownCond0TypeCnt = 0;
        knownCond1TypeCnt = 0;
        knownCond2TypeCnt = 0;
        knownCond3TypeCnt = 0;
        knownCond4TypeCnt = 0;
        
        knownConditionsCumCnt = 0;
        knownConditionsAvgCnt = 0;

        // This is the expensive part as We read all robot's state variables
        StateManager tempSM;
        // Each robot must carry a StateActionAccess component whose stateManager_this is set. This
        // loop is the per-step cost that grows with the robot count.
        foreach (GameObject robotLoop in robotList)
        {
            tempSM = robotLoop.GetComponent<StateActionAccess>().stateManager_this;

            if (tempSM._learnRequestF == true) { learnRequestsCntCur += 1; }

            if (tempSM._teachStateF == true) { teachingResponseCntCur += 1; }

            if (tempSM._randomWalkStateF == true) { randomStateCntCur += 1; }

            if (tempSM._treasureOnBoardF == true) { targetCarryStateCntCur += 1; }

            // The cumulative columns are sums of counters each StateManager keeps across the whole
            // run. They add up to trial totals without this class storing any history.
            learnRequestsCntCum += tempSM.queryCounter;
            
            teachingResponseCntCum += tempSM.teachResponseCount;
            
            directLearnCum += tempSM.directLearntCount;
            bufferLearnCum += tempSM.bufferLearntCount;
            passiveLearnCum += tempSM.passiveLearntCount;
            
            targetsCarriedCum += tempSM.targetsCarriedCount;
            
            // Matches the exact condition text that LearnBT builds from tsrObject.tag, so a robot
            // counts once a Treasure-1 condition has been learnt, whether through a request or the
            // buffer.
            if (tempSM.KnownConditions.Contains("tsrObject.tag==\"Treasure-1\"")) 
            {
                knownCondRedCnt += 1; 
            }
            if (tempSM.KnownConditions.Contains("tsrObject.tag==\"Treasure-2\""))
            {
                knownCondGreenCnt += 1;
            }
            if (tempSM.KnownConditions.Contains("tsrObject.tag==\"Treasure-3\""))
            {
                knownCondYellowCnt += 1;
            }
            if (tempSM.KnownConditions.Contains("tsrObject.tag==\"Treasure-4\""))
            {
                knownCondBlueCnt += 1;
            }
            
            // Example: a robot knowing the Treasure-1 and Treasure-3 conditions adds one to the
            // red and yellow counts above and one to knownCond2TypeCnt.
            knownCond0TypeCnt += tempSM.KnownConditions.Count == 0 ? 1: 0;
            knownCond1TypeCnt += tempSM.KnownConditions.Count == 1 ? 1 : 0;
            knownCond2TypeCnt += tempSM.KnownConditions.Count == 2 ? 1 : 0;
            knownCond3TypeCnt += tempSM.KnownConditions.Count == 3 ? 1 : 0;
            knownCond4TypeCnt += tempSM.KnownConditions.Count == 4 ? 1 : 0;
        }
    }

    // This function actually writes the collected data to actual file, this function is dependent on Thread module of C# system library. This thread gets interrupted when the simulation ends
    void DataWriter()
    {
        using (StreamWriter sw = File.AppendText(Path.Combine(path, fileName + ".csv")))
        {
            // The loop also ends on its own once simStopF is seen after a flush. In that case Join
            // in FixedUpdate returns immediately.
            while (!trialManagerThis.simStopF)
            {
                try
                {
                    // This is real-time sleep, unaffected by Time.timeScale, so the number of rows
                    // per flush grows with simulation speed. The first flush happens ten seconds
                    // after Start.
                    Thread.Sleep(10000);
                    lock (dataWriteLock)
                    {
                        // Writing, flushing and clearing all happen under one lock, so no row
                        // added by FileDataPrepare can be dropped between the write and the clear.
                        sw.Write(dataWrite);
                        sw.Flush();
                        dataWrite = "";
                    }
                }
                catch (ThreadInterruptedException)
                {
                    // Leaving the loop disposes the writer through the using block, which
                    // FixedUpdate relies on before it appends the remaining rows.
                    break;
                }
            }
        }
    }
}
