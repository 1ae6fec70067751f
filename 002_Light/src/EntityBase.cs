using System;
using Light.Model;
using Light.Validation;

namespace Light
{
    /// <summary>
    /// Base of a mapped entity: its validation rules and whether its mapped values changed since
    /// it was made, or last loaded or saved by a Dao.
    /// </summary>
    [Serializable]
    public abstract class EntityBase
    {
        #region Fields

        private BrokenRuleList brokenRules = new BrokenRuleList();
        private object[] snapshot;

        #endregion

        #region Constructors

        protected EntityBase()
        {
            TakeSnapshot();
        }

        #endregion

        #region Validation

        /// <summary>
        /// Adds each of the entity's rules through AddRule.
        /// </summary>
        protected virtual void CheckRules() { }

        /// <summary>
        /// Records the rule as broken when isValid is false, and clears it otherwise.
        /// </summary>
        protected void AddRule(string name, string description, bool isValid)
        {
            brokenRules.AddRule(new Rule(name, description, isValid));
        }

        public BrokenRuleList BrokenRules
        {
            get { return brokenRules; }
        }

        /// <summary>
        /// Runs the rules; true when none is broken.
        /// </summary>
        public bool IsValid
        {
            get
            {
                CheckRules();
                return brokenRules.Count == 0;
            }
        }

        #endregion

        #region Changes

        /// <summary>
        /// True when a mapped column's value differs from the one last taken.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                AbstractColumn[] columns = Dao.GetTable(GetType()).Columns;
                for (int i = 0; i < columns.Length; i++)
                    if (!object.Equals(columns[i].Read(this), snapshot[i]))
                        return true;
                return false;
            }
        }

        internal void TakeSnapshot()
        {
            AbstractColumn[] columns = Dao.GetTable(GetType()).Columns;
            snapshot = new object[columns.Length];
            for (int i = 0; i < columns.Length; i++)
                snapshot[i] = columns[i].Read(this);
        }

        #endregion
    }
}
