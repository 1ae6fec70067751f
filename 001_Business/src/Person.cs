/*
 * Holds a person's first name, last name and age as a serializable entity and registers validation
 * rules over those values with its base class.
 */
using System;
using Light;
using Light.Validation;

namespace Business
{
    [Serializable] 
    public partial class Person : EntityBase
    {
        public int Id 
        {
            get { return m_Id; }
        }

        public string FirstName 
        {
            get { return m_FirstName; }
            set { m_FirstName = value; }
        }

        public string LastName 
        {
            get { return m_LastName; }
            set { m_LastName = value; }
        }

        public int Age 
        {
            get { return m_Age; }
            set { m_Age = value; }
        }

        #region Validation Rules

        /// <summary>
        /// Each rule is passed a condition already evaluated from the current field values, so the
        /// rules reflect the object's state at the moment CheckRules runs.
        /// </summary>
        protected override void CheckRules()
        {
            base.AddRule("FirstNameREQ", "First Name is a required field.", CommonRules.StringRequired(m_FirstName));
            base.AddRule("FirstNameLEN", "First Name cannot exceed 50 characters", CommonRules.MaxLength(m_FirstName, 50));
            base.AddRule("LastNameREQ", "Last Name is a required field.", CommonRules.StringRequired(m_LastName));
            base.AddRule("LastNameLEN", "Last Name cannot exceed 50 characters", CommonRules.MaxLength(m_LastName, 50));
            // An age of 0 or any negative value fails this rule, while 1 passes.
            base.AddRule("AgeMAX", "A person has to be at least 1 year old.", m_Age > 0);
        }

        #endregion Validation Rules
    }
}
