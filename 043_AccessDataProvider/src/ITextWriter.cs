/*
 * Logs a connection message at an integer level.
 */
namespace AccessDataProvider {
    internal interface ITextWriter {
        void LogConnection(int level, string message);
    }
}
