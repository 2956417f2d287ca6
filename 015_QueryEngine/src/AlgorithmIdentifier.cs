using System;

namespace QueryEngine
{
    /// <summary>
    /// Class AlgorithmIdentifier used to represent algorithm parameters.
    /// </summary>
    internal sealed class AlgorithmIdentifier: CAt
    {
        /// <summary>
        /// Object identifier field.
        /// </summary>
        internal CGM Algorithm = new CGM();

        /// <summary>
        /// ANY field.
        /// </summary>
        internal CGM Parameters = new CGM();

        /// <summary>
        /// Constructor.
        /// </summary>
        public AlgorithmIdentifier()
        {
            // AlgorithmIdentifier is a SEQUENCE of the algorithm OID followed by its parameters.
            dyu = 48;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            Algorithm.Rs(encoder);
            // Parameters are always written after Algorithm.
            Parameters.Rs(encoder);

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
            offset = Algorithm.bI(data, offset);
            if (!Algorithm.dyx)
            {
                return offset;
            }

            // The parameters are read only after Algorithm succeeds; if they fail, the partial
            // offset is returned.
            offset = Parameters.bI(data, offset);
            if (!Parameters.dyx)
            {
                return offset;
            }

            // S moves the offset to the end of the sequence.
            return S(data, offset);
        }
    }
}
