// The rules and branches that the jobs rest on.
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
    const string Red = "tsrObject.tag==\"Treasure-1\"";

    [Fact]
    public void EveryTreeTagCompilesAndTicksToItsEffect()
    {
        using var t = new Trial("ri=1");
        t.Steps();
        StateManager s = t.Place(0, 0, 0);
        s.learntString = "<sq><c>(!_knownTreasureF)<neg><c>(_tsrDetectedF)<e><wt>(0.04)<w>(2)<a>(AssignCP2)<e>";
        s._compileBTF = true;
        t.Steps(4); // the compile, then two ticks waiting the time and one waiting the ticks
        Assert.Equal(0, s.pickedT2);
        t.Steps();
        Assert.Equal(("CollectionPoint2", 1), (s.currentCP.tag, s.pickedT2));
        t.Steps(5);
        Assert.Equal(1, s.pickedT2);
    }

    [Fact]
    public void ScenariosSetTheirLearningFlags()
    {
        using var t = new Trial("ri=1");
        t.Steps();
        StateManager s = t.State(0);
        foreach (var (scenario, flags) in new[] { ("RL", "1000"), ("PL", "0100"), ("PLB", "0010"), ("EL", "0001"), ("NL", "0000") })
        {
            s.InitializeRobot(0, scenario, 500, 20);
            Assert.Equal(flags, string.Concat(new[] { s._regLearnF, s._passLearnF, s._bufferLearnF, s._ephiLearnF }.Select(b => b ? "1" : "0")));
        }
    }

    [Fact]
    public void UnansweredRequestWaitsThenCoolsDown()
    {
        using var t = new Trial("selectedScenario=RL ri=1");
        t.Steps();
        StateManager s = t.Place(0, 0, 0);
        s.waitLimit = s.coolDownLimit = s.coolDownCount = 20;
        t.Treasure(1, 50, 0);
        Assert.True(t.Until(() => s._learnRequestF));
        Assert.Equal((true, Red), (s._waitF, s.queryString));
        Assert.True(t.Until(() => !s._waitF));
        t.Steps();
        Assert.Equal((false, true, false, ""), (s._learnRequestF, s._coolDownF, s._tsrEnableF, s.queryString));
        Assert.True(t.Until(() => !s._coolDownF));
        Assert.True(s._tsrEnableF);
        Assert.Equal(0, s.directLearntCount);
    }

    [Fact]
    public void BufferedLearnerTakesOverheardTeachingInsteadOfAsking()
    {
        using var t = Trial.Lesson("PLB", "r2=1");
        StateManager listener = t.State(2);
        MessageManager buffer = t.Robots[2].GetComponent<MessageManager>();
        t.Treasure(1, 50, 0);
        Assert.True(t.Until(() => buffer.messageList.ContainsKey(Red)));
        Assert.DoesNotContain(Red, listener.KnownConditions);
        t.Treasure(1, 650, 0);
        Assert.True(t.Until(() => listener.bufferLearntCount == 1));
        Assert.Contains(Red, listener.KnownConditions);
        Assert.Equal(0, listener.queryCounter);
    }

    // robots run LearnBT, the second learner version, in place of RegLearnBT and PassLearnBT
    static void SecondLearner(Simulator scene)
    {
        Object.Destroy(scene.robotPrefab.GetComponent<RegLearnBT>());
        Object.Destroy(scene.robotPrefab.GetComponent<PassLearnBT>());
        LearnBT learn = scene.robotPrefab.AddComponent<LearnBT>();
        learn.stateManager_Obj = learn.messageManager_Obj = scene.robotPrefab;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PassiveLearnerBuildsEveryLessonOverheardInOneStep(bool secondVersion)
    {
        using var t = Trial.Lesson("PL", prefab: secondVersion ? SecondLearner : null);
        MessageManager buffer = t.Robots[0].GetComponent<MessageManager>();
        foreach (int kind in new[] { 3, 4 })
            buffer.MessageHandler($"tsrObject.tag==\"Treasure-{kind}\"", $"<sq><c>(tsrObject.tag==\"Treasure-{kind}\")<a>(PickTreasure)<a>(AssignCP{kind})<e>");
        Assert.True(t.Until(() => buffer.messageList.Count == 0));
        t.Steps(2);
        string tree = t.Robots[0].GetComponent<CurrentBT>().stringBT;
        Assert.True(tree.Contains("AssignCP3") && tree.Contains("AssignCP4"), tree);
    }

    [Fact]
    public void SecondLearnerVersionLearnsOneLesson()
    {
        using var t = Trial.Lesson("RL", prefab: SecondLearner);
        StateManager learner = t.State(0);
        t.Treasure(1, 50, 0);
        Assert.True(t.Until(() => learner.directLearntCount == 1));
        Assert.Equal(1, learner.queryCounter);
        Assert.Contains(Red, learner.KnownConditions);
    }

    [Fact]
    public void SecondRunnerVersionTakesTheNewTreeOnce()
    {
        using var t = Trial.Lesson("RL", prefab: scene =>
        {
            GameObject robot = scene.robotPrefab;
            HighLevelControl runner = robot.AddComponent<HighLevelControl>();
            runner.actuator = robot.GetComponent<MainBT>().actuator;
            Object.Destroy(robot.GetComponent<MainBT>());
            runner.currentBT_Obj = runner.actionManager_Obj = runner.stateManager_Obj = robot;
        });
        StateManager learner = t.State(0);
        t.Treasure(1, 50, 0);
        Assert.True(t.Until(() => learner._treasureOnBoardF));
        Assert.Equal(1, learner.directLearntCount);
        Assert.Single(t.Robots[0].GetComponent<CurrentBT>().modBTList);
    }

    [Fact]
    public void CollisionAvoidanceTurnsAwayFromTheObstacle()
    {
        using var t = new Trial("obstaclesFlag=True ri=1");
        t.Steps();
        t.Place(0, 500, 0);
        t.Steps(2);
        Vector3 wanted = t.Robots[0].GetComponent<ActionManager>().actuatorControl.resultantVelocity;
        Assert.True(wanted.x < 0 && wanted.magnitude > 0);
    }

    [Fact]
    public void TargetTrialQuitsOnlyWhenEveryZonePassesThePercentage()
    {
        using var t = new Trial("target=True targetPerc=50 targ1=1 targ2=1 targ3=1 targ4=1");
        t.Steps();
        for (int i = 0; i < 3; i++) t.Scene.zones[i].GetComponent<zoneCollectors>().targetsCollected = 1;
        t.Steps(2);
        Assert.False(Engine.Quitting);
        t.Scene.zones[3].GetComponent<zoneCollectors>().targetsCollected = 1;
        t.Steps(2);
        Assert.True(Engine.Quitting);
    }
}
