/*
 * Checks CRC-32 values on a checksummed stream, either against a trailer read from the data or
 * against an expected value, and raises error 127 on a mismatch. Finish runs only once, and it
 * closes the inner stream only when closeInner is set.
 */
namespace DataProviderSettings
{
    internal sealed partial class Crc32CheckedStream : ChecksumStreamBase
    {
        protected internal override void VerifyChecksum()
        {
            // Reads the whole 8-byte trailer. Only its first 4 bytes are taken as the CRC in
            // little-endian order, and the mask keeps the result as an unsigned 32-bit value.
            byte[] array = this.ReadBytes(Crc32CheckedStream.TrailerLength);
            long num = this.ReadLittleEndian(array, 0, 4) & 4294967295L;
            if (num != this.checksum.GetValue())
            {
                throw new TlsException(127, "The CRC-32 checksum is incorrect.");
            }
        }

        public override void Finish()
        {
            if (this.finished)
            {
                return;
            }
            // An expected CRC of 0 means none was given, so the comparison is skipped. The check
            // is also skipped while no checksum object exists.
            if (this.expectedCrc != 0)
            {
                // The cast to uint makes a negative stored int compare correctly with the unsigned
                // checksum value.
                if (this.checksum != null && (uint)this.expectedCrc != this.checksum.GetValue())
                {
                    throw new TlsException(127, "The CRC checksum is incorrect.");
                }
            }
            if (this.closeInner)
            {
                this.baseStream.Finish();
            }
            // Setting the flag last means a failed check throws before the stream counts as
            // finished.
            this.finished = true;
        }

        static Crc32CheckedStream()
        {
            Crc32CheckedStream.TrailerLength = 8;
        }
    }
}
