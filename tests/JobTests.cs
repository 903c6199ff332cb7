// One test for each thing the program does, through the program's own joining.
using System.Linq;
using System.Threading.Tasks;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public async Task FrontEndLinkReadsTheSettingsInOrderAndMapsTheZones()
    {
        using var t = new Trial("zones=RO memoryDuration=12.5");
        Assert.Equal(new[] { "SimReady", "ConfigComplete", "PauseThreadReady" }, t.Said);
        GameManager gm = t.Scene.gameManager;
        foreach (string name in FrontEnd.Names)
            Assert.Equal(t.Settings[name], typeof(GameManager).GetField(name).GetValue(gm));
        Assert.Equal(new[] { true, false, false, true }, new[] { gm.redZone, gm.greenZone, gm.yellowZone, gm.blueZone });
        // a second GameManager leaves the link to the first
        var second = Task.Run(() => Object.Instantiate(gm.gameObject, Vector3.zero, Quaternion.identity));
        Assert.Same(second, await Task.WhenAny(second, Task.Delay(5000)));
        Assert.Same(gm, GameManager.instance);
    }

    [Fact]
    public void PauseStopsTimeUnPauseResumesAndQuitEnds()
    {
        using var t = new Trial();
        t.Steps(3);
        DataCollection dc = t.Scene.dataCollection;
        t.Send("Pause");
        Assert.True(t.Until(() => Time.timeScale == 0));
        int paused = dc.iterationNumber;
        t.Steps(5);
        Assert.Equal(paused, dc.iterationNumber);
        t.Send("UnPause");
        Assert.True(t.Until(() => Time.timeScale == 1));
        t.Steps(5);
        Assert.True(dc.iterationNumber > paused);
        t.Send("Quit");
        Assert.True(t.Until(() => Engine.Quitting));
    }

    [Fact]
    public void TrialSetUpShowsZonesScattersTreasuresAndSpawnsEachKind()
    {
        using var t = new Trial("zones=RGY targ1=3 targ2=2 targ3=1 targ4=4 obstaclesFlag=False ri=2 rm=1 r1=1 r2=1 r3=1 r4=1");
        t.Steps();
        Assert.Equal(new[] { true, true, true, false }, t.Scene.zones.Select(z => z.activeSelf));
        Assert.NotNull(GameObject.FindGameObjectWithTag("Treasure-1"));
        Assert.Null(GameObject.FindGameObjectWithTag("Treasure-4"));
        Assert.False(t.Scene.trialManager.obs_obj.activeSelf);
        Assert.Equal(new[] { 0, 0, 1, 2, 3, 4, 5 }, t.Robots.Select((r, i) => t.State(i).robotType));
        Assert.Equal(4, t.State(2).KnownConditions.Count);
        Assert.Equal(new[] { "tsrObject.tag==\"Treasure-3\"" }, t.State(5).KnownConditions);
    }

    [Fact]
    public void TimedTrialQuitsAfterItsDuration()
    {
        using var t = new Trial("timed=True timeDura=0.5");
        t.Steps();
        Assert.False(Engine.Quitting);
        Assert.True(t.Until(() => Engine.Quitting));
        Assert.True(t.Scene.trialManager.timeElapsed >= 0.5);
        Assert.StartsWith(t.Scene.dataCollection.iterationNumber / 5 * 5 + ",", System.IO.File.ReadAllLines(t.Csv)[^1]); // no row lost at the end
    }

    [Fact]
    public void RobotSetUpTakesTheTrialsRangeAndMemory()
    {
        using var t = new Trial("selectedScenario=RL ri=1 comsRange=420 memoryDuration=7");
        t.Steps(2);
        StateManager s = t.State(0);
        Assert.Equal(420f, s.comsSensorObj.GetComponent<SphereCollider>().radius);
        Assert.Equal(7f, s.memoryDuration);
        Assert.True(s._regLearnF);
    }

    [Fact]
    public void TreeTextCompilesIntoTheRobotsStartingTree()
    {
        using var t = new Trial("r2=1");
        t.Steps();
        CurrentBT bt = t.Robots[0].GetComponent<CurrentBT>();
        Assert.NotNull(bt.currentTree);
        Assert.Contains("AssignCP2", bt.stringBT);
        Assert.Equal(new[] { "tsrObject.tag==\"Treasure-2\"" }, t.State(0).KnownConditions);
    }

    [Fact]
    public void KnowingRobotPicksATreasureAndIsSentToItsCollectionPoint()
    {
        using var t = new Trial("rm=1");
        t.Steps();
        StateManager s = t.Place(0, 0, 0);
        GameObject treasure = t.Treasure(2, 50, 0);
        Assert.True(t.Until(() => s._treasureOnBoardF));
        Assert.Equal("CollectionPoint2", s.currentCP.tag);
        Assert.Equal("Picked-Treasure-2", treasure.tag);
        Assert.Equal(t.Robots[0].GetComponent<ActionManager>().treasureCarryObj.transform, treasure.transform.parent);
    }
    [Fact]
    public void RobotCarriesATreasureToItsZoneAndPlacesIt()
    {
        using var t = new Trial("targ2=1 rm=1");
        t.Steps();
        StateManager s = t.Place(0, 800, 800, still: false);
        GameObject.FindGameObjectWithTag("Treasure-2").transform.position = new Vector3(850, 0, 800);
        Assert.True(t.Until(() => s.targetsCarriedCount == 1));
        Assert.False(s._treasureOnBoardF);
        Assert.True(s._waitF);
        Assert.Equal(1, t.Scene.zones[1].GetComponent<zoneCollectors>().targetsCollected);
        t.Steps();
        Assert.Equal(100, t.Scene.dataCollection.ntGP);
        Assert.Equal(Vector3.zero, t.Robots[0].GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void SensorsFindWallsObstaclesRobotsAndRobotsInRange()
    {
        using var t = new Trial("obstaclesFlag=True ri=3");
        t.Steps();
        StateManager nearWall = t.Place(0, 2100, 0), a = t.Place(1, -1000, 0), b = t.Place(2, -850, 0);
        t.Steps(2);
        Assert.Equal("wall", nearWall.CollisionList.Single().tag);
        Assert.Equal(t.Robots[2], a.CollisionList.Single().gameObject);
        Assert.Contains(t.Robots[2], a.robotsInComsRange);
        t.Place(0, 600, 0);
        t.Place(2, -2000, -1900);
        t.Steps(2);
        Assert.Equal("CollisionPerimeter", nearWall.CollisionList.Single().tag);
        Assert.False(a._collisionDetectedF);
        Assert.DoesNotContain(t.Robots[2], a.robotsInComsRange);
    }

    [Fact]
    public void LearnerAsksATeacherInRangeLearnsAndThenCollects()
    {
        using var t = Trial.Lesson("RL");
        StateManager learner = t.State(0), teacher = t.State(1);
        t.Treasure(1, 50, 0);
        Assert.True(t.Until(() => learner._treasureOnBoardF));
        Assert.Equal("CollectionPoint1", learner.currentCP.tag);
        Assert.Equal((1, 1, 1), (learner.queryCounter, learner.directLearntCount, teacher.teachResponseCount));
        Assert.Contains("tsrObject.tag==\"Treasure-1\"", learner.KnownConditions);
    }

    [Fact]
    public void PassiveLearnerLearnsWhatItOverhears()
    {
        using var t = Trial.Lesson("PL", "r2=1");
        StateManager listener = t.State(2);
        t.Treasure(1, 50, 0);
        Assert.True(t.Until(() => listener.passiveLearntCount == 1));
        Assert.Equal(2, listener.KnownConditions.Count);
        Assert.Equal(0, listener.queryCounter);
        t.Steps();
        Assert.Contains("AssignCP1", t.Robots[2].GetComponent<CurrentBT>().stringBT);
    }

    [Fact]
    public void EphemeralLearnerForgetsAfterItsMemoryDuration()
    {
        using var t = Trial.Lesson("EL", "memoryDuration=0.4");
        StateManager learner = t.Place(0, 0, 0, still: false);
        t.Treasure(1, 50, 0);
        Assert.True(t.Until(() => learner.directLearntCount == 1));
        Assert.True(t.Until(() => learner.KnownConditions.Count == 0));
        Assert.Empty(t.Robots[0].GetComponent<CurrentBT>().modBTList);
        Assert.Single(t.State(1).KnownConditions);
    }

    [Fact]
    public void DataCollectionShowsCountersAndWritesTheCsv()
    {
        using var t = new Trial("ri=2 r3=1 targ3=4");
        t.Scene.gameManager.commandArgs = new[] { "Example.dll" }; // started with no argument
        t.Steps(10);
        Simulator scene = t.Scene;
        Assert.Equal(("10", "2", "4", "2", "1", "No Learning", "No cmd args"), (scene.Text("iterTxt"), scene.Text("ignoRobotsTxt"),
            scene.Text("yellowTargetsPTxt"), scene.Text("kcNoneTxt"), scene.Text("yellowRobotsDTxt"), scene.Text("simModeTxt"), scene.Text("cmdArgsTxt")));
        Assert.StartsWith("Iteration,T-Red Collected,", System.IO.File.ReadAllText(t.Csv));
        Assert.True(t.Until(() => System.IO.File.ReadAllLines(t.Csv).Length > 2));
        t.Scene.trialManager.simStopF = true; // the stop writes every row gathered since the last append
        t.Steps();
        string[] lines = System.IO.File.ReadAllText(t.Csv).Split(System.Environment.NewLine);
        Assert.StartsWith("5,0,0,0,0,", lines[1]);
        Assert.Equal("", lines[^1]);
        Assert.All(lines[1..^1], line => Assert.Matches(@"^(\d+,){24}$", line));
        Assert.Equal(Enumerable.Range(1, scene.dataCollection.iterationNumber / 5).Select(i => i * 5 + ""), lines[1..^1].Select(l => l.Split(',')[0]));
    }

    [Fact]
    public void LightShowsRunningLearningAndTeaching()
    {
        using var t = new Trial("ri=1");
        t.Steps();
        StateManager s = t.Place(0, 0, 0);
        Light light = t.Robots[0].GetComponent<Light>();
        t.Steps(50);
        Assert.Equal(Color.cyan, light.color);
        s._waitF = s._learnRequestF = true;
        t.Steps();
        Assert.True(light.color.b == 1 && light.color.r == 0 && light.color.g < 1);
        s._learnRequestF = false;
        s._teachStateF = true;
        t.Steps();
        Assert.True(light.color.r > 0 && light.color.b < 1);
    }

    [Fact]
    public void CameraSwitchesBetweenTwoViews()
    {
        using var t = new Trial();
        t.Scene.gui.CameraView(1);
        Assert.Equal((false, true), (t.Scene.gui.cam1.activeSelf, t.Scene.gui.cam2.activeSelf));
        t.Scene.gui.CameraView(0);
        Assert.Equal((true, false), (t.Scene.gui.cam1.activeSelf, t.Scene.gui.cam2.activeSelf));
    }

    [Fact]
    public void OlderDriveSetsSpeedByRobotKind()
    {
        Engine.Reset();
        Rigidbody Robot(string kind)
        {
            var body = new GameObject(kind) { tag = kind };
            body.AddComponent<StateVariables>();
            var actuator = new GameObject("Actuator");
            actuator.transform.SetParent(body.transform, false);
            actuator.AddComponent<Actuator>();
            return body.AddComponent<Rigidbody>();
        }
        Rigidbody big = Robot("BigRobot"), small = Robot("SmallRobot");
        for (int i = 0; i < 3; i++) Engine.Step();
        Assert.Equal(new Vector3(200, 0, 0), big.velocity);
        Assert.Equal(new Vector3(100, 0, 0), small.velocity);
    }

    [Fact]
    public void SmallPartsAnswerBufferHoldAndShare()
    {
        using var t = new Trial("ri=2");
        t.Steps();
        GameObject robot = t.Robots[0];
        Assert.Same(t.State(0), robot.GetComponent<StateActionAccess>().stateManager_this);
        MessageManager messages = robot.GetComponent<MessageManager>();
        messages.MessageHandler("q", "first");
        messages.MessageHandler("q", "second");
        t.Steps();
        Assert.Equal(("first", 1), (messages.messageList["q"], messages.curMessageQSize));
        Assert.Empty(t.Robots[1].GetComponent<MessageManager>().messageList);
        Assert.False(robot.GetComponent<ComsState>().isTaught);
        Assert.Equal("ask", new GameObject().AddComponent<StringBTManager>().queryBT("ask"));
    }
}
