// Stand-in for RAIN AI (not available for this build): the base of custom behaviour-tree actions and their attribute.
using System;

namespace RAIN.Action
{
    public class RAINAction
    {
        public enum ActionResult { SUCCESS, FAILURE, RUNNING }

        public virtual void Start(Core.AI ai) { }
        public virtual ActionResult Execute(Core.AI ai) { return ActionResult.SUCCESS; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RAINActionAttribute : Attribute
    {
        public RAINActionAttribute(string name) { }
    }
}
