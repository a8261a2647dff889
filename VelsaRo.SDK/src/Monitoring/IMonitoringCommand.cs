/*
 * Command whose Execute returns its results as a name-to-object dictionary; it is registered by
 * command string.
 */
using System.Collections.Generic;

namespace VelsaRo.SDK.Monitoring
{
    public interface IMonitoringCommand
    {
        Dictionary<string, object> Execute();
    }
}
