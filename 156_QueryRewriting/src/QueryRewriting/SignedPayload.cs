using QueryRewriting;


namespace QueryRewriting {
    /// <summary>
    /// Class for serializing and deserializing Header and Data.
    /// </summary>
    internal sealed class SignedPayload {
        public AlgorithmIdentifier Header = new AlgorithmIdentifier(); 

        public byte[] Data = new byte[0];

        public void Read(Asn1Parser d) {
            d.BeginSequence();
            Header.Decode(d);
            // Data holds the raw bytes following the header, while Write wraps them with
            // WriteOctetString; the two sides are not symmetric calls.
            Data = d.ReadRawBytes();
            d.EndSequence();
        }

        /// <summary>
        /// Serializes the fields of this class and its subobjects to the writer.
        /// </summary>
        /// <param name="d">The  writer.</param>
        public void Write(Asn1Builder d) {
            d.BeginSequence();
            Header.Encode(d);
            d.WriteOctetString(Data);
            d.EndSequence();
        }
    }
}
