/*
 * Collects payload bytes in a ByteBuffer2; each SetPayload call adds to what earlier calls stored
 * rather than replacing it, and null input is skipped.
 */
namespace DataProvider {
    internal class BinaryPayload {
        private ByteBuffer2 buffer = new ByteBuffer2();

        public void SetPayload(byte[] data)
{
            bool hasData = data != null;
            if (hasData) {
                buffer.AppendBytes(data);
            }

        }

        public byte[] GetPayload()
{
            byte[] result = buffer.ToArray();
            return result;
        }

        public int GetLength()
{
            int result = buffer.GetLength();
            return result;
        }


    }

}
