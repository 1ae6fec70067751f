using System;

namespace Light
{
    /// <summary>
    /// Marks a parameterless method that the Dao calls on an object for the given Actions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class TriggerAttribute : Attribute
    {
        private Actions action;

        public TriggerAttribute(Actions action)
        {
            this.action = action;
        }

        public Actions Action { get { return action; } }
    }
}
