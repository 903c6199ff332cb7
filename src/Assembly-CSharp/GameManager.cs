using System;
using System.IO.Pipes;
using UnityEngine;
using System.IO;
using System.Threading;

using TMPro;

// This is second most important class. This class initializes all values from the FrontEnd.py and pauses, resumes the simulator on some cases. 
// Overall this class controls the environment variables pretty much all except some environment vars in
// name is being suggestive, this is a singleton class
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first GameManager to reach Awake; any later copies destroy themselves.
    /// </summary>
    public static GameManager instance;
    public string receivedStringTest;
    private NamedPipeClientStream pipeClient;
    private NamedPipeClientStream pipeClientPause;
    private NamedPipeClientStream pipeGenClient;
    private StreamReader sr;
    private StreamReader srPause;
    private StreamReader srGen;
    private StreamWriter sw;
    private StreamWriter swPause;
    private StreamWriter swGen;
    public string temp, currentState;
    private Thread readThread;

    public string zones, targ1, targ2, targ3, targ4, obstaclesFlag, selectedScenario, ri, rm, r1, r2, r3, r4, comsRange;
    public string trialsCounts, assignedTrial, timed, timeDura, target, targetPerc, recData, dataSavePath, dataSaveName, memoryDuration;
    
    public bool redZone, greenZone, yellowZone, blueZone;
    
    public bool pauseF, prevStateF, timesStateSetF, appQuitF;

    private Thread pauseHandleThread;

    public float defaultTimeScale;

    public string trialThis;
    public String[] commandArgs;

    public GameObject cmdArgsTxt;

    //This is the most important part as it connects to the PipeServer (initialized by fronend.py with specific parameters)
    void Awake()
    {
        commandArgs = Environment.GetCommandLineArgs();

        MakeSingleton();
        if (instance != this)
        {
            return; //this copy is destroyed, the first instance keeps the link to the server
        }

        // Requires at least one command-line argument; it becomes the suffix of the pipe name, so
        // each trial talks to its own server pipe.
        trialThis = commandArgs[1];
        
        //Open pipe client stream on server's unique name
        pipeClient = new NamedPipeClientStream(".", "GameManagerPipe" + trialThis, PipeDirection.InOut);
        sr = new StreamReader(pipeClient);
        sw = new StreamWriter(pipeClient);

        // Connect blocks the main thread until the server pipe exists.
        pipeClient.Connect();
        // Without AutoFlush the handshake lines would stay buffered and both ends would wait on
        // each other.
        sw.AutoFlush = true;

        //Send pipe client is ready to receive commands message to the server at the other end of pipe
        sw.WriteLine("SimReady");   // 1st message signaling that simulator is ready to receive control parameters

        //Receive variables from server
        zones = sr.ReadLine();

        targ1 = sr.ReadLine();
        targ2 = sr.ReadLine();
        targ3 = sr.ReadLine();
        targ4 = sr.ReadLine();

        obstaclesFlag = sr.ReadLine();
        selectedScenario = sr.ReadLine();

        ri = sr.ReadLine();
        rm = sr.ReadLine();

        r1 = sr.ReadLine();
        r2 = sr.ReadLine();
        r3 = sr.ReadLine();
        r4 = sr.ReadLine();

        comsRange = sr.ReadLine();

        trialsCounts = sr.ReadLine();
        assignedTrial = sr.ReadLine();

        timed = sr.ReadLine();
        timeDura = sr.ReadLine();

        target = sr.ReadLine();
        targetPerc = sr.ReadLine();
        
        recData = sr.ReadLine();
        dataSavePath = sr.ReadLine();
        dataSaveName = sr.ReadLine();

        memoryDuration = sr.ReadLine();

        //Save default time scale state
        defaultTimeScale = Time.timeScale;

        //Check enabled zones
        if(zones.Contains("R"))
        {
            redZone = true;
        }
        if (zones.Contains("G"))
        {
            greenZone = true;
        }
        if (zones.Contains("Y"))
        {
            yellowZone = true;
        }
        if (zones.Contains("O"))
        {
            blueZone = true;
        }

        //Send configuration completed message to the server (2nd message signaling that simulator has completed controll strings)
        sw.WriteLine("ConfigComplete");

        //Start the pause handler thread and send another message that pause thread is ready.
        pauseHandleThread = new Thread(() => PauseHandler());
        pauseHandleThread.Start();
        sw.WriteLine("PauseThreadReady");

        //reset all flaggers
        timesStateSetF = false;
        pauseF = false;
        prevStateF = false;
        appQuitF = false;

        //The pause handling thread is guaranteed thereafter, the pauseThread starts when alll setting communication is done. 
        //The pause handling thread never sends message, instead in background it sets pauseF (pause flag) which in turns sets the timeScale gloabl variable
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The pipe thread only raises flags. Time.timeScale and Application.Quit are applied here
        // on the main thread.
        if(timesStateSetF == true)
        {
            if(prevStateF == true)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = defaultTimeScale;  //Bring back to default timescale
            }
            timesStateSetF = false;
        }
        
        if(appQuitF == true)
        {
            Application.Quit();
        }
    }

    //making game manager a singleton class
    void MakeSingleton()
    {
        if (instance != null)
        {
            // Later copies are destroyed; the kept instance survives scene loads through
            // DontDestroyOnLoad.
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    // Pause handling thread. Which simply reads control message from the server goes to a while loop and only halts when control flag or lock flag is received. This is being handled in C# high level language
    private void PauseHandler()
    {
        prevStateF = false; //start in unpaused state

        while (true)
        {
            // Blocks until the server sends a line. Quit is the only message that ends the loop
            // and closes the pipe.
            currentState = sr.ReadLine();
            if (currentState == "Pause")
            {
                pauseF = true;
                prevStateF = true;
                timesStateSetF = true;
            }
            else if (currentState == "UnPause")
            {
                pauseF = false;
                prevStateF = false;
                timesStateSetF = true;
            }
            else if(currentState == "Quit")
            {
                // prevStateF is left unchanged, so Update reapplies the current pause state before
                // quitting.
                timesStateSetF = true;
                appQuitF = true;
                break;
            }
            else
            {
                pauseF = prevStateF;   //ignore unneeded message and use previous value on purpose
            }
        }
        pipeClient.Close();
    }
}
