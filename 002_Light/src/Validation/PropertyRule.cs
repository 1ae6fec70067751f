using System;

namespace Light.Validation
{
    /// <summary>
    /// Provide information informing that a property from the attached target object is in an unvalid state. 
    /// </summary>
    [Serializable()]
    public class PropertyRule : Rule
    {
        #region -- Variables

        /// <summary>
        /// The name of the property
        /// </summary>
        protected string m_Property;

        #endregion

        #region -- Constructors

/// <summary>
/// Initializes a new instance of a rule.
/// </summary>
/// <param name="name">A unique name to identify the rule.</param>
/// <param name="description">A message to inform the rule violation</param>
/// <param name="property">The name of the property that is in a unvalid status</param>
        public PropertyRule(string name, string description, string property, bool isValid) : base(name, description, isValid)
        {
            // A null or empty property name keeps this rule out of property-filtered enumeration,
            // since that enumeration only runs for a non-empty filter.
            this.m_Property = property;
        }

        #endregion

		#region -- Properties

		/// <summary>
		/// The name of the property
		/// </summary>
		public String Property {
			// This is read-only after construction, so a rule stays attached to the property it
			// was created for.
			get {
				return m_Property;
			}
		}

		#endregion	
	}

}
