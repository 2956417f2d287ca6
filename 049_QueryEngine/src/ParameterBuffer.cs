/*
 * Holds one parameter's byte buffer with a read position and binding details. HasRemaining is
 * false for the shared EmptyBytes instance; otherwise it is true while the position is before the
 * end of the buffer.
 */
namespace QueryEngine
{
    internal sealed class ParameterBuffer {
        public int dataIndex;
        public int dataSize;
        public short scale;
        public ColumnMetadata column;
        public int rowIndex;
        public int count;
        public bool HasRemaining() {
            if (buffer == EmptyBytes) {
                return false;
            }
            return position < buffer.Length;
        }
        public byte[] buffer = null;
        public int position = 0;
        public static readonly byte[] EmptyBytes = new byte[0];
    }
}
