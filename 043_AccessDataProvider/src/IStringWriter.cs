/*
 * Writes text, lines, indented text, comments and errors to a text output.
 */
namespace AccessDataProvider {
    internal interface IStringWriter {
        void Write(string text);
        void WriteLine(string text);
        void WriteIndented(int indent, string text);
        void WriteComment(string text);
        void WriteError(string text);
    }
}
