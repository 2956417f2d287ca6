/*
 * Parses a byte array through nested BerCodec reads into the eight BitReader fields of a
 * RecordStore. Flag bits of the current byte decide whether wrapper layers are stepped through
 * first. Read failures inside the try blocks become DecodeException 280, and Initialize(name) runs
 * only after every field is set.
 */
namespace Codec
{
    internal sealed class BinaryConfigReader : RecordStore
    {
        public BinaryConfigReader(byte[] data, string name)
        {
            BerCodec reader = new BerCodec(data);
            try
            {
                reader.Compact();
                reader.ReadInt();
            }
            catch (System.Exception)
            {
                System.Collections.Generic.IEnumerable<char> message = CollectionVisitor.DecodeString(1539194019, 14, 0, 'U');
                throw new DecodeException(280, (string)(object)message);
            }
            byte[] value = reader.ReadAllBytes();
            // Bit 16 selects a wrapped layout: the block just read is parsed as an OID then a
            // null, and the next block becomes the payload. A current byte of 0x12 takes this
            // branch.
            if ((reader.ReadCurrentByte() & 16) == 16)
            {
                BerCodec algorithm = new BerCodec(value);
                algorithm.ReadOid();
                algorithm.ReadNull();
                value = reader.ReadAllBytes();
                if ((reader.ReadCurrentByte() & 4) == 4)
                {
                    // Replacing reader means every later ReadCurrentByte and ReadAllBytes works on
                    // this inner data, not the outer buffer.
                    reader = new BerCodec(value);
                    reader.Compact();
                    reader.ReadInt();
                    value = reader.ReadAllBytes();
                }
            }
            // Bit 2 is tested on whichever reader is now active.
            if ((reader.ReadCurrentByte() & 2) != 2)
            {
                System.Collections.Generic.IEnumerable<char> message = NumberHelper.Ⴅ(14, 4, 1108397329);
                throw new DecodeException(280, (object)message as string);
            }
            try
            {
                // The read order fixes which block fills which field. Header takes the block
                // already held in value.
                Header = new BitReader(1, value);
                Body = new BitReader(1, reader.ReadAllBytes());
                Footer = new BitReader(1, reader.ReadAllBytes());
                Key = new BitReader(1, reader.ReadAllBytes());
                Storage = new BitReader(1, reader.ReadAllBytes());
                Owner = new BitReader(1, reader.ReadAllBytes());
                Meta = new BitReader(1, reader.ReadAllBytes());
                Extra = new BitReader(1, reader.ReadAllBytes());
            }
            catch (System.Exception)
            {
                System.Collections.Generic.IEnumerable<char> message = CollectionVisitor.DecodeString(1539194018, 0, 1, ')');
                throw new DecodeException(280, (string)(object)message);
            }
            Initialize(name);
        }


        /// <summary>
        /// The runtime runs this once, before the first instance or static member use.
        /// </summary>
        static BinaryConfigReader() => PacketCodec.RegisterResourceResolver();


        internal static System.OperatingSystem GetOperatingSystem(int tag1, short tag2)
        {
            // tag1 and tag2 are not read.
            return System.Environment.OSVersion;
        }
    }
}
