/*
 * TaggedText is a message type pairing a Text string with a repeated list of string Tags. Decoding
 * stores tag 10 as Text and hands each tag 18 to the tags list with tagsCodec, which the static
 * constructor binds to that same tag. Every other tag is kept in unknownFields.
 */
namespace BigQueryConnector {
    internal sealed partial class TaggedText : IMessage<TaggedText>, IHasDescriptor, System.IEquatable<TaggedText>, IDeepCloneable<TaggedText> {
        private static readonly MessageParser<TaggedText> parser;
        private UnknownFieldSet unknownFields;
        private static readonly FieldCodec<string> tagsCodec;
        private static System.Func<TaggedText> factory;

        public static MessageParser<TaggedText> Parser {
            get {
                MessageParser<TaggedText> result = parser;
                return result;
            }
        }

        public static Descriptor Descriptor {
            get {
                Descriptor result = mwI.r().W()[11];
                return result;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        Descriptor IHasDescriptor.r() {
            Descriptor result = Descriptor;
            return result;
        }

        private string text = "";
        /// <summary>
        /// The list is readonly and created at construction, so Tags is never null and has no
        /// setter; only the copy constructor replaces it.
        /// </summary>
        private readonly RepeatedField<string> tags = new RepeatedField<string>();
        public TaggedText() {
        }

        public TaggedText(TaggedText other) : this() {
            text = other.text;
            // The clone stores the list returned by other.tags.lB(), not other's own list object.
            tags = other.tags.lB();
            unknownFields = UnknownFieldSet.b(other.unknownFields);
        }

        public TaggedText Clone() {
            TaggedText result = new TaggedText(this);
            return result;
        }

        public string Text {
            get {
                string result = text;
                return result;
            }

            set {
                // Writes pass through Preconditions.A, with the name "value", before being stored.
                text = Preconditions.A<string>(value, "value");
            }
        }

        public RepeatedField<string> Tags {
            get {
                RepeatedField<string> result = tags;
                return result;
            }
        }

        public override bool Equals(object other) {
            bool result = Equals(other as TaggedText);
            return result;
        }

        public override string ToString() {
            string result = MessageFormatter.D((IHasDescriptor)this);
            return result;
        }

        public void MergeFrom(CodedInput input) {
            uint tag;
            while ((tag = input.s()) != 0u) {
                switch (tag) {
                case 10u:
                    // When tag 10 repeats, Text holds the last value read.
                    Text = input.bn();
                    break;
                case 18u:
                    // Each occurrence of tag 18 is passed to tags.t together with tagsCodec rather
                    // than assigned, so the list object is never replaced while reading.
                    tags.t(input, tagsCodec);
                    break;
                default:
                    unknownFields = UnknownFieldSet.E(unknownFields, input);
                    break;
                }
            }
        }

        static TaggedText() {
            if (factory == null) {
                factory = new System.Func<TaggedText>(CreateInstance);
            }

            parser = new MessageParser<TaggedText>(factory);
            // tagsCodec is bound to 18u, the same tag the read loop sends to it: field 2 with the
            // length-delimited wire type.
            tagsCodec = FieldCodecs.N(18u);
        }

        private static TaggedText CreateInstance() {
            TaggedText result = new TaggedText();
            return result;
        }
    }
}
