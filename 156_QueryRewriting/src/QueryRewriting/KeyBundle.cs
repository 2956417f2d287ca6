using QueryRewriting;


namespace QueryRewriting {
    /// <summary>
    /// Class for serializing and deserializing Key, Nonce, and Tag.
    /// </summary>
    internal sealed class KeyBundle {
        public void Read(QueryRewriting.Asn1Parser d) {
            d.BeginSequence();
            Key = d.ReadValueBytes();
            Nonce = d.ReadValueBytes();
            Tag = d.ReadValueBytes();
            // One optional trailing value is consumed and discarded so the sequence can be closed;
            // Write never emits it.
            if (d.HasMoreChildren()) {
                d.ReadValueBytes();
            }
            d.EndSequence();
        }

        /// <summary>
        /// Serializes the fields of this class and its subobjects to the writer.
        /// </summary>
        /// <param name="d">The  writer.</param>
        public void Write(QueryRewriting.Asn1Builder d) {
            // The order key, nonce, tag must match Read, which takes the three values
            // positionally.
            d.BeginSequence();
            d.WriteElement(2, Key);
            d.WriteElement(2, Nonce);
            d.WriteElement(2, Tag);
            d.EndSequence();
        }

        public byte[] Key = null; 

        public byte[] Nonce = null; 

        public byte[] Tag = null; 
    }
}
