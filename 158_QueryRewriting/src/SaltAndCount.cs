/*
 * Reads a SEQUENCE of raw salt bytes followed by an integer iteration count; it has no matching
 * writer.
 */
namespace QueryRewriting
{
    internal sealed class SaltAndCount
    {
        public void ReadSaltAndCount(AsnParser a)
        {
            a.BeginSequence();
            Salt = a.ReadRawContent();
            IterationCount = a.DecodeInteger();
            a.EndSequence();
        }

        public byte[] Salt = new byte[0];
        public int IterationCount = 0;
    }
}
