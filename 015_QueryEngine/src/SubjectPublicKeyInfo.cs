using System;

namespace QueryEngine
{
    /// <summary>
    /// Class used for representation of subject public key info.
    /// </summary>
    internal sealed class SubjectPublicKeyInfo : CAt
    {
        /// <summary>
        /// Object identifier of algorithm.
        /// </summary>
        internal KeyAlgorithmInfo Algorithm = new KeyAlgorithmInfo();

        /// <summary>
        /// Parameter.
        /// </summary>
        internal Crv Parameters = new Crv();

        /// <summary>
        /// Bit string - encoded RSA public key.
        /// </summary>
        internal CGh PublicKey = new CGh();

        /// <summary>
        /// Constructor.
        /// </summary>
        public SubjectPublicKeyInfo()
        {
            // Encoded as a SEQUENCE of algorithm info, parameters and the key bit string.
            dyu = 48;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            // The write order must match bJ, which reads the fields in this same order.
            this.Algorithm.Rs(encoder);
            Parameters.Rs(encoder);
            PublicKey.Rs(encoder);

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
            offset = this.Algorithm.bI(data, offset);
            if (!this.Algorithm.dyx)
            {
                return offset;
            }

            // Parameters are read unconditionally, and a failure stops decoding before the public
            // key is read.
            offset = Parameters.bI(data, offset);

            if (!Parameters.dyx)
            {
                return offset;
            }

            offset = PublicKey.bI(data, offset);
            if (!PublicKey.dyx)
            {
                return offset;
            }

            // S moves the offset to the end of the enclosing sequence.
            return S(data, offset);
        }
    }
}
