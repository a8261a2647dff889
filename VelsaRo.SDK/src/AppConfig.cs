/*
 * Host application settings: a watched folder, a data folder and a three-state global flag.
 */
namespace VelsaRo.SDK
{
    public enum LocatTsConvertValue
    {
        Undefinded, True, False
    }

    public interface IAppConfig
    {
        string WatchPath { get; }
        string DataDir { get; }
        LocatTsConvertValue GlobalLocatTsConvert { get; } 
    }
}
