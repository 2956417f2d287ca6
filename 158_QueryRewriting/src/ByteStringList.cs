/*
 * Holds an OID label and a list of raw element bytes, read from and written as a sequence that
 * contains the OID followed by a set of elements.
 */
namespace QueryRewriting
{
    internal sealed class ByteStringList
    {
        public string Label = "";

        public System.Collections.Generic.List<byte[]> Items = new System.Collections.Generic.List<byte[]>();

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Label = parser.ReadObjectIdentifier();
            parser.BeginSet();
            while (parser.HasMoreChildren())
            {
                // Each child is kept as raw bytes without interpretation and written back the same
                // way with WriteRawContent.
                byte[] item = parser.ReadRawElement();
                this.Items.Add(item);
            }

            parser.EndSet();
            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            builder.WriteObjectIdentifier(this.Label);
            builder.BeginSet();
            int index = 0;
            while (index < this.Items.Count)
            {
                byte[] item = this.Items[index];
                builder.WriteRawContent(item);
                index++;
            }

            builder.EndSet();
            builder.EndSequence();
        }

        /// <summary>
        /// Only the label is shown; the items are left out.
        /// </summary>
        public override string ToString()
        {
            string text = this.Label;

            return text;
        }

    }
}
