/*
 * Logs a message at a level and sets a level.
 */
namespace DataProviderSettings {
    internal interface ILogSink {
        void Log(int level, string message);
        void SetLevel(int level);
    }
}
