using System;

namespace QueryEngine
{
    /// <summary>
    /// Object identifier of algorithm used to encode RSA key.
    /// </summary>
    internal sealed class KeyAlgorithmInfo : CAt
    {
        /// <summary>
        /// Version.
        /// </summary>
        internal CertVersionHolder Version = new CertVersionHolder();

        internal Crw Algorithm = new Crw();

        /// <summary>
        /// SubjectPublicKeyInfo.
        /// </summary>
        internal Cvh KeyInfo = new Cvh();

        /// <summary>
        /// Parameters.
        /// </summary>
        internal Crs Parameters = new Crs();

        /// <summary>
        /// Constructor.
        /// </summary>
        public KeyAlgorithmInfo()
        {
            // Outer tag 48 is 0x30, a SEQUENCE.
            dyu = 48;
            // Parameters are tagged 160, which is 0xA0, context-specific constructed tag number 0.
            this.Parameters.dyu = 160;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            // The four fields are written in order and must match the read sequence in bJ.
            this.Version.Rs(encoder);
            Algorithm.Rs(encoder);
            KeyInfo.Rs(encoder);
            this.Parameters.Rs(encoder);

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
            // Each field must decode before the next; a failure returns the offset reached so far.
            offset = this.Version.bI(data, offset);
            if (!this.Version.dyx)
            {
                return offset;
            }

            offset = Algorithm.bI(data, offset);
            if (!Algorithm.dyx)
            {
                return offset;
            }

            offset = KeyInfo.bI(data, offset);
            if (!KeyInfo.dyx)
            {
                return offset;
            }

            // Parameters are read last, under the 0xA0 tag set in the constructor.
            offset = this.Parameters.bI(data, offset);
            if (!this.Parameters.dyx)
            {
                return offset;
            }

            // Advances to the end of the sequence.
            return S(data, offset);
        }
    }
}
