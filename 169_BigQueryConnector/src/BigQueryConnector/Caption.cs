/*
 * Caption is a message type with a single Text string, plus any fields it does not recognise.
 * Reading loops over tags from a CodedInput, storing tag 10 as Text and handing any other tag to
 * UnknownFieldSet. Writing emits Text under the same tag and then the unknown fields.
 * CalculateSize mirrors WriteTo, so the two must change together. Empty Text counts as absent in
 * hashing, writing, sizing and merging.
 */
namespace BigQueryConnector {
    internal sealed class Caption : IMessage<Caption>, IHasDescriptor, System.IEquatable<Caption>, IDeepCloneable<Caption> {
        private static readonly MessageParser<Caption> parser;
        private UnknownFieldSet unknownFields;
        private static System.Func<Caption> factory;

        public static MessageParser<Caption> Parser {
            get {
                MessageParser<Caption> result = parser;
                return result;
            }
        }

        public static Descriptor Descriptor {
            get {
                Descriptor result = mwI.r().W()[10];
                return result;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        Descriptor IHasDescriptor.r() {
            Descriptor result = Descriptor;
            return result;
        }

        private string text = "";
        public Caption() {
        }

        public Caption(Caption other) : this() {
            text = other.text;
            unknownFields = UnknownFieldSet.b(other.unknownFields);
        }

        public Caption Clone() {
            Caption result = new Caption(this);
            return result;
        }

        public string Text {
            get {
                string result = text;
                return result;
            }

            set {
                text = Preconditions.A<string>(value, "value");
            }
        }

        public override bool Equals(object other) {
            bool result = Equals(other as Caption);
            return result;
        }

        public bool Equals(Caption other) {
            if (object.ReferenceEquals(other, null)) {
                return false;
            }

            if (object.ReferenceEquals(other, this)) {
                return true;
            }

            if (Text != other.Text) {
                return false;
            }

            return object.Equals(unknownFields, other.unknownFields);
        }

        public override int GetHashCode() {
            // The hash starts at 1 and XORs in Text only when it is non-empty, and the unknown
            // fields only when they are present.
            int hash = 1;
            if (Text.Length != 0) {
                hash ^= Text.GetHashCode();
            }

            if (unknownFields != null) {
                hash ^= unknownFields.GetHashCode();
            }

            return hash;
        }

        public override string ToString() {
            string result = MessageFormatter.D((IHasDescriptor)this);
            return result;
        }

        public void WriteTo(CodedOutput output) {
            if (Text.Length != 0) {
                // Tag 10 is field 1 with the length-delimited wire type, (1 << 3) | 2. An empty
                // Text is skipped, so it reads back the same as a field that was never set.
                output.ww(10);
                output.Mc(Text);
            }

            if (unknownFields != null) {
                unknownFields.O(output);
            }
        }

        public int CalculateSize() {
            int size = 0;
            if (Text.Length != 0) {
                // This counts one byte for tag 10, which fits in a single varint byte, plus what
                // CodedOutput.c reports for the string.
                size += 1 + CodedOutput.c(Text);
            }

            if (unknownFields != null) {
                size += unknownFields.t();
            }

            return size;
        }

        public void MergeFrom(Caption other) {
            if (other == null) {
                return;
            }

            // An empty Text in other never overwrites a non-empty one; for example, merging ""
            // into "hi" leaves "hi".
            if (other.Text.Length != 0) {
                Text = other.Text;
            }

            unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
        }

        public void MergeFrom(CodedInput input) {
            uint tag;
            // Reading stops when the tag read is 0.
            while ((tag = input.s()) != 0u) {
                // Every tag other than 10 goes with the input to UnknownFieldSet.E, whose result
                // replaces unknownFields. A repeated tag 10 leaves the last Text read.
                if (tag != 10u) {
                    unknownFields = UnknownFieldSet.E(unknownFields, input);
                } else {
                    Text = input.bn();
                }
            }
        }

        static Caption() {
            if (factory == null) {
                factory = new System.Func<Caption>(CreateInstance);
            }

            parser = new MessageParser<Caption>(factory);
        }

        private static Caption CreateInstance() {
            Caption result = new Caption();
            return result;
        }
    }
}
