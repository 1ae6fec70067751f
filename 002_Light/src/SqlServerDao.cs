using System.Data;

namespace Light
{
    /// <summary>
    /// A Dao for SQL Server: [name] quoting, @ parameters and SCOPE_IDENTITY().
    /// </summary>
    public class SqlServerDao : Dao
    {
        public SqlServerDao(IDbConnection connection) : base(connection) { }

        protected override string Quote(string name)
        {
            return "[" + name + "]";
        }

        protected override string ParameterName(string name)
        {
            return "@" + name;
        }

        protected override string IdentityQuery
        {
            get { return "SELECT SCOPE_IDENTITY()"; }
        }
    }
}
