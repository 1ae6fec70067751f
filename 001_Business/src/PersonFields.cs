using System.Data;
using Light;

namespace Business
{
    /// <summary>
    /// Person's columns in table Person. Id is mapped on its field, since the property has no
    /// setter; the database gives its value on insert.
    /// </summary>
    [Table("Person")]
    public partial class Person
    {
        #region Fields

        [Column("Id", DbType.Int32, PrimaryKey = true, AutoIncrement = true)]
        private int m_Id;

        [Column("FirstName", DbType.String, Size = 50)]
        private string m_FirstName;

        [Column("LastName", DbType.String, Size = 50)]
        private string m_LastName;

        [Column("Age", DbType.Int32)]
        private int m_Age;

        #endregion Fields
    }
}
