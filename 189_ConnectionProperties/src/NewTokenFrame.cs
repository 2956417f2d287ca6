/*
 * NEW_TOKEN frame (type 0x07) holding one length-prefixed token. ReadFrom narrows the varint
 * length to int and WriteTo uses WriteLengthPrefixed, so Token must be set before writing or
 * calling ToString.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class NewTokenFrame : Frame
    {
        // an opaque token that can be used to validate future connections.
        public byte[] Token = null;

        public NewTokenFrame() : base()
        {
            this.FrameType = 0x07;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            int length = (int)buffer.ReadVarInt();

            this.Token = buffer.TC(length);
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x07);

            buffer.WriteLengthPrefixed(this.Token);
        }

        public override string ToString()
        {
            string result = "NEW_TOKEN: (TokenLen: " + this.Token.Length + ", Token: " + HexFormat.D(this.Token) + ")";

            return result;
        }
    }
}
