using System;

namespace QueryEngine
{
    /// <summary>
    /// Used to represent single extension.
    /// </summary>
    internal sealed class Extension : CAt
    {
        /// <summary>
        /// Type of extension.
        /// </summary>
        internal CAz ExtensionId = new CAz();

        /// <summary>
        /// If true - critical extension.
        /// </summary>
        internal CAz Critical = new CAz();

        /// <summary>
        /// Value of extension
        /// </summary>
        internal CAz ExtensionValue = new CAz();

        /// <summary>
        /// Constructor.
        /// </summary>
        public Extension()
        {
            // Each extension is a SEQUENCE of its id, critical flag and value.
            dyu = 48;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            // Written in the same order that bJ reads, so the output decodes back to the same
            // fields.
            ExtensionId.Rs(encoder);
            Critical.Rs(encoder);
            ExtensionValue.Rs(encoder);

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
            offset = ExtensionId.bI(data, offset);
            if (!ExtensionId.dyx)
            {
                return offset;
            }

            // Critical is optional: it is read only when the next element is a BOOLEAN (tag 1).
            if (j(data, offset) == 1)
            {
                offset = Critical.bI(data, offset);
                if (!Critical.dyx)
                {
                    return offset;
                }
            }

            offset = ExtensionValue.bI(data, offset);
            if (!ExtensionValue.dyx)
            {
                return offset;
            }

            // S moves the offset to the end of the enclosing sequence, skipping any trailing
            // bytes.
            return S(data, offset);
        }
    }
}
