/*
 * Rule that also carries a group name; it adds no checking of its own and only stores the label
 * given at construction.
 */
using System;

namespace Light.Validation
{
    [Serializable]
    public class GroupRule : Rule
    {

        #region Fields

        protected string m_Group;

        #endregion

        #region Constructors

        public GroupRule(string name, string description, string group, bool isValid)
            : base(name, description, isValid)
        {
            m_Group = group;
        }

        #endregion

        #region Public Properties

        public string Group
        {
            get { return m_Group; }
        }

        #endregion

    }
}
