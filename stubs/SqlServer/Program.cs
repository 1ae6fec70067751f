// SQL Server stand-in (not SQL Server): a small TDS 7.4 server that answers what Mono's
// System.Data.SqlClient sends for this project, and runs every statement on SQLite through
// Mono.Data.Sqlite. Usage: mono SqlServer.exe DATABASE-FILE [PORT]; the port defaults to 14330,
// and a new database file first gets the schema script People.sql that lies beside this program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public static class Program
    {
        private static SqliteConnection m_Database;

        public static void Main(string[] args)
        {
            bool isNew = !File.Exists(args[0]);
            m_Database = new SqliteConnection("Data Source=" + args[0]);
            m_Database.Open();
            if (isNew)
                Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "People.sql")), new Dictionary<string, object>(), false);

            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 14330);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on " + listener.LocalEndpoint);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Answers one client's messages until it closes the connection.
        /// </summary>
        private static void Serve(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                byte type;
                byte[] message;
                try
                {
                    while ((message = Tds.Receive(stream, out type)) != null)
                        Tds.Send(stream, Answer(type, message));
                }
                catch (IOException) { }
            }
        }

        private static byte[] Answer(byte type, byte[] message)
        {
            switch (type)
            {
                case Tds.PreLogin: return Tds.PreLoginResponse();
                case Tds.Login7: return Tds.LoginResponse(message);
                case Tds.Attention: return Tds.AttentionResponse();
                case Tds.SqlBatch: return Execute(Tds.ReadBatch(message), new Dictionary<string, object>(), false);
                case Tds.Rpc:
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    return Execute(Tds.ReadExecuteSql(message, parameters), parameters, true);
                default: return Tds.Error("Message type " + type + " is not supported.", false);
            }
        }

        /// <summary>
        /// Runs the statements on SQLite and answers their result sets and row counts, or the
        /// error that SQLite raised.
        /// </summary>
        private static byte[] Execute(string sql, Dictionary<string, object> parameters, bool rpc)
        {
            lock (m_Database)
            {
                try
                {
                    using (SqliteCommand command = m_Database.CreateCommand())
                    {
                        command.CommandText = Translate(sql);
                        foreach (KeyValuePair<string, object> parameter in parameters)
                            command.Parameters.Add(new SqliteParameter(parameter.Key, parameter.Value ?? DBNull.Value));
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            Tds.Results results = new Tds.Results(rpc);
                            do
                            {
                                if (reader.FieldCount == 0)
                                    continue;
                                string[] names = new string[reader.FieldCount];
                                Type[] types = new Type[reader.FieldCount];
                                for (int i = 0; i < names.Length; i++)
                                {
                                    names[i] = reader.GetName(i);
                                    types[i] = reader.GetFieldType(i);
                                }
                                List<object[]> rows = new List<object[]>();
                                while (reader.Read())
                                {
                                    object[] row = new object[reader.FieldCount];
                                    reader.GetValues(row);
                                    rows.Add(row);
                                }
                                results.Add(names, types, rows);
                            } while (reader.NextResult());
                            reader.Close();
                            return results.End(reader.RecordsAffected);
                        }
                    }
                }
                catch (Exception e)
                {
                    return Tds.Error(e.Message, rpc);
                }
            }
        }

        /// <summary>
        /// Turns what SQLite lacks of the T-SQL that SqlServerDao and People.sql use into SQLite's
        /// own: an INT IDENTITY key becomes an INTEGER key (SQLite's rowid) and SCOPE_IDENTITY()
        /// the last rowid inserted.
        /// </summary>
        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "INTEGER", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
        }
    }
}
