// The simulator: does Unity's part for the scripts in src/. It builds in code the scene and the
// prefabs that the scripts expect, with the fields the inspector would set, loads the scene and
// runs the player loop until Application.Quit, then prints the on-screen texts.
// Started by the front end with the trial number as its first argument.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Holds the objects that Build creates so that Text can read DataCollection's fields once the run
/// is over. Each Labels entry splits at its colon into a DataCollection field name and the label
/// printed before that field's text. Build and Texts walk the entries in the same order.
/// </summary>
public class Simulator
{
    // DataCollection's text fields and the labels they stand beside on screen
    public static readonly string[][] Labels = new[] {
        "trialTxt:Trial", "trialDuraTxt:Trial duration (s)", "trialPercLimTxt:Target percentage", "fileNameTxt:Data file",
        "simModeTxt:Learning mode", "ignoRobotsTxt:Robots knowing none", "multiRobotsTxt:Robots knowing all",
        "redRobotsTxt:Red robots", "greenRobotsTxt:Green robots", "yellowRobotsTxt:Yellow robots", "blueRobotsTxt:Orange robots",
        "redTargetsPTxt:Red treasures", "greenTargetsPTxt:Green treasures", "yellowTargetsPTxt:Yellow treasures", "blueTargetsPTxt:Orange treasures",
        "cP1Txt:Red collected", "cP2Txt:Green collected", "cP3Txt:Yellow collected", "cP4Txt:Orange collected",
        "redPercTxt:Red collected %", "greenPercTxt:Green collected %", "yellowPercTxt:Yellow collected %", "bluePercTxt:Orange collected %",
        "redRobotsDTxt:Robots knowing red", "greenRobotsDTxt:Robots knowing green", "yellowRobotsDTxt:Robots knowing yellow", "blueRobotsDTxt:Robots knowing orange",
        "kcNoneTxt:Robots knowing 0 treasures", "kc1Txt:Robots knowing 1", "kc2Txt:Robots knowing 2", "kc3Txt:Robots knowing 3", "kc4Txt:Robots knowing 4",
        "iterTxt:Iterations", "timeLapseTxt:Time elapsed (s)", "randomWalkStateTxt:Random walking", "treasureCollectStateTxt:Carrying treasure",
        "queryStateTxt:Learn requests", "teachStateTxt:Teach responses", "cmdArgsTxt:Trial argument" }.Select(l => l.Split(':')).ToArray();

    public GameManager gameManager;
    public TrialManager trialManager;
    public DataCollection dataCollection;
    public GUIHandler gui;
    public GameObject robotPrefab;
    /// <summary>
    /// Index i holds the treasure prefab of zone i + 1. Build hands indices 0 to 3 to
    /// TrialManager's R, G, Y and B fields in that order, as it does with zones.
    /// </summary>
    public GameObject[] treasurePrefabs = new GameObject[4];
    public GameObject[] zones = new GameObject[4];

    /// <summary>
    /// The at argument is a local position, so it is a world position only when parent is null. A
    /// positive radius adds a SphereCollider of that size; zero, the default, adds none.
    /// </summary>
    static GameObject Make(string name, string tag = "Untagged", Transform parent = null, Vector3 at = default, float radius = 0)
    {
        var go = new GameObject(name) { tag = tag };
        // Parenting with worldPositionStays false before setting localPosition keeps at relative
        // to the parent. For a collection point, Vector3.zero therefore puts it at its zone's
        // centre.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = at;
        if (radius > 0) go.AddComponent<SphereCollider>().radius = radius;
        return go;
    }

