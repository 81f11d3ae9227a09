// Stand-in for SQL Server: its server is the policy-store file that POLICY_STORE_FILE names.
using System;
using System.Data.Common;
using System.IO;

namespace System.Data.SqlClient
{
    public class SqlConnection
    {
        public SqlConnection()
        {
        }

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        /// <summary>
        /// The policy store as read from the server by Open(); null while the connection is closed.
        /// </summary>
        internal string Store { get; private set; }

        public void Open()
        {
            string file = Environment.GetEnvironmentVariable("POLICY_STORE_FILE");
            if (file == null || !File.Exists(file))
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = ConnectionString;
                throw new InvalidOperationException("A connection to the server '" + builder["server"] +
                    "' could not be opened: POLICY_STORE_FILE names no policy-store file.");
            }
            Store = File.ReadAllText(file);
        }
    }
}

namespace Microsoft.SqlServer.Management.Sdk.Sfc
{
    public class SqlStoreConnection
    {
        public SqlStoreConnection(System.Data.SqlClient.SqlConnection sqlConnection)
        {
            SqlConnection = sqlConnection;
        }

        internal System.Data.SqlClient.SqlConnection SqlConnection { get; }
    }
}
