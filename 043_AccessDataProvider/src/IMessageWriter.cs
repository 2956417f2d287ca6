/*
 * Writes structured text: start and end markers, attributes and elements with a type and quoting
 * flag, comments, lists, indented, plain and raw text, names, pairs and aliases.
 */
namespace AccessDataProvider {
    internal interface IMessageWriter {
        void WriteStart(string name);
        void WriteEnd(string name);
        /// <summary>
        /// WriteAttribute and WriteElement have the same parameters and differ only in what they
        /// emit.
        /// </summary>
        void WriteAttribute(string name, string value, string type, bool quoted);
        void WriteComment(string text);
        void WriteIndented(int indent, string text);
        void WriteList(string name, string[] items);
        void WriteText(string text);
        void WriteRaw(string text);
        void WriteName(string name);
        void WritePair(string name, string value);
        void WriteElement(string name, string value, string type, bool quoted);
        void WriteAlias(string name, string alias);
    }
}
