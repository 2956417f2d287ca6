/*
 * Adds writing an id-tagged array of pair strings to a block writer.
 */
namespace AccessDataProvider {
    internal interface IPairWriter : IBlockWriter {
        void WritePairs(int id, string[] pairs);
    }
}
