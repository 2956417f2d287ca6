/*
 * Reads and writes a sequence of content bytes, a time string and an optional extension list. The
 * list is read only if children remain after the first two items, and it is written only when
 * non-null.
 */
namespace QueryRewriting
{
    internal sealed class ExtensionHolder
    {
        public byte[] Digest = EmptyArrays.edg;
        public string DigestAlgorithm = "";
        /// <summary>
        /// Stays null unless extensions were decoded or set by a caller.
        /// </summary>
        public System.Collections.Generic.List<Extension> Extensions = null;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Digest = parser.ReadContent();
            this.DigestAlgorithm = parser.ReadTimeString();
            if (parser.HasMoreChildren())
            {
                this.Extensions = new System.Collections.Generic.List<Extension>();
                Extension.DecodeList(parser, this.Extensions);
            }

            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            builder.WriteInteger(this.Digest);
            builder.WriteTimeString(this.DigestAlgorithm);
            if (this.Extensions != null)
            {
                Extension.EncodeList(this.Extensions, builder);
            }

            builder.EndSequence();
        }

    }
}
