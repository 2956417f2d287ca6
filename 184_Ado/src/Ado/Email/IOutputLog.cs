/*
 * Extends IOutputSink with level-tagged entries, lines, markers, flush and reset, plus WriteChunk
 * for a byte count at a long offset.
 */
namespace Ado.Email {
    internal interface IOutputLog : IOutputSink {
        void WriteEntry(string text, int level, string source);
        void WriteLine(int level, string text);
        void WriteMarker(int level, string text);
        void Flush(int level);
        void WriteChunk(int index, long offset, int count, byte[] data);
        void Reset(int level);
    }
}
