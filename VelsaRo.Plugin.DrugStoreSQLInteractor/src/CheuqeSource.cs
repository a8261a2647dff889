/*
 * Runs two queries against the vguff view on the shared connection and streams each result row to
 * a callback. The fetch query reads everything from a start time onward, and the revise query
 * reads one calendar day. Both sort by dt, nkass, nchek so that ChequeBuilder sees the rows of one
 * cheque next to each other.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using VelsaRo.SDK;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    class CheuqeSource
    {
        private readonly MSSQLConnection _connection;
        private readonly PluginConfig _config;

        public CheuqeSource(MSSQLConnection connection, PluginConfig config)
        {
            _connection = connection;
            _config = config;
        }

        public void GetHeadsToFetch(DataRecordHandlerDelegate handler, SqlDateTime startDateTime)
        {
            // Rows at exactly the start time are included, so the last captured cheque is read
            // again on the next poll.
            const string cmdTpl = "SET DATEFORMAT DMY;select * from vguff where dt >= @startDateTime order by dt,nkass,nchek";
            var parameter = new SqlParameter("@startDateTime", SqlDbType.DateTime) { Value = startDateTime };
            RunCommand(handler, cmdTpl, parameter, _connection.Connection);
        }

        public void GetHeadsToRevise(DataRecordHandlerDelegate handler, DateTime reviseDate)
        {
            // Both sides are cast to date, so the time part of reviseDate is ignored.
            const string cmdTpl = "SET DATEFORMAT DMY;select * from vguff where CAST (dt as date) = CAST (@reviseDate as date) order by dt,nkass,nchek";
            var parameter = new SqlParameter("@reviseDate", SqlDbType.DateTime) { Value = reviseDate };
            RunCommand(handler, cmdTpl, parameter, _connection.Connection);
        }

        private void RunCommand(DataRecordHandlerDelegate handler, String cmdString, SqlParameter parameter, SqlConnection conn)
        {
            var sqlCmd = new SqlCommand
            {
                CommandText = cmdString,
                CommandType = CommandType.Text,
                CommandTimeout = _config.SqlCommandTimeout,
                Connection = conn
            };
            sqlCmd.Parameters.Add(parameter);

            // The handler runs synchronously for each row and receives the live reader, so a
            // record is valid only during that call.
            var reader = sqlCmd.ExecuteReader();
            while (reader.Read())
            {
                handler(reader);
            }
            reader.Close();
        }
    }
}
