/*
 * Owns the robot's behaviour tree, which is rebuilt at runtime from a tag string made of a fixed
 * prefix, a list of learned or preset fragments and a fixed suffix. BTString2BTCode turns that
 * string into C# text, which Roslyn scripting compiles and runs against a Globals object. The
 * script's assignment to thisTree is then copied into currentTree. Awake builds the starting tree
 * for the robot type. FixedUpdate reacts to StateManager flags: _resetBTF restores the starting
 * tree and forgets learned fragments, while _compileBTF prepends the latest learnt string and
 * rebuilds.
 */
using System;
using System.Collections.Generic;
using CleverCrow.Fluid.BTs.Trees;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using UnityEngine;
using System.Reflection;
using CleverCrow.Fluid.BTs.Tasks;
using UnityEngine.SocialPlatforms.Impl;

//Current BT reads the StateManager bool variables re to Cleverscrow's input
public class CurrentBT : MonoBehaviour
{
    //BT Managing variables
    public BehaviorTree currentTree;   //Stores Global Tree to update while in use
    public BehaviorTree startingTree;  //Stores Non-changing tree for starting/reset
    
    //Object variables
    public GameObject actionManagerObj;
    public GameObject stateManagerObj;
    public ActionManager actionManagerThis;
    public StateManager stateManagerThis;

    //BT Strings variables
    public string preModBT;                         //Constant BT for base functionality
    public string modBT;                            //Conditional BT needed for learning
    public string postModBT;                        //Base BT for base functionality
    public List<string> modBTList = new List<string>();
    public List<string> modBTListStart = new List<string>();
    public List<string> knownConditionsStart = new List<string>();


    BTString2BTCode generateBT_this;
    public float result;
    public string startBT;
    public string stringBT;
    int i;
    private void Awake()
    {
        actionManagerThis = actionManagerObj.GetComponent<ActionManager>();
        stateManagerThis = stateManagerObj.GetComponent<StateManager>();
        //Start Building the BT with the Tree Builder
        
        preModBT = (  "<sl>\r\n" +
                      "                                              <sq><c>(_collisionDetectedF)<a>(CollisionAvoidance)<e>\r\n" + 
                      "                                              <sq><c>(_waitF)<a>(StopWalk)<e>\r\n" +
                      "                                              <sq><c>(_treasureOnBoardF)<sl><sq><c>(_inZoneF)<a>(PlaceTreasure)<e>\r\n" + 
                      "                                                                          <sq><c>(!_inZoneF)<a>(WalkToCollection)<e>\r\n                                                                          <e>\r\n                                              <e>");
        // RandomWalk is the last child of the outer selector opened in preModBT, so it runs only
        // when the collision, wait, carrying and learned branches all fail; the final <e> closes
        // that selector.
        postModBT = ("\r\n" +
                     "                                              <a>(RandomWalk)\r\n" +
                     "                    <e>");

        generateBT_this = new BTString2BTCode();
        startBT = startingBT(stateManagerThis.robotType);
        
        stringBT = startBT;
        // Plain assignment makes modBTListStart the same list object as modBTList, so later Clear
        // and Insert calls on modBTList show up here too.
        modBTListStart = modBTList;
        knownConditionsStart = stateManagerThis.KnownConditions;
        BuildBT();
        // Kept for memory resets, which reuse this tree instead of recompiling.
        startingTree = currentTree;
        stateManagerThis._compileBTCompleteF = true;
        i = 1;
    }

    private void FixedUpdate()
    {
        if (stateManagerThis._resetBTF) // if memory reset variable
        {
            stateManagerThis._resetBTF = false;
            stateManagerThis.learntString = "";
            // startingBT below clears and refills modBTList and KnownConditions itself, re-adding
            // only the robot type's preset fragments.
            stateManagerThis.KnownConditions.Clear();
            modBTList.Clear();
            stringBT = startingBT(stateManagerThis.robotType);
            currentTree = startingTree;
            stateManagerThis._compileBTCompleteF = true;
        }
        if (stateManagerThis._compileBTF) //Compile BT only once an update is completed
        {
            // The newest fragment goes first, so the selector tries it before older learned or
            // preset ones.
            modBTList.Insert(0, stateManagerThis.learntString);
            modBT = String.Join("", modBTList);
            stringBT = preModBT + modBT + postModBT;
            BuildBT();
            stateManagerThis._compileBTCompleteF = true;
            stateManagerThis.memoryTimer = 0f; //DiscreetMemory timer reset for long term emphy with low learning.
        }
    }
    
