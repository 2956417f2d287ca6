/*
 * Reads a DataStream that starts with an Int32, which is skipped, followed by six bit fields.
 * These fill Body, Footer, Header, Extra, Storage and Key in that order.
 */
namespace Codec
{
    internal sealed class RecordReader : RecordStore
    {
        public RecordReader(byte[] data, string name)
        {
            try
            {
                DataStream stream = new DataStream(data);
                // The Int32 is read only to move past it.
                stream.ReadInt32();
                Body = new BitReader(1, stream.ReadBitField());
                Footer = new BitReader(1, stream.ReadBitField());
                Header = new BitReader(1, stream.ReadBitField());
                Extra = new BitReader(1, stream.ReadBitField());
                Storage = new BitReader(1, stream.ReadBitField());
                Key = new BitReader(1, stream.ReadBitField());
            }
            catch (System.Exception)
            {
                object message = CollectionVisitor.DecodeString(1539194021, 1, 6, '\u001C');
                throw new DecodeException(280, message as string);
            }
            Initialize(name);
        }


        static RecordReader() => PacketCodec.RegisterResourceResolver();


        internal static void ReportValue<T>(T value, char tag1, char tag2) where T : class
        {
            kwo170F.Qog.e((string)(object)value);
        }


        internal static int GetRightEdge(ref System.Drawing.Rectangle bounds, char tag1, int tag2)
        {
            // Right is X + Width: X 10 with Width 30 gives 40. The ref parameter avoids copying
            // the struct.
            return bounds.Right;
        }
    }
}
