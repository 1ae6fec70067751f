using System;
using System.Data;

namespace Light
{
    /// <summary>
    /// Declares a column on the class for the member named MemberName, for members that cannot
    /// carry a ColumnAttribute themselves. The column is named after the member unless Name is set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = true)]
    public class MappingAttribute : ColumnAttribute
    {
        private string memberName;

        public MappingAttribute(string memberName, DbType dbType) : base(memberName, dbType)
        {
            this.memberName = memberName;
        }

        public string MemberName { get { return memberName; } }
    }
}
