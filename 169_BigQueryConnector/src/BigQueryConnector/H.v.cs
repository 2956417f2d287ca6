/*
 * Measurement is a message type pairing a Label string with a double Value, plus any unrecognised
 * fields read from input. A zero Value and an empty Label count as absent: they are not hashed,
 * written, sized or merged, so a message with Value 0 encodes to the same bytes as one where Value
 * was never assigned. Decoding dispatches on tag, 10 for Label and 17 for Value, and WriteTo and
 * CalculateSize must stay in step with those tags.
 */
namespace BigQueryConnector {
    internal sealed class Measurement : IMessage<Measurement>, IHasDescriptor, System.IEquatable<Measurement>, IDeepCloneable<Measurement> {
        private static readonly MessageParser<Measurement> parser;
        private UnknownFieldSet unknownFields;
        private double measuredValue;
        private static System.Func<Measurement> factory;

        public static MessageParser<Measurement> Parser {
            get {
                MessageParser<Measurement> result = parser;
                return result;
            }
        }

        public static Descriptor Descriptor {
            get {
                Descriptor result = mwI.r().W()[5];
                return result;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        Descriptor IHasDescriptor.r() {
            Descriptor result = Descriptor;
            return result;
        }

        private string label = "";
        public Measurement() {
        }

        public Measurement(Measurement other) : this() {
            label = other.label;
            measuredValue = other.measuredValue;
            unknownFields = UnknownFieldSet.b(other.unknownFields);
        }

        public Measurement Clone() {
            Measurement result = new Measurement(this);
            return result;
        }

        public string Label {
            get {
                string result = label;
                return result;
            }

            set {
                // Writes pass through Preconditions.A, with the name "value", before being stored.
                label = Preconditions.A<string>(value, "value");
            }
        }

        public double Value {
            get {
                double result = measuredValue;
                return result;
            }

            set {
                measuredValue = value;
            }
        }

        public override bool Equals(object other) {
            bool result = Equals(other as Measurement);
            return result;
        }

        public bool Equals(Measurement other) {
            if (object.ReferenceEquals(other, null)) {
                return false;
            }

            if (object.ReferenceEquals(other, this)) {
                return true;
            }

            if (Label != other.Label) {
                return false;
            }

            // Value is compared through Xts.W() rather than with ==, and GetHashCode uses the same
            // object, so equality and hashing treat doubles alike.
            if (!Xts.W().Equals(Value, other.Value)) {
                return false;
            }

            return object.Equals(unknownFields, other.unknownFields);
        }

        public override int GetHashCode() {
            int hash = 1;
            if (Label.Length != 0) {
                hash ^= Label.GetHashCode();
            }

            if (Value != 0d) {
                hash ^= Xts.W().GetHashCode(Value);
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
            if (Label.Length != 0) {
                // Tag 10 is field 1, length-delimited, (1 << 3) | 2.
                output.ww(10);
                output.Mc(Label);
            }

            if (Value != 0d) {
                // Tag 17 is field 2 with wire type 1, (2 << 3) | 1, the fixed 64-bit form, which
                // is why a double always takes eight bytes here.
                output.ww(17);
                output.Mf(Value);
            }

            if (unknownFields != null) {
                unknownFields.O(output);
            }
        }

        public int CalculateSize() {
            int size = 0;
            if (Label.Length != 0) {
                size += 1 + CodedOutput.c(Label);
            }

            if (Value != 0d) {
                // One tag byte for 17 plus the eight fixed bytes of the double, so a non-zero
                // Value always adds 9 bytes.
                size += 1 + 8;
            }

            if (unknownFields != null) {
                size += unknownFields.t();
            }

            return size;
        }

        public void MergeFrom(Measurement other) {
            if (other == null) {
                return;
            }

            if (other.Label.Length != 0) {
                Label = other.Label;
            }

            // A zero Value in other leaves the current value; merging Value 0 into 2.5 keeps 2.5,
            // while merging 4.0 replaces it.
            if (other.Value != 0d) {
                Value = other.Value;
            }

            unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
        }

        public void MergeFrom(CodedInput input) {
            uint tag;
            while ((tag = input.s()) != 0u) {
                // When a field appears twice in the input, the last value read wins, because each
                // case assigns rather than accumulates.
                switch (tag) {
                case 10u:
                    Label = input.bn();
                    break;
                case 17u:
                    Value = input.J();
                    break;
                default:
                    // Tags other than 10 and 17 go with the input to UnknownFieldSet.E, and its
                    // result replaces unknownFields.
                    unknownFields = UnknownFieldSet.E(unknownFields, input);
                    break;
                }
            }
        }

        static Measurement() {
            if (factory == null) {
                factory = new System.Func<Measurement>(CreateInstance);
            }

            parser = new MessageParser<Measurement>(factory);
        }

        private static Measurement CreateInstance() {
            Measurement result = new Measurement();
            return result;
        }
    }
}
