/*
 * Runs the three SQL reads behind cheque capture and streams each result row to a handler supplied
 * by the caller. Heads, positions and product groups each use their own connection because the
 * calls nest: the position query runs from inside the head row handler, and the group query from
 * inside the position handler, while the outer reader is still open. Every query goes through
 * RunCommand with the configured timeout.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "LocalizableElement")]
    internal class CheuqeSource
    {
        private readonly MSSQLConnection _connection;
        private readonly PluginConfig _config;

        public CheuqeSource(MSSQLConnection connection, PluginConfig config)
        {
            _connection = connection;
            _config = config;
        }

        /// <summary>
        /// Returns joined heads with a state_check of at least 1 that are not deleted and fall on
        /// or after startDateTime, in date order; that order lets the caller advance its stored
        /// start time cheque by cheque.
        /// </summary>
        public void GetHeads(DataRecordHandlerDelegate handler, DateTime startDateTime)
        {
            const string cmdFormat = @"SELECT  
                  id_check,
                  oper_day,
                  date_check,
                  num_check,
                  summ_check,
                  summ_disc,
                  summ_buyer,
                  CashierName, 
                  name_device,
                  direct_operation 
                  FROM 
                  Check_head,
                  Cashiers, 
                  Devices
                  WHERE 
                  Check_head.Id_cashier = Cashiers.Id_cashier 
                  And Check_head.id_device = Devices.id_device
                  And Check_head.state_check >= 1
                  And Check_head.is_deleted = 0
                  And Check_head.date_check >= @startDateTime order by Check_head.date_check";

            // The start time is sent as text in the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss,
            // with no fractions or zone.
            RunCommand(handler, cmdFormat, _connection.CheckConnection,
                new SqlParameter("@startDateTime", startDateTime.ToString("s")));
        }

        public void GetPos(long chequeId, DataRecordHandlerDelegate handler)
        {
            const string cmdFormat = @"SELECT
              quant,
              summ_pos,
              summ_disc,
              price_disc,
              summ_add,
              name_good,
              articul,
              Goods.id_good
              FROM
              Check_pos,
              Goods
              WHERE
              Check_pos.id_check = @chequeId
              And Goods.id_good = Check_pos.id_good
              And is_deleted = 0";

            RunCommand(handler, cmdFormat, _connection.PosConnection, new SqlParameter("@chequeId", chequeId));
        }

        /// <summary>
        /// Yields at most one row: the group with the highest code among those that classify the
        /// good, or no row if the good has no group.
        /// </summary>
        public void GetGroups(long goodId, DataRecordHandlerDelegate handler)
        {
            const string cmdFormat = @"select top 1 GroupName from Good_classif,Good_groups
                where Good_classif.id_good=@goodId and Good_classif.id=Good_groups.id order by Good_groups.code desc";


            RunCommand(handler, cmdFormat, _connection.CatConnection, new SqlParameter("@goodId", goodId));
        }

        /// <summary>
        /// Calls the handler synchronously once per row on the same reader, so the handler must
        /// read what it needs before it returns; the reader is closed after the last row.
        /// </summary>
        private void RunCommand(DataRecordHandlerDelegate handler, string cmdString, SqlConnection conn, params SqlParameter[] parameters)
        {
            var cmd = new SqlCommand
            {
                CommandText = cmdString,
                CommandType = CommandType.Text,
                CommandTimeout = _config.SqlCommandTimeout,
                Connection = conn
            };

            if (parameters != null)
                cmd.Parameters.AddRange(parameters);

            var reader = cmd.ExecuteReader();

            while (reader.Read())
                handler(reader);

            reader.Close();
        }
    }
}
