/*
 * Serializable record of a named validation rule's outcome, holding a name, a description and
 * whether the rule was broken.
 */
#region Using Directives

using System;

#endregion

namespace Light.Validation
{
    [Serializable]
    public class Rule
    {
        #region Fields

        protected string m_Name;
        protected string m_Description;
        protected bool m_IsBroken = false;

        #endregion

        #region Constructors

        public Rule(string name, string description, bool isValid)
        {
            m_Name = name;
            m_Description = description;
            // Stored inverted, so a rule built with isValid true has IsBroken false; IsBroken is
            // internal, so only this assembly can read the result.
            m_IsBroken = !isValid;
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get { return m_Name; }
        }

        public string Description
        {
            get { return m_Description; } 
        }

        internal bool IsBroken
        {
            get { return m_IsBroken; }
        }

        #endregion
    }
}
