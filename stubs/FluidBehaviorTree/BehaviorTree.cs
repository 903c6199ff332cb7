// Replacement for the Fluid Behavior Tree package (CleverCrow.Fluid.BTs): the builder calls that
// BTString2BTCode's generated code uses, and a tree that ticks them. Written from its callers.
using System;
using System.Collections.Generic;
using CleverCrow.Fluid.BTs.Tasks;
using UnityEngine;

namespace CleverCrow.Fluid.BTs.Tasks
{
    public enum TaskStatus { Success, Failure, Continue }

    public abstract class TaskNode
    {
        public abstract TaskStatus Update();
        internal virtual void AddChild(TaskNode child) => throw new InvalidOperationException(GetType().Name + " takes no child");
    }

    // Sequence (stops at the first child that does not succeed) or selector (at the first that does not fail);
    // a child that answered Continue is resumed on the next tick.
    public class Composite : TaskNode
    {
        readonly TaskStatus passOn;
        readonly List<TaskNode> children = new List<TaskNode>();
        int current;

        public Composite(bool selector) => passOn = selector ? TaskStatus.Failure : TaskStatus.Success;

        internal override void AddChild(TaskNode child) => children.Add(child);

        public override TaskStatus Update()
        {
            for (; current < children.Count; current++)
            {
                TaskStatus status = children[current].Update();
                if (status == TaskStatus.Continue) return status;
                if (status != passOn) { current = 0; return status; }
            }
            current = 0;
            return passOn;
        }
    }

    public class Inverter : TaskNode
    {
        TaskNode child;

        internal override void AddChild(TaskNode node) => child = child == null ? node : throw new InvalidOperationException("Inverter takes one child");

        public override TaskStatus Update()
        {
            TaskStatus status = child.Update();
            return status == TaskStatus.Continue ? status : status == TaskStatus.Success ? TaskStatus.Failure : TaskStatus.Success;
        }
    }

    public class Action : TaskNode
    {
        readonly Func<TaskStatus> action;
        public Action(Func<TaskStatus> action) => this.action = action;
        public override TaskStatus Update() => action();
    }

    public class Condition : TaskNode
    {
        readonly Func<bool> condition;
        public Condition(Func<bool> condition) => this.condition = condition;
        public override TaskStatus Update() => condition() ? TaskStatus.Success : TaskStatus.Failure;
    }

    // Continue until the given ticks, or seconds of Time.deltaTime, have passed; then Success.
    public class Wait : TaskNode
    {
        readonly float limit;
        readonly bool seconds;
        float passed;

        public Wait(float limit, bool seconds) { this.limit = limit; this.seconds = seconds; }

        public override TaskStatus Update()
        {
            if (passed < limit)
            {
                passed += seconds ? Time.deltaTime : 1;
                if (!seconds || passed < limit) return TaskStatus.Continue;
            }
            passed = 0;
            return TaskStatus.Success;
        }
    }
}

namespace CleverCrow.Fluid.BTs.Trees
{
    public class BehaviorTree
    {
        readonly TaskNode root;
        internal BehaviorTree(TaskNode root) => this.root = root;
        public TaskStatus Tick() => root.Update();
    }

    public class BehaviorTreeBuilder
    {
        readonly Stack<TaskNode> open = new Stack<TaskNode>();
        readonly TaskNode root = new Composite(false);

        public BehaviorTreeBuilder(GameObject owner) => open.Push(root);

        BehaviorTreeBuilder Add(TaskNode node, bool opens = false)
        {
            open.Peek().AddChild(node);
            if (opens) open.Push(node);
            return this;
        }

        public BehaviorTreeBuilder Selector() => Add(new Composite(true), true);
        public BehaviorTreeBuilder Sequence() => Add(new Composite(false), true);
        public BehaviorTreeBuilder Inverter() => Add(new Inverter(), true);
        public BehaviorTreeBuilder Condition(string name, Func<bool> condition) => Add(new Condition(condition));
        public BehaviorTreeBuilder Do(string name, Func<TaskStatus> action) => Add(new Tasks.Action(action));
        public BehaviorTreeBuilder WaitTime(double seconds) => Add(new Wait((float)seconds, true));
        public BehaviorTreeBuilder Wait(int ticks) => Add(new Wait(ticks, false));

        public BehaviorTreeBuilder End()
        {
            if (open.Count > 1) open.Pop();
            return this;
        }

        public BehaviorTree Build() => new BehaviorTree(root);
    }
}
