/*
 * Writes statement text and data blocks that carry a name, type, value and flags.
 */
namespace AccessDataProvider {
    internal interface IStatementWriter {
        void WriteStatement(string text);
        void WriteData(
            byte[] data, string name, string type,
            string value, bool[] flags
        );
    }
}
