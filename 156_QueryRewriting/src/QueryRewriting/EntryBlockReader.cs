/*
 * Reads the same nested layout as EntryBlock, but fills the inner sequence with DigestAndParams
 * entries and has no matching writer.
 */
using QueryRewriting;

using System.Collections.Generic;

namespace QueryRewriting {
    /// <summary>
    /// Class for deserializing Entries and Attributes.
    /// </summary>
    internal sealed class EntryBlockReader {
        public List<DigestAndParams> Entries = new List<DigestAndParams>(); 

        public List<NamedGroup> Attributes = null; 

        public void Read(Asn1Parser d) {
            d.BeginSequence();
            d.BeginSequence();
            
            while (d.HasMoreChildren()) {
                DigestAndParams e = new DigestAndParams();
                e.ReadFrom(d);
                this.Entries.Add(e);
            }
            d.EndSequence();
            
            // Whatever follows the inner sequence is read as the attribute sequence; without it,
            // Attributes stays null rather than empty.
            if (d.HasMoreChildren()) {
                Attributes = new List<NamedGroup>();
                d.BeginSequence();
                NamedGroup.ReadAll(d, Attributes);
                d.EndSequence();
            }
            d.EndSequence();
        }
    }
}
