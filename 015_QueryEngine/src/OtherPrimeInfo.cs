namespace QueryEngine
{
    /// <summary>
    /// Implementation of OtherPrimeInfo structure.
    /// OtherPrimeInfos ::= SEQUENCE {
    ///    prime INTEGER,  -- ri
    ///    exponent INTEGER, -- di
    ///    coefficient INTEGER -- ti
    /// }
    /// </summary>
    internal sealed class OtherPrimeInfo : CAt
    {
        /// <summary>
        /// Prime.
        /// </summary>
        internal CGM Prime = new CGM();

        /// <summary>
        /// Exponent.
        /// </summary>
        internal CGM Exponent = new CGM();

        /// <summary>
        /// Coefficient.
        /// </summary>
        internal CGM Coefficient = new CGM();

        /// <summary>
        /// Constructor.
        /// </summary>
        public OtherPrimeInfo()
        {
            // Encoded as a SEQUENCE with tag 0x30 that holds three integers.
            dyu = 48;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            // Prime, exponent and coefficient are written in this order, which must match the read
            // order in bJ.
            Prime.Rs(encoder);
            Exponent.Rs(encoder);
            Coefficient.Rs(encoder);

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
            // Each integer must decode before the next is read; a failure returns the offset
            // reached so far.
            offset = Prime.bI(data, offset);
            if (!Prime.dyx)
            {
                return offset;
            }

            offset = Exponent.bI(data, offset);
            if (!Exponent.dyx)
            {
                return offset;
            }

            offset = Coefficient.bI(data, offset);
            if (!Coefficient.dyx)
            {
                return offset;
            }

            // Advances to the end of the sequence after the three integers.
            return S(data, offset);
        }
    }
}
