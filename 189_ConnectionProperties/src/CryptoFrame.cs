/*
 * Holds one CRYPTO frame: an offset varint followed by length-prefixed data, with the type fixed
 * at 0x06. ReadFrom reads the two fields in the same order WriteTo writes them, after the caller
 * has consumed the type.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class CryptoFrame : Frame
    {
        // byte offset in the stream for the data in this CRYPTO frame
        public long Offset = 0;

        // the cryptographic message data
        public byte[] Data = null;

        public CryptoFrame() : base()
        {
            this.FrameType = 0x06;
        }

        public CryptoFrame(long offset, byte[] data) : base()
        {
            this.FrameType = 0x06;
            this.Offset = offset;
            this.Data = data;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.Offset = buffer.ReadVarInt();
            // The length is narrowed to int before that many bytes are taken with TC.
            long length = buffer.ReadVarInt();
            this.Data = buffer.TC((int)length);
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x06);

            buffer.WriteVarInt(this.Offset);
            buffer.WriteLengthPrefixed(this.Data);
        }

        public override string ToString()
        {
            // Needs Data to be non-null; only its length is shown, not its contents.
            string result = "CRYPTO: (Offset: " + this.Offset + ", Length: " + this.Data.Length + ")";

            return result;
        }
    }
}
