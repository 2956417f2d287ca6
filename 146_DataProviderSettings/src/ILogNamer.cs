/*
 * Same members as ILogFormatter except WriteRaw: sections, entries, comments, codes, lists, keys,
 * values, text, attributes, elements and pairs. As a separate type it is not assignable to or from
 * ILogFormatter.
 */
namespace DataProviderSettings {
    internal interface ILogNamer {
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
    }
}
