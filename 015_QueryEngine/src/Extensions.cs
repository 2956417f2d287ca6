using System;

namespace QueryEngine
{
    /// <summary>
    /// Used for a representation of extensions
    /// </summary>
    internal sealed class Extensions : CGl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Extensions()
        {
            // The list of extensions is encoded as a SEQUENCE OF Extension.
            dyu = 48;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            int index = 0;

            while (index < K.n())
            {
                // Every item must be an Extension; the first item of another type aborts encoding.
                if (!(K.U(index) is Extension))
                {
                    throw new CryptoException(222, "Type validation error in OtherPrimeInfos.");
                }

                ((CfJ)K.U(index)).Rs(encoder);
                index++;
            }

            encoder.SetWriteTag(dyu);

            output.WriteEncoded(encoder.EncodeBlock());
        }

        /// <summary>
        /// Creates new object of Extension class for extensions.
        /// </summary>
        /// <returns>Extension object.</returns>
        protected internal override CAt Rw()
        {
            // Factory used by the base list decoder to build each element as it is read.
            CAt extension = new Extension();
            return extension;
        }
    }
}
