/*
 * Writes commands and options that carry raw bytes with name, type and value, source-to-target
 * mappings, id-tagged text and entries, and plain lines.
 */
namespace AccessDataProvider {
    internal interface ICommandWriter {
        void WriteCommand(
            byte[] data, string name, string type, string value,
            int offset, int length
        );
        void WriteOption(
            byte[] data, string name,
            string type, string value, bool enabled
        );
        /// <summary>
        /// Each name in a mapping has its own index, so for example source column 2 can map to
        /// target column 5.
        /// </summary>
        void WriteMapping(
            string source, int sourceIndex,
            string target, int targetIndex
        );
        void WriteText(int id, string text);
        void WriteLine(string text);
        void WriteEntry(
            int id,
            string name, string value
        );
    }
}