    public static Simulator Build()
    {
        var s = new Simulator();
        s.gameManager = Make("GameManager").AddComponent<GameManager>();
        s.trialManager = Make("TrialManager", "TrialManager").AddComponent<TrialManager>();
        s.dataCollection = Make("DataCollection").AddComponent<DataCollection>();
        // An empty list, as the inspector gives an unset public List field, rather than null.
        s.dataCollection.robotList = new List<GameObject>();
        s.dataCollection.trialManagerObj = s.trialManager.gameObject;
        foreach (string[] label in Labels)
        {
            GameObject text = Make(label[1]);
            text.AddComponent<TextMeshProUGUI>();
            // Reflection finds the public field named by the entry's first part and stores the
            // text object in it. If DataCollection has no such field, GetField returns null and
            // SetValue throws, so the entries must match the field names exactly.
            typeof(DataCollection).GetField(label[0]).SetValue(s.dataCollection, text);
        }

        // the four zones: an outer collector with an inner collection point, and each zone's treasure
        float[][] corners = { new[] { -1400f, 1400f }, new[] { 1400f, 1400f }, new[] { -1400f, -1400f }, new[] { 1400f, -1400f } };
        // Zone n sits at corner n - 1: zone 1 at (-1400, 1400), 2 at (1400, 1400), 3 at (-1400,
        // -1400) and 4 at (1400, -1400). With its 300 radius, each zone spans 1100 to 1700 from
        // the centre on both axes, so it stays inside the ±2000 field.
        for (int i = 0; i < 4; i++)
        {
            int n = i + 1;
            s.zones[i] = Make("Zone" + n, "CollectionPointOuter" + n, null, new Vector3(corners[i][0], 0, corners[i][1]), 300);
            s.zones[i].AddComponent<zoneCollectors>();
            // The inner point has radius 100 and is centred in its zone, so it lies wholly inside
            // the 300 outer sphere.
            Make("CollectionPoint" + n, "CollectionPoint" + n, s.zones[i].transform, Vector3.zero, 100);
            // Each treasure is built at the origin without a parent. Object.Instantiate sets a
            // clone's position and rotation from its arguments, so this position does not carry
            // over to clones.
            s.treasurePrefabs[i] = Engine.Prefab(Make("Treasure" + n, "Treasure-" + n, null, Vector3.zero, 30));
        }
        var dc = s.dataCollection;
        (dc.cP1Obj, dc.cP2Obj, dc.cP3Obj, dc.cP4Obj) = (s.zones[0], s.zones[1], s.zones[2], s.zones[3]);

        // walls around the +-2000 field: spheres so large that their surface is flat there
        const float far = 100000f;
        // Each wall's centre lies 2200 + 100000 out along its axis, so its near surface is at
        // 2200. Across the 4000-wide field that surface bends back by only about 20 units: 100000
        // - sqrt(100000² - 2000²) ≈ 20.
        foreach (Vector3 side in new[] { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1) })
            Make("Wall", "wall", null, side * (2200f + far), far);
        GameObject obstacles = Make("Obstacles");
        // Four obstacles of radius 120 sit 700 from the centre on each axis. They are all children
        // of one Obstacles object, which TrialManager receives as obs_obj.
        foreach (Vector3 at in new[] { new Vector3(700, 0, 0), new Vector3(-700, 0, 0), new Vector3(0, 0, 700), new Vector3(0, 0, -700) })
            Make("Obstacle", "CollisionPerimeter", obstacles.transform, at, 120);

        s.gui = Make("GUI").AddComponent<GUIHandler>();
        s.gui.cam1 = Make("Camera1");
        s.gui.cam2 = Make("Camera2");
        s.gui.cam2.SetActive(false);

        s.robotPrefab = Engine.Prefab(BuildRobot());

