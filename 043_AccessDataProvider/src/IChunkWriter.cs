/*
 * Writes id-tagged text, descriptive items and int markers, and chunks that carry a header, name,
 * payload, type and an offset-length window.
 */
namespace AccessDataProvider {
    internal interface IChunkWriter {
        void WriteText(int id, string text);
        void WriteItem(
            int id,
            string name, string type, bool flag,
            string value, string description, string source
        );
        void WriteMarker(int id, int value);
        void WriteChunk(
            byte[] header, string name, byte[] data, string type,
            int offset, int length
        );
    }
}
