namespace QueryEngine
{
    /// <summary>
    /// Validity class.
    /// </summary>
    internal sealed class Validity : CAt
    {
        /// <summary>
        /// A "Not Before" date.
        /// </summary>
        internal CGM NotBefore = new CGM();
        
        /// <summary>
        /// A "Not After" date.
        /// </summary>
        internal CGM NotAfter = new CGM();


        /// <summary>
        /// Constructor.
        /// </summary>
        public Validity()
        {
            // Validity is a SEQUENCE of two times, written NotBefore first and then NotAfter.
            dyu = 48;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            this.NotBefore.Rs(encoder);
            NotAfter.Rs(encoder);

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
            // NotAfter is read only after NotBefore decodes; if NotBefore fails, the offset is
            // returned as it stands.
            offset = this.NotBefore.bI(data, offset);
            if (!this.NotBefore.dyx)
            {
                return offset;
            }

            offset = NotAfter.bI(data, offset);
            if (!NotAfter.dyx)
            {
                return offset;
            }

            // Moves the offset to the end of the Validity sequence.
            return S(data, offset);
        }
    }
}
