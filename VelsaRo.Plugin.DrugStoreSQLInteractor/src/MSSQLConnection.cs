/*
 * Wraps a SqlConnection that is opened in the constructor, so creating one fails if the database
 * cannot be reached. Dispose closes it, and the using block in Poll limits its life to one poll.
 */
using System;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    class MSSQLConnection : IDisposable
    {
        public MSSQLConnection(PluginConfig config)
        {
            Connection = new SqlConnection(config.SqlConnectionString);
            Connection.Open();
        }

        public SqlConnection Connection { get; private set; }

        public void Dispose()
        {
            Connection.Close();
            Connection.Dispose();
        }
    }
}
