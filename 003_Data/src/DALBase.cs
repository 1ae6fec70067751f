/*
 * Gives data-access classes one SQL Server connection, built from the "PeopleDB" connection
 * string, and a Dao over it that is created lazily.
 */
using Light;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;

namespace Data
{
    public class DALBase
    {
        private IDbConnection m_Connection;        
        private Dao m_DB;

        public DALBase()
        {
            // The connection is created here but not opened; opening waits until DB is first read.
            m_Connection = new SqlConnection(m_ConnString);
        }

        private string m_ConnString
        {
            get
            {
                return ConfigurationManager.ConnectionStrings["PeopleDB"].ConnectionString;
            }
        }

        internal IDbConnection Connection
        {
            get
            {
                return m_Connection;
            }
        }

        internal Dao DB
        {
            get
            {
                // The Dao is created and the connection opened only while m_DB is null, and later
                // reads return that same instance.
                if (m_DB == null)
                {
                    m_DB = new SqlServerDao(m_Connection);
                    m_Connection.Open();
                }
                return m_DB;
            }
        }

    }
}
