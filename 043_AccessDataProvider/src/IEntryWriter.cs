/*
 * Writes one log entry at a given EntryLevel.
 */
namespace AccessDataProvider {
    internal interface IEntryWriter {
        void Write(ILogEntry entry, EntryLevel level);
    }
}
