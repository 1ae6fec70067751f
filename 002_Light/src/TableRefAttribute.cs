/*
 * Attribute that attaches one Type to a class, struct or interface; only one is allowed per type,
 * and derived classes inherit it.
 */
using System;

namespace Light
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = true, AllowMultiple = false)]
    public class TableRefAttribute : Attribute
    {
        private Type type;
        public TableRefAttribute(Type type)
        {
            this.type = type;
        }
        public Type RefType
        {
            get { return type; }
        }
    }
}
