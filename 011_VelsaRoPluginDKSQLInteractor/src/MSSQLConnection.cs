using System;
using System.Data.SqlClient;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    /// <summary>
    /// Three connections because a query runs while another's reader is still open on the same
    /// server.
    /// </summary>
    internal class MSSQLConnection : IDisposable
    {
        public SqlConnection CheckConnection { get; private set; }
        public SqlConnection PosConnection { get; private set; }
        public SqlConnection CatConnection { get; private set; }
        

        public MSSQLConnection(PluginConfig config)
        {
            CheckConnection = new SqlConnection(config.SqlConnectionString);
            CheckConnection.Open();

            PosConnection = new SqlConnection(config.SqlConnectionString);
            PosConnection.Open();

            CatConnection = new SqlConnection(config.SqlConnectionString);
            CatConnection.Open();
        }

        public void Dispose()
        {
            // If opening failed in the constructor, this is never reached, and connections already
            // opened stay open.
            CheckConnection.Close();
            CheckConnection.Dispose();
            PosConnection.Close();
            PosConnection.Dispose();
            CatConnection.Close();
            CatConnection.Dispose();
        }
    }
}
