/*
 * Lets a plugin register interactor types by integer code, monitoring commands by command string,
 * and config types, then read configs back.
 */
using VelsaRo.SDK.Interactor;
using VelsaRo.SDK.Monitoring;

namespace VelsaRo.SDK
{
    public interface IRegistrationService
    {
        void RegisterInteractor<T>(int type) where T : IBaseKkmInteractor;
        void RegisterMonitoringCommand<T>(string command) where T : IMonitoringCommand;
        void RegisterConfig<T>() where T : IPluginConfig;
        IPluginConfig GetConfig<T>() where T : IPluginConfig;
    }
}
