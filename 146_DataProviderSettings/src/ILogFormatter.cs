/*
 * Structured log writer with named sections and entries, comments, coded messages, lists, keys,
 * values, text, attributes, elements, pairs and raw text. Entry and element writes carry a type
 * name and a quoted flag.
 */
namespace DataProviderSettings {
    internal interface ILogFormatter {
        void BeginSection(string name);
        void EndSection(string name);
        void WriteEntry(string name, string value, string type, bool quoted);
        void WriteComment(string text);
        void WriteCode(int code, string text);
        void WriteList(string name, string[] values);
        void WriteKey(string key);
        void WriteValue(string value);
        void WriteText(string text);
        void WriteAttribute(string name, string value);
        void WriteElement(string name, string value, string type, bool quoted);
        void WritePair(string name, string value);
        void WriteRaw(string text);
    }
}
