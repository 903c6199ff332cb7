/*
 * Turns a compact tag string such as "<sq><c>(_waitF)<a>(StopWalk)<e>" into C# source text that
 * chains Fluid BehaviorTreeBuilder calls and ends with ".Build();". stringConverted keeps passing
 * the remaining input to codeTranslator, which translates only the leading tag; the loop then cuts
 * off that tag and its bracketed argument. Condition and action tags become lambdas that name
 * stateManager and actionManager, so the text compiles only where those names exist.
 */
using System;
using UnityEngine;
using CleverCrow.Fluid.BTs.Trees;
using CleverCrow.Fluid.BTs.Tasks;
using UnityEngine.SocialPlatforms.Impl;

// This script generates a condition and action BT system that works
// For use in Fluid Calls 

internal class BTString2BTCode // Class to convert any string input to a viable BT compilable code
{
    public string codeOutput;//Output String to return
    private string codeHeader;
    private string splitString;
    private string actionVar;
    private string conditionVar;
    private string waitTimeVar;
    private string waitTimeTics;
    private bool subStringFlag;
    
    public string stringConverted(string stringInput)
    {
        //Initialize header for all compilations.
        codeHeader = "thisTree = new BehaviorTreeBuilder(thisGameObject)";
        codeOutput = codeHeader;
        subStringFlag = false;
        // For example, "<c>(_waitF)<a>(StopWalk)" yields the condition and is cut after its first
        // ')' to "<a>(StopWalk)". That yields the Do call, and the next cut leaves an empty
        // string. Whitespace and line breaks between tags are skipped, because each tag is found
        // with IndexOf('<').
        while (stringInput.Length != 0)
        {
            codeOutput += codeTranslator(stringInput); //translate the leading tag
            // When the first '>' is the last character, only one tag was left, so the input is
            // emptied instead of cut.
            if (stringInput.IndexOf('>') < stringInput.Length - 1)
            {
                if (!subStringFlag)
                    stringInput = stringInput.Substring(stringInput.IndexOf('>') + 1);
                else
                    stringInput = stringInput.Substring(stringInput.IndexOf(')') + 1);
                subStringFlag = false;
            }
            else
            {
                stringInput = "";
            }
        }
        codeOutput += ".Build();";

        return codeOutput;
    }

    private string codeTranslator(string stringInput)
    {
        splitString = stringInput.Substring(stringInput.IndexOf('<') + 1,
            stringInput.IndexOf('>') - stringInput.IndexOf('<') - 1);
        if (splitString == "sl")
        {
            return (".Selector()");
        }
        else if (splitString == "sq")
        {
            return (".Sequence()");
        }
        else if (splitString == "c")
        {
            conditionVar = stringInput.Substring(stringInput.IndexOf('(') + 1,
                stringInput.IndexOf(')') - stringInput.IndexOf('(') - 1);
            // Tells stringConverted to cut after ')', so the argument is not read again as a tag.
            subStringFlag = true;
            // "!_inZoneF" becomes "!stateManager._inZoneF"; Trim removes '!' from both ends.
            if (conditionVar[0] == '!')
            {
                conditionVar = conditionVar.Trim('!');
                return (".Condition(\"\",()=> !stateManager." + conditionVar + ")"); 
            }
            // The condition text is pasted in verbatim, so an expression like
            // tsrObject.tag=="Treasure-1" works provided it contains no ')'.
            return (".Condition(\"\",()=> stateManager." + conditionVar + ")"); 
        }
        else if (splitString == "a")
        {
            actionVar = stringInput.Substring(stringInput.IndexOf('(') + 1,
                stringInput.IndexOf(')') - stringInput.IndexOf('(') - 1);
            subStringFlag = true;
            return (".Do(\"\",()=> {actionManager." + actionVar + "(); return TaskStatus.Success;})");
        }
        else if (splitString == "neg")
        {
            return (".Inverter()");
        }
        else if (splitString == "wt")
        {
            waitTimeVar = stringInput.Substring(stringInput.IndexOf('(') + 1,
                stringInput.IndexOf(')') - stringInput.IndexOf('(') - 1);
            subStringFlag = true;
            return (".WaitTime(" + waitTimeVar + ")");
        }
        else if (splitString == "w")
        {
            waitTimeTics = stringInput.Substring(stringInput.IndexOf('(') + 1,
                stringInput.IndexOf(')') - stringInput.IndexOf('(') - 1);
            subStringFlag = true;
            return (".Wait(" + waitTimeTics + ")");
        }
        else if (splitString == "e")
        {
            return (".End()");
        }
        else
        {
            return ("");
        }
    }

}
