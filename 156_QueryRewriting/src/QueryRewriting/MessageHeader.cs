/*
 * Reads and writes a header whose four fields are each optional and marked by their own tag
 * number. Read accepts the fields in any order, and Write emits only those that differ from their
 * defaults. A missing Version tag leaves 20 on read, and a Version of 20 is left out on write, so
 * the default survives a round trip.
 */
using QueryRewriting;

using System;

namespace QueryRewriting {
    /// <summary>
    /// Class for serializing and deserializing Primary, Secondary, Version, and Signature.
    /// </summary>
    internal sealed class MessageHeader {
        public AlgorithmIdentifier Primary = null; 

        public AlgorithmIdentifier Secondary = null; 

        /// <summary>
        /// Write omits this default, and Read keeps it when tag 162 is absent. Changing it changes
        /// what an encoded header without that tag means.
        /// </summary>
        public int Version = 20; 

        public byte[] Signature = null; 

        public void Read(QueryRewriting.Asn1Parser d) {
            d.BeginSequence();
            while (d.HasMoreChildren()) {
                int e = d.ReadTag();
                d.ExpectTag(e);
                // Each case overwrites the field's prior value, so a repeated tag keeps the last
                // one. A tag that matches no case sets nothing before EndElement runs.
                switch (e) {
                    case 160: {
                                this.Primary = new AlgorithmIdentifier();
                                this.Primary.Decode(d);
                                break;
                            }
                    case 161: {
                                this.Secondary = new AlgorithmIdentifier();
                                this.Secondary.Decode(d);
                                break;
                            }
                    case 162: {
                                Version = d.ReadInt32();
                                break;
                            }
                    case 163: {
                                Signature = d.ReadValueBytes();
                                break;
                            }
                }
                d.EndElement();
            }
            d.EndSequence();
        }

        /// <summary>
        /// Serializes the fields of this class and its subobjects to the writer.
        /// </summary>
        /// <param name="d">The  writer.</param>
        public void Write(QueryRewriting.Asn1Builder d) {
            d.BeginSequence();
            if (this.Primary != null) {
                d.BeginElement(160);
                this.Primary.Encode(d);
                d.EndElement();
            }
            if (this.Secondary != null) {
                d.BeginElement(161);
                this.Secondary.Encode(d);
                d.EndElement();
            }
            if (Version != 20) {
                d.BeginElement(162);
                d.WriteInteger(Version);
                d.EndElement();
            }
            if (Signature != null) {
                d.BeginElement(163);
                // Signature is wrapped twice, as an element tagged 2 inside the tag 163 element,
                // and Read takes it back with ReadValueBytes.
                d.WriteElement(2, Signature);
                d.EndElement();
            }
            d.EndSequence();
        }
    }
}
