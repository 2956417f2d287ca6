/*
 * Writes named byte blocks at a long offset, name lists with flags, column definitions and per-id
 * flags, and closes a block by id.
 */
namespace AccessDataProvider {
    internal interface IBlockWriter {
        void WriteBlock(
            byte[] data, string name,
            long offset, int length
        );

        void WriteNames(string[] names, bool[] flags);

        void WriteColumn(
            string name, int ordinal,
            int size, string type, bool[] flags
        );

        void WriteFlags(int id, bool[] flags);
        void EndBlock(int id);
    }
}
