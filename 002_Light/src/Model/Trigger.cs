using System.Reflection;

namespace Light.Model
{
    /// <summary>
    /// A method declared with a TriggerAttribute, called on an object for the Actions it was
    /// declared for.
    /// </summary>
    public class Trigger
    {
        private MethodInfo method;
        private Actions action;

        public Trigger(MethodInfo method, Actions action)
        {
            this.method = method;
            this.action = action;
        }

        public MethodInfo Method { get { return method; } }
        public Actions Action { get { return action; } }

        /// <summary>
        /// Calls the method on target when action is one of this trigger's Actions. A failure
        /// inside the method is thrown as a TriggerException holding it.
        /// </summary>
        public void Fire(object target, Actions action)
        {
            if ((this.action & action) == 0)
                return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                throw new TriggerException("Trigger " + method.Name + " failed on " + action + ".", e.InnerException);
            }
        }
    }
}
