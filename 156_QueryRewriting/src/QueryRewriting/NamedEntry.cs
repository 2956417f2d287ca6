using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>Contains an OID and a set of byte arrays.</summary>
    internal sealed class NamedEntry
    {
        /// <summary>
        /// Reads an OID and then a SET of values. Each value is kept as its whole encoded element,
        /// tag and length included (ReadOctetString returns it so), and appended to Values.
        /// </summary>
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();
            this.Oid = parser.ReadOid();	// Get OID

            parser.BeginSet();
            while (parser.HasMoreChildren())
            {
                byte[] newByteArray = parser.ReadOctetString();

                Values.Add(newByteArray);
            }
            parser.EndSet();

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteOidString(this.Oid);

            builder.BeginSet();
            for (int i = 0; i < Values.Count; i++)
            {
                byte[] newByteArray = Values[i];
                // Values are written as raw bytes. Each must already be a full encoded element.
                builder.WriteRawContent(newByteArray);
            }
            builder.EndSet();

            builder.EndSequence();
        }

        /// <summary>
        /// Shows only the OID; the values are left out.
        /// </summary>
        public override String ToString()
        {
            String body = this.Oid;
            return body;
        }

        public String Oid = "";
        public List<byte[]> Values = new List<byte[]>();
    }
}
