/*
 * Callback that CheuqeSource invokes once for each row it reads.
 */
using System.Data;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    public delegate void DataRecordHandlerDelegate(IDataRecord record);
}
