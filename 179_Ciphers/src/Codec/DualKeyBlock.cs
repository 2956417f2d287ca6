/*
 * Fills a RecordStore from two length-prefixed streams. The public part gives Body then Header,
 * and the private part gives Footer, Key, Storage and Extra; Owner and Meta are not set. It also
 * holds small wrappers over Random, MessageBox and FileSystemInfo.
 */
namespace Codec
{
    internal sealed class DualKeyBlock : RecordStore
    {
        public DualKeyBlock(DataStream publicPart, DataStream privatePart, string name)
        {
            try
            {
                // Each call consumes the next prefixed block, so swapping lines changes which
                // field gets which block.
                Body = new BitReader(1, publicPart.ReadPrefixedBytes());
                Header = new BitReader(1, publicPart.ReadPrefixedBytes());
                Footer = new BitReader(1, privatePart.ReadPrefixedBytes());
                Key = new BitReader(1, privatePart.ReadPrefixedBytes());
                Storage = new BitReader(1, privatePart.ReadPrefixedBytes());
                Extra = new BitReader(1, privatePart.ReadPrefixedBytes());
            }
            catch (System.Exception)
            {
                System.Collections.Generic.IEnumerable<char> message = CollectionVisitor.DecodeString(1539194027, 10, 8, '\u0016');
                throw new DecodeException(280, (string)(object)message);
            }
            Initialize(name);
        }


        static DualKeyBlock() => PacketCodec.RegisterResourceResolver();


        internal static int GenerateRandomValue<T>(T random, int minValue, int maxValue, int tag1, short tag2) where T : System.Random
        {
            // minValue is inclusive and maxValue exclusive: Next(1, 4) returns 1, 2 or 3.
            return random.Next(minValue, maxValue);
        }


        internal static System.Windows.Forms.DialogResult ShowMessage<TText, TCaption>(TText text, TCaption caption, System.Windows.Forms.MessageBoxButtons buttons, short tag1, short tag2) where TText : class where TCaption : class
        {
            // Both arguments pass through object to string, so a non-string, non-null argument
            // throws InvalidCastException.
            return System.Windows.Forms.MessageBox.Show((string)(object)text, (string)(object)caption, buttons);
        }


        internal static string GetFileName<T>(T item, char tag1, int tag2) where T : System.IO.FileSystemInfo
        {
            return item.Name;
        }
    }
}
