/*
 * Writes a text run of a length, or skips a length.
 */
namespace DataProviderSettings {
    internal interface IRunWriter {
        void WriteRun(int length, string text);
        void Skip(int length);
    }
}