    /// <summary>
    /// Being async void, it returns to the caller without waiting, and currentTree changes only
    /// when evaluation finishes; a compilation error leaves currentTree as it was.
    /// </summary>
    async void BuildBT() // Create new BT only once a update happens and then overwrite it
    {
        string stringEvaluate = generateBT_this.stringConverted(stringBT);
        Globals globals = new Globals
        {
            stateManager = stateManagerThis,
            thisGameObject = gameObject, 
            actionManager = actionManagerThis,
            codeBT = stringEvaluate
        };
        
        try
        {
            // The generated text ends in a statement, so the awaited value is unused; the imports
            // and references let the Fluid builder calls, TaskStatus and UnityEngine types
            // compile.
            await CSharpScript.EvaluateAsync<BehaviorTree>(stringEvaluate,
                ScriptOptions.
                    Default.
                    WithImports("UnityEngine", "CleverCrow.Fluid.BTs.Trees", "CleverCrow.Fluid.BTs.Tasks").
                    AddReferences(typeof(TaskStatus).Assembly,
                        typeof(BehaviorTreeBuilder).Assembly,
                       typeof(Transform).Assembly, typeof(Physics).Assembly), globals);
            currentTree = globals.thisTree;
        }
        catch (Microsoft.CodeAnalysis.Scripting.CompilationErrorException)
        {
        }
    }
    /// <summary>
    /// Type 1 gets fragments for all four treasures, types 2 to 5 get one each (type n handles
    /// Treasure-(n-1)), and any other value gets none, leaving only the prefix and suffix. Each
    /// fragment runs PickTreasure, then the matching AssignCP, when the detected object's tag
    /// matches. The method also sets modBT and stringBT.
    /// </summary>
    public string startingBT(int robotType) //Modify Start BT for starting for static robots
    {
        modBTList.Clear();
        stateManagerThis.KnownConditions.Clear();
        if (robotType == 1) // Robot 1 knows everything
        {
            modBTList.Add(   "<sq><c>(tsrObject.tag==\"Treasure-1\")<a>(PickTreasure)<a>(AssignCP1)<e>");
            modBTList.Add(   "<sq><c>(tsrObject.tag==\"Treasure-2\")<a>(PickTreasure)<a>(AssignCP2)<e>");
            modBTList.Add(   "<sq><c>(tsrObject.tag==\"Treasure-3\")<a>(PickTreasure)<a>(AssignCP3)<e>");
            modBTList.Add(   "<sq><c>(tsrObject.tag==\"Treasure-4\")<a>(PickTreasure)<a>(AssignCP4)<e>");
            stateManagerThis.KnownConditions.Add("tsrObject.tag==\"Treasure-1\"");
            stateManagerThis.KnownConditions.Add("tsrObject.tag==\"Treasure-2\"");
            stateManagerThis.KnownConditions.Add("tsrObject.tag==\"Treasure-3\"");
            stateManagerThis.KnownConditions.Add("tsrObject.tag==\"Treasure-4\"");
        }
        else if (robotType == 2) // If robot 2: Knows only TSR-1
        {
            modBTList.Insert(0, "<sq><c>(tsrObject.tag==\"Treasure-1\")<a>(PickTreasure)<a>(AssignCP1)<e>");
            stateManagerThis.KnownConditions.Add("tsrObject.tag==\"Treasure-1\"");
        }
        else if (robotType == 3) // If robot 3: Knows only TSR-2
        {
            modBTList.Insert(0, "<sq><c>(tsrObject.tag==\"Treasure-2\")<a>(PickTreasure)<a>(AssignCP2)<e>");
            stateManagerThis.KnownConditions.Add("tsrObject.tag==\"Treasure-2\"");
        }
        else if (robotType == 4) // If robot 4: Knows only TSR-3
        {
            modBTList.Insert(0, "<sq><c>(tsrObject.tag==\"Treasure-3\")<a>(PickTreasure)<a>(AssignCP3)<e>");
            stateManagerThis.KnownConditions.Add("tsrObject.tag==\"Treasure-3\"");
        }
        else if (robotType == 5) // If robot 5: Knows only TSR-4
        {
            modBTList.Insert(0, "<sq><c>(tsrObject.tag==\"Treasure-4\")<a>(PickTreasure)<a>(AssignCP4)<e>");
            stateManagerThis.KnownConditions.Add("tsrObject.tag==\"Treasure-4\"");
        }
        modBT = String.Join("", modBTList);
        stringBT = preModBT + modBT + postModBT;
        return (stringBT);
    }

    
    /// <summary>
    /// Public fields become script globals, so their names must match the identifiers
    /// BTString2BTCode emits: thisTree, thisGameObject, stateManager and actionManager.
    /// </summary>
    public class Globals //Variables we want to expose in the Script
    {
        public  StateManager stateManager;
        public GameObject thisGameObject;
        public BehaviorTree thisTree;
        public ActionManager actionManager;
        public string codeBT;
    }
}
