/*
 * Lifecycle contract for an interactor: start check, init, shutdown, status query, name and plugin
 * context.
 */
namespace VelsaRo.SDK.Interactor
{
    public interface IBaseKkmInteractor
    {
        void IsStartPossible();
        bool Init();
        bool Shutdown();
        bool IsWorking();
        string GetInteractorName();
        PluginContext Context { get; set; }
    }
}
