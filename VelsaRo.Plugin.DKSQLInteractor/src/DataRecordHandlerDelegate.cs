/*
 * Callback signature invoked once per row read from a query.
 */
using System.Data;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    public delegate void DataRecordHandlerDelegate(IDataRecord record);
}
