/*
 * Reads and writes a SEQUENCE of a type OID and one raw element kept as bytes, so the value is
 * carried unparsed. DistinguishedName2 holds lists of these.
 */
using System;

namespace QueryRewriting
{
    internal sealed class NameValuePair
    {
        public string Type = "";
        public byte[] Value = EmptyArrays.edg;

        public void ReadNameValuePair(AsnParser d)
        {
            d.BeginSequence();
            this.Type = d.ReadObjectIdentifier();
            this.Value = d.ReadRawElement();
            d.EndSequence();
        }

        public void WriteNameValuePair(AsnBuilder e)
        {
            e.BeginSequence();
            e.WriteObjectIdentifier(this.Type);
            e.WriteRawContent(this.Value);
            e.EndSequence();
        }
    }
}
