// A trial as the program joins it: the test plays the front end over the pipe, the example builds
// the scene, and steps run through the Unity stand-in's loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Trial : IDisposable
{
    public static readonly string DataDir = Directory.CreateTempSubdirectory("trials").FullName;
    static int count;
    public readonly Simulator Scene;
    public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
    public readonly List<string> Said;
    readonly FrontEnd frontEnd;

    // settings: name=value pairs, separated by spaces, over a trial with nothing in it
    public Trial(string settings = "")
    {
        string defaults = "zones=RGYO targ1=0 targ2=0 targ3=0 targ4=0 obstaclesFlag=False selectedScenario=NL ri=0 rm=0 r1=0 r2=0 r3=0 r4=0 "
            + "comsRange=500 trialsCounts=1 assignedTrial=7 timed=False timeDura=30 target=False targetPerc=90 recData=True memoryDuration=20 ";
        // Defaults come first, so a later pair of the same name overrides them. A pair without '='
        // throws.
        foreach (string pair in (defaults + settings).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            Settings[pair.Split('=')[0]] = pair.Split('=')[1];
        Settings["dataSavePath"] = DataDir;
        Settings["dataSaveName"] = "trial" + ++count;
        // Clears the previous trial's singleton and engine state before building a new scene.
        GameManager.instance = null;
        Engine.Reset();
        // GameManager names its pipe after the process's first argument, as the front end starts it
        frontEnd = new FrontEnd(Environment.GetCommandLineArgs()[1]);
        // The handshake runs on another task while the scene builds and loads, and is awaited only
        // after Load, so both ends of the pipe can proceed at once.
        Task<List<string>> handshake = Task.Run(() => frontEnd.Handshake(Settings));
        Scene = Simulator.Build();
        Engine.Load();
        Said = handshake.Result;
    }

    public List<GameObject> Robots => Scene.dataCollection.robotList;
    public StateManager State(int robot) => Robots[robot].GetComponent<StateManager>();
    public string Csv => Path.Combine(DataDir, Settings["dataSaveName"] + ".csv");

    public void Steps(int n = 1)
    {
        for (int i = 0; i < n; i++) Engine.Step();
    }

    // steps until done, for at most 20 s
    public bool Until(Func<bool> done)
    {
        // done is checked before each step, so a condition already true returns without stepping.
        for (var clock = Stopwatch.StartNew(); !done(); Engine.Step())
            if (clock.Elapsed.TotalSeconds > 20) return false;
        return true;
    }

    // puts a robot at x, z; a still robot's actuator stays in test mode
    public StateManager Place(int robot, float x, float z, bool still = true)
    {
        Robots[robot].transform.position = new Vector3(x, 0, z);
        Robots[robot].GetComponent<ActionManager>().actuatorControl.testMode = still;
        return State(robot);
    }

    public GameObject Treasure(int kind, float x, float z) =>
        UnityEngine.Object.Instantiate(Scene.treasurePrefabs[kind - 1], new Vector3(x, 0, z), Quaternion.identity);

    // learner (robot 0, knows nothing) at the origin and a teacher (robot 1, type 2, knows Treasure-1) in range; the
    // robots stand still, 300 apart, with short wait and cool-down; extra robots and settings follow
    public static Trial Lesson(string scenario, string settings = "", System.Action<Simulator> prefab = null)
    {
        var t = new Trial($"selectedScenario={scenario} ri=1 r1=1 {settings}");
        // Runs before the first step, so scene changes are in place when the robots start.
        prefab?.Invoke(t.Scene);
        t.Steps();
        for (int i = 0; i < t.Robots.Count; i++)
        {
            // Robot 2, for example, stands at x = 600.
            StateManager s = t.Place(i, 300 * i, 0);
            s.waitLimit = s.coolDownLimit = s.coolDownCount = 20;
        }
        return t;
    }

    public void Send(string command) => frontEnd.Send(command);

    public void Dispose()
    {
        // The front end may have closed the pipe already; the simulation is still stopped and the
        // pipe closed.
        try { frontEnd.Send("Quit"); } catch (IOException) { }
        Scene.trialManager.simStopF = true;
        frontEnd.Close();
    }
}
