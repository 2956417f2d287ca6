/*
 * Markup-style text writer. It writes lines and raw text, elements and empty elements with a
 * prefix and an escape flag, start and end tags, attributes, indented lines, named item lists,
 * comments and name-value pairs. Its Flush takes text.
 */
namespace QuickBooksAdapter {
    interface ITextWriter {
        void WriteLine(string text);
        void WriteText(string text);
        void WriteElement(string prefix, string name, string value, bool escape);
        void Flush(string text);
        void WriteIndented(int level, string text);
        void WriteList(string name, string[] items);
        void WriteComment(string text);
        void WriteStart(string name);
        void WriteEnd(string name);
        void WriteAttribute(string name, string value);
        void WriteEmptyElement(string prefix, string name, string value, bool escape);
        void WritePair(string name, string value);
    }
}
