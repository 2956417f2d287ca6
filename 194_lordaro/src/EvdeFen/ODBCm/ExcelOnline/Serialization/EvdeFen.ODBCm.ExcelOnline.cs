/*
 * Two sealed Int64Codec subclasses that each forward Write and Read straight to a matched pair of
 * Int64ByteHelper methods, passing buffer, offset and length through unchanged; the two classes
 * differ only in which helper pair they call.
 */
namespace EvdeFen.ODBCm.ExcelOnline.Serialization
{
    internal sealed class FirstOrderInt64Codec : Int64Codec
    {
        public override void Write(long value, byte[] buffer, int offset, int length)
        {
            Int64ByteHelper.WriteFirstOrder(value, buffer, offset, length);
        }

        public override long Read(byte[] buffer, int offset, int length)
        {
            // Uses the same "FirstOrder" helper family as Write above.
            long num = Int64ByteHelper.ReadFirstOrder(buffer, offset, length);
            return num;
        }
    }

    internal sealed class SecondOrderInt64Codec : Int64Codec
    {
        public override void Write(long value, byte[] buffer, int offset, int length)
        {
            Int64ByteHelper.WriteSecondOrder(value, buffer, offset, length);
        }

        public override long Read(byte[] buffer, int offset, int length)
        {
            // Mirrors Write's "SecondOrder" helper.
            long num = Int64ByteHelper.ReadSecondOrder(buffer, offset, length);
            return num;
        }
    }
}
