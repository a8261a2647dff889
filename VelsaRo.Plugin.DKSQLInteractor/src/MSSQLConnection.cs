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
            try
            {
                CheckConnection = new SqlConnection(config.SqlConnectionString);
                CheckConnection.Open();

                PosConnection = new SqlConnection(config.SqlConnectionString);
                PosConnection.Open();

                CatConnection = new SqlConnection(config.SqlConnectionString);
                CatConnection.Open();
            }
            catch (Exception)
            {
                // No object reaches the caller to dispose, so the connections opened so far are
                // closed here.
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Also called by the constructor when an open fails, before every connection exists.
            CheckConnection?.Close();
            CheckConnection?.Dispose();
            PosConnection?.Close();
            PosConnection?.Dispose();
            CatConnection?.Close();
            CatConnection?.Dispose();
        }
    }
}
