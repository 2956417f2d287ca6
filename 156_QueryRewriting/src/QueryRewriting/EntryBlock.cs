/*
 * Reads and writes an outer sequence that holds an inner sequence of DigestAlgorithmInfo entries,
 * followed by an optional sequence of NamedGroup attributes. Read and Write walk the same nesting
 * in the same order.
 */
using QueryRewriting;

using System.Collections.Generic;

namespace QueryRewriting {
    /// <summary>
    /// Class for serializing and deserializing Items and Attributes.
    /// </summary>
    internal sealed class EntryBlock {
        public List<DigestAlgorithmInfo> Items = new List<DigestAlgorithmInfo>(); 

        /// <summary>
        /// Null means the attribute sequence is absent. An empty non-null list still writes an
        /// empty sequence, which Read turns back into an empty list.
        /// </summary>
        public List<NamedGroup> Attributes = null; 

        public void Read(Asn1Parser d) {
            d.BeginSequence();
            d.BeginSequence();
            
            // Items is appended to and never cleared, so reading twice into one instance keeps the
            // earlier entries.
            while (d.HasMoreChildren()) {
                DigestAlgorithmInfo e = new DigestAlgorithmInfo();
                e.ReadFrom(d);
                this.Items.Add(e);
            }
            d.EndSequence();
            
            if (d.HasMoreChildren()) {
                Attributes = new List<NamedGroup>();
                d.BeginSequence();
                NamedGroup.ReadAll(d, this.Attributes);
                d.EndSequence();
            }
            d.EndSequence();
        }

        /// <summary>
        /// Serializes the fields of this class and its subobjects to the writer.
        /// </summary>
        /// <param name="d">The  writer.</param>
        public void Write(Asn1Builder d) {
            d.BeginSequence();
            d.BeginSequence();
            
            for (int i = 0; i < this.Items.Count; i++) {
                DigestAlgorithmInfo e = this.Items[i];
                e.WriteTo(d);
            }
            d.EndSequence();
            
            if (this.Attributes != null) {
                d.BeginSequence();
                NamedGroup.WriteAll(this.Attributes, d);
                d.EndSequence();
            }
            d.EndSequence();
        }
    }
}
