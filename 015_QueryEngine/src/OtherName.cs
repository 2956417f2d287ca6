/*
 * Encodes and decodes a two-part sequence with tag 48: a type identifier followed by a value held
 * under tag 160. Rs nests both parts in a fresh DerCodec, wraps them with the sequence tag and
 * writes the block to the output. bJ reads the identifier first and uses it to decide how, or
 * whether, to read the value.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// OtherName class.
    /// </summary>
    internal sealed class OtherName : CAt
    {
        /// <summary>
        /// Object identifier.
        /// </summary>
        internal CGy TypeId = new CGy();

        /// <summary>
        /// Value of other name.
        /// </summary>
        internal Cvy NameValue = new Cvy(160);

        /// <summary>
        /// Constructor.
        /// </summary>
        public OtherName()
        {
            dyu = 48;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            TypeId.Rs(encoder);
            NameValue.Rs(encoder);

            encoder.SetWriteTag(dyu);

            output.WriteEncoded(encoder.EncodeBlock());
        }

        /// <summary>
        /// Decodes.
        /// </summary>
        /// <param name="data">Input arrays.</param>
        /// <param name="offset">Position in array to decode.</param>
        /// <returns>Next position.</returns>
        protected internal override int bJ(byte[] data, int offset)
        {
            offset = TypeId.bI(data, offset);

            if (TypeId.dyx)
            {
                // Each recognized identifier reads the value with its own element type: CGP here
                // and CGC for the next one. Any other identifier leaves the value unread.
                if (TypeId.X.Equals("1.3.6.1.4.1.311.20.2.3"))
                {
                    offset = NameValue.r(data, offset, new CGP());

                    if (!NameValue.dyx)
                    {
                        return offset;
                    }
                }
                else
                {
                    if (TypeId.X.Equals("1.3.6.1.4.1.311.25.1"))
                    {
                        offset = NameValue.r(data, offset, new CGC());

                        if (!NameValue.dyx)
                        {
                            return offset;
                        }
                    }
                }

                // This step runs for every identifier that decoded, whether or not a value was
                // read. When TypeId itself fails, its offset is returned without this step.
                offset = S(data, offset);
            }

            return offset;
        }
    }
}
