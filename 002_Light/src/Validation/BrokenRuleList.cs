using System;
using System.Collections;

using System.Collections.Generic;

namespace Light.Validation
{
    /// <summary>
    /// Provides a collection of rule violations.
    /// </summary>
    [Serializable()]
    public class BrokenRuleList : IEnumerable<Rule>
    {
        #region -- Variables

        /// <summary>
        /// This is keyed by rule name, so a second broken rule with the same name replaces the
        /// first.
        /// </summary>
        Dictionary<string, Rule> m_BrokenRules = new Dictionary<string, Rule>();
        string m_PropertyFilter;
        string m_GroupFilter;

        #endregion

        #region -- Properties

        #region -- Properties.Methods

        /// <summary>
        /// Adds a rule. This function is hidden. Only internal classes can add rules.
        /// </summary>
        /// <param name="rule">The rule.</param>
        internal void AddRule(Rule rule)
        {
            // A rule that is no longer broken is removed under its name, so re-adding the same
            // rule toggles its presence.
            if (rule.IsBroken)
            {
                m_BrokenRules[rule.Name] = rule;
            }
            else if (m_BrokenRules.ContainsKey(rule.Name))
                m_BrokenRules.Remove(rule.Name);
        }

        /// <summary>
        /// Gets the quantity of rules inside this object.
        /// </summary>
        public int Count
        {
            // This always counts every broken rule and ignores PropertyFilter and GroupFilter.
            get
            {
                return m_BrokenRules.Count;
            }
        }

        /// <summary>
        /// Gets the rule with the specified name.
        /// </summary>
        /// <param name="name">Name to filter.</param>
        /// <returns>The Rule with the specified name. Null if this name does not exist.</returns>
        public Rule GetRuleByName(string name)
        {
            if (m_BrokenRules.ContainsKey(name))
                return m_BrokenRules[name];
            return null;
        }

        #endregion

        #region -- Properties.Filtering

        /// <summary>
        /// Filters the rule list by the property. Setting this property nulls the GroupFilter property.
        /// </summary>
        public string PropertyFilter
        {
            get { return m_PropertyFilter; }
            set
            {
                // The two filters are exclusive, so setting one clears the other.
                m_GroupFilter = null;
                m_PropertyFilter = value;
            }
        }

        /// <summary>
        /// Filters the list by a specified group of rules. Setting this property nulls the PropertyFilter property. 
        /// </summary>
        public string GroupFilter
        {
            get { return m_GroupFilter; }
            set
            {
                m_PropertyFilter = null;
                m_GroupFilter = value;
            }
        }

        #endregion

        #endregion

        #region -- Methods

        #region -- Methods.Enumeration

        #region -- Methods.Enumeration.Filter

        /// <summary>
        /// Filters the list by the specified Property
        /// </summary>
        private IEnumerator<Rule> EnumerateByProperty()
        {
            // Rules that are not PropertyRule instances never appear when filtering by property.
            foreach (Rule r in m_BrokenRules.Values)
            {
                // Is the rule applyable to the current property ?
                // If the rule is not applyable, property is empty and we don't
                // look for it.
                if (!(r is PropertyRule) || (r as PropertyRule).Property != m_PropertyFilter)
                    continue;

                yield return r;
            }
        }

        /// <summary>
        /// Filter the list by the specified group of rules
        /// </summary>
        private IEnumerator<Rule> EnumerateByGroup()
        {
            // Rules that are not GroupRule instances never appear when filtering by group.
            foreach (Rule r in m_BrokenRules.Values)
            {
                // Is the rule applyable to the current property ?
                // If the rule is not applyable, property is empty and we don't
                // look for it.
                if (!(r is GroupRule) || (r as GroupRule).Group != m_GroupFilter)
                    continue;

                yield return r;
            }
        }

        #endregion

        #region -- Methods.Enumeration.IEnumerable

        /// <summary>
        /// Gets the current enumeration way.
        /// </summary>
        IEnumerator<Rule> IEnumerable<Rule>.GetEnumerator()
        {
            // Filter the list by group if a group has been selected.
            if (!String.IsNullOrEmpty(m_GroupFilter))
                return EnumerateByGroup();

            // Filter the list by property if a property has been selected.
            if (!String.IsNullOrEmpty(m_PropertyFilter))
                return EnumerateByProperty();

            // Otherwise we just return the full list.
            return m_BrokenRules.Values.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator to iterate over the collection.
        /// </summary>
        /// <remarks>
        /// Enumeration depends of the Filter applied to the collection.
        /// </remarks>
        /// <returns>Returns a reference to the enumerator</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic path delegates to the generic one so that both apply the same
            // filter.
            return ((IEnumerable<Rule>)this).GetEnumerator();
        }
        #endregion

        #endregion

        #endregion
    }

}