        // TrialManager gets the outer zone objects, not the inner points. It gets these and the
        // treasure prefabs in the same R, G, Y, B order as DataCollection's cP1 to cP4.
        TrialManager tm = s.trialManager;
        tm.gameManager_obj = s.gameManager.gameObject;
        tm.dataCollector_obj = dc.gameObject;
        (tm.cpR_obj, tm.cpG_obj, tm.cpY_obj, tm.cpB_obj) = (s.zones[0], s.zones[1], s.zones[2], s.zones[3]);
        (tm.tR_Obj, tm.tG_Obj, tm.tY_Obj, tm.tB_Obj) = (s.treasurePrefabs[0], s.treasurePrefabs[1], s.treasurePrefabs[2], s.treasurePrefabs[3]);
        tm.obs_obj = obstacles;
        tm.robotObj = s.robotPrefab;
        return s;
    }

    /// <summary>
    /// Builds a root tagged BigRobot with a radius-40 collider, a Rigidbody and every behaviour
    /// script, plus children for the actuator, four sensors and two holders without colliders.
    /// Every reference field points at the robot itself or one of its children. Object.Instantiate
    /// remaps fields through its map of originals to copies, so each clone's scripts refer to that
    /// clone's own parts.
    /// </summary>
    static GameObject BuildRobot()
    {
        GameObject robot = Make("Robot", "BigRobot", null, Vector3.zero, 40);
        robot.AddComponent<Rigidbody>();
        GameObject actuator = Make("Actuator", "Untagged", robot.transform);
        // The sensor spheres, all centred on the robot, reach 150 for collision, 120 for treasure,
        // 50 for collection point and 300 for comms.
        GameObject collision = Make("CollisionSensor", "Untagged", robot.transform, Vector3.zero, 150);
        GameObject tsr = Make("TreasureSensor", "Untagged", robot.transform, Vector3.zero, 120);
        GameObject cpSensor = Make("CollectionPointSensor", "Untagged", robot.transform, Vector3.zero, 50);
        GameObject comms = Make("CommsSensor", "Untagged", robot.transform, Vector3.zero, 300);
        GameObject carrier = Make("TreasureCarrier", "Untagged", robot.transform);
        GameObject dummy = Make("Dummy", "Untagged", robot.transform);

        StateManager sm = robot.AddComponent<StateManager>();
        (sm.dummyObject, sm.comsSensorObj) = (dummy, comms);
        ActionManager am = robot.AddComponent<ActionManager>();
        (am.stateManagerObj, am.treasureCarryObj) = (robot, carrier);
        CurrentBT bt = robot.AddComponent<CurrentBT>();
        (bt.stateManagerObj, bt.actionManagerObj) = (robot, robot);
        MainBT main = robot.AddComponent<MainBT>();
        (main.actuator, main.currentBTObj, main.actionManagerObj, main.stateManagerObj) = (actuator, robot, robot, robot);
        RegLearnBT learn = robot.AddComponent<RegLearnBT>();
        (learn.stateManagerObj, learn.messageManagerObj, learn.actionManagerObj) = (robot, robot, robot);
        PassLearnBT pass = robot.AddComponent<PassLearnBT>();
        (pass.stateManagerObj, pass.messageManagerObj) = (robot, robot);
        TeachBT teach = robot.AddComponent<TeachBT>();
        (teach.stateManagerObj, teach.currentBTObj, teach.actionManagerObj) = (robot, robot, robot);
        robot.AddComponent<MessageManager>();
        StateActionAccess access = robot.AddComponent<StateActionAccess>();
        (access._stateManager_Obj, access._actionManager_Obj) = (robot, robot);
        robot.AddComponent<ComsState>().stateManager_Obj = robot;
        lightingControl light = robot.AddComponent<lightingControl>();
        (light.StateManagerObj, light.thisLight) = (robot, robot.AddComponent<Light>());

        actuator.AddComponent<ActuatorControl>().robotBody = robot;
        collision.AddComponent<Sense_Collision>().stateManagerObj = robot;
        tsr.AddComponent<Sense_TSR>().stateManagerObj = robot;
        cpSensor.AddComponent<Sensor_CollectionPoint>().stateManagerObj = robot;
        CommsSensor cs = comms.AddComponent<CommsSensor>();
        (cs.stateManagerObj, cs.messageManagerObj) = (robot, robot);
        return robot;
    }

    // what DataCollection's text object in the given field shows
    public string Text(string field) =>
        ((GameObject)typeof(DataCollection).GetField(field).GetValue(dataCollection)).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// Yields one line per label in Labels order: the label, a colon, then whatever that field's
    /// text object currently shows.
    /// </summary>
    public IEnumerable<string> Texts() => Labels.Select(l => l[1] + ": " + Text(l[0]));

    static void Main()
    {
        Simulator scene = Build();
        Time.timeScale = 10; // the project's Time setting: 500 physics steps a real second
        Engine.Run();
        // The texts are read after Run returns, so they show what the scripts left on screen at
        // quit.
        foreach (string line in scene.Texts()) Console.WriteLine(line);
        Environment.Exit(0); // as a player does: the scripts' own threads are not waited for
    }
}
