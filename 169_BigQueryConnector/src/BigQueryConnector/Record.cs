/*
 * Record is a message type with Name and Label strings, an optional Timestamp held as a nullable
 * long, and a oneof named payload whose only shown member is the nested Details.Detail.
 * payloadCase records which member payload holds, so the Detail getter returns null unless the
 * case matches. Details.Detail holds two optional sub-messages under tags 10 and 18: Primary of
 * type mwX and Secondary of type mwm. Its copy, merge and decode paths create or copy those
 * sub-messages only when present. Unknown tags are kept in unknownFields, which WriteTo hands to
 * the output last.
 */
namespace BigQueryConnector {
    internal sealed partial class Record : IMessage<Record>, IHasDescriptor, System.IEquatable<Record>, IDeepCloneable<Record> {
        private static readonly MessageParser<Record> parser;
        private UnknownFieldSet unknownFields;
        private static readonly FieldCodec<System.Nullable<long>> timestampCodec;
        /// <summary>
        /// Null means no timestamp, which is distinct from 0.
        /// </summary>
        private System.Nullable<long> timestamp;
        /// <summary>
        /// Holds the current oneof member. Its type is known only through payloadCase, so the two
        /// must always be set together.
        /// </summary>
        private object payload;
        private static System.Func<Record> factory;

        public static MessageParser<Record> Parser {
            get {
                MessageParser<Record> result = parser;
                return result;
            }
        }

        public static Descriptor Descriptor {
            get {
                Descriptor result = mwI.r().W()[8];
                // Record reads position 8 of the list from mwI.r().W(), while Request2,
                // Measurement and Segment read 4, 5 and 6, so each index is tied to one type.
                return result;
            }
        }

        private string name = "";
        private string label = "";
        /// <summary>
        /// Starts at None, so a fresh Record reads Detail as null and PayloadCase as None.
        /// </summary>
        private PayloadOneofCase payloadCase = PayloadOneofCase.None;
        public Record() {
        }

        public Record Clone() {
            Record result = new Record(this);
            return result;
        }

        public string Name {
            get {
                string result = name;
                return result;
            }

            set {
                // Both the Name and Label setters pass the value through Preconditions.A, with the
                // name "value", before storing it.
                name = Preconditions.A<string>(value, "value");
            }
        }

        public System.Nullable<long> Timestamp {
            get {
                System.Nullable<long> result = timestamp;
                return result;
            }

            set {
                timestamp = value;
            }
        }

        public Details.Detail Detail {
            get {
                // payload is cast only after payloadCase is checked, so the cast never runs on a
                // value stored for another case.
                Details.Detail result = payloadCase == PayloadOneofCase.Detail ? (Details.Detail)payload : null;
                return result;
            }

            set {
                payload = value;
                // Assigning null both clears payload and sets the case to None; assigning a Detail
                // makes it the oneof's current member.
                payloadCase = value == null ? PayloadOneofCase.None : PayloadOneofCase.Detail;
            }
        }

        public string Label {
            get {
                string result = label;
                return result;
            }

            set {
                label = Preconditions.A<string>(value, "value");
            }
        }

        public PayloadOneofCase PayloadCase {
            get {
                PayloadOneofCase result = payloadCase;
                return result;
            }
        }

        /// <summary>
        /// Name, Label and Timestamp stay as they are; only the oneof is reset.
        /// </summary>
        public void ClearPayload() {
            payloadCase = PayloadOneofCase.None;
            payload = null;
        }

        public override bool Equals(object other) {
            bool result = Equals(other as Record);
            return result;
        }

        public override string ToString() {
            string result = MessageFormatter.D((IHasDescriptor)this);
            return result;
        }

        static Record() {
            if (factory == null) {
                factory = new System.Func<Record>(CreateInstance);
            }

            parser = new MessageParser<Record>(factory);
            // Tag 18 is field 2 with the length-delimited wire type, (2 << 3) | 2.
            timestampCodec = FieldCodecs.v<long>(18u);
        }

        private static Record CreateInstance() {
            Record result = new Record();
            return result;
        }
        public static partial class Details {
            public sealed partial class Detail : IMessage<Details.Detail>, IHasDescriptor, System.IEquatable<Details.Detail>, IDeepCloneable<Details.Detail> {
                private static readonly MessageParser<Details.Detail> parser;
                private UnknownFieldSet unknownFields;
                /// <summary>
                /// Optional sub-messages where null means absent; writing, sizing and hashing test
                /// for null first.
                /// </summary>
                private mwX primary;
                private mwm secondary;
                private static System.Func<Details.Detail> factory;

                public static MessageParser<Details.Detail> Parser {
                    get {
                        MessageParser<Details.Detail> result = parser;
                        return result;
                    }
                }

                public static Descriptor Descriptor {
                    get;
                }

                [System.Runtime.CompilerServices.SpecialName]
                Descriptor IHasDescriptor.r() {
                    Descriptor result = Descriptor;
                    return result;
                }

                public Detail() {
                }

                public Detail(Details.Detail other) : this() {
                    // A null sub-message stays null in the copy. A present one is taken from its
                    // lB result instead of being assigned directly from other.
                    Primary = other.primary != null ? other.Primary.lB() : null;
                    Secondary = other.secondary != null ? other.Secondary.lB() : null;
                    unknownFields = UnknownFieldSet.b(other.unknownFields);
                }

                public Details.Detail Clone() {
                    Details.Detail result = new Details.Detail(this);
                    return result;
                }

                public mwX Primary {
                    get {
                        mwX result = primary;
                        return result;
                    }

                    set {
                        primary = value;
                    }
                }

                public mwm Secondary {
                    get {
                        mwm result = secondary;
                        return result;
                    }

                    set {
                        secondary = value;
                    }
                }

                public override bool Equals(object other) {
                    bool result = Equals(other as Details.Detail);
                    return result;
                }

                public bool Equals(Details.Detail other) {
                    if (object.ReferenceEquals(other, null)) {
                        return false;
                    }

                    if (object.ReferenceEquals(other, this)) {
                        return true;
                    }

                    // object.Equals treats two nulls as equal and a null against a non-null as
                    // different, and only then calls the sub-message's own Equals.
                    if (!object.Equals(Primary, other.Primary)) {
                        return false;
                    }

                    if (!object.Equals(Secondary, other.Secondary)) {
                        return false;
                    }

                    return object.Equals(unknownFields, other.unknownFields);
                }

                public override int GetHashCode() {
                    // The hash starts at 1 and XORs in each present part; absent parts add
                    // nothing.
                    int hash = 1;
                    if (primary != null) {
                        hash ^= Primary.GetHashCode();
                    }

                    if (secondary != null) {
                        hash ^= Secondary.GetHashCode();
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
                    if (primary != null) {
                        // Tag 10 here and tag 18 below are fields 1 and 2 with the
                        // length-delimited wire type.
                        output.ww(10);
                        output.My(Primary);
                    }

                    if (secondary != null) {
                        output.ww(18);
                        output.My(Secondary);
                    }

                    if (unknownFields != null) {
                        unknownFields.O(output);
                    }
                }

                public int CalculateSize() {
                    int size = 0;
                    if (primary != null) {
                        // One tag byte each for 10 and 18, plus what CodedOutput.y reports for the
                        // sub-message. The null checks match WriteTo, so the size equals the bytes
                        // written.
                        size += 1 + CodedOutput.y(Primary);
                    }

                    if (secondary != null) {
                        size += 1 + CodedOutput.y(Secondary);
                    }

                    if (unknownFields != null) {
                        size += unknownFields.t();
                    }

                    return size;
                }

                public void MergeFrom(Details.Detail other) {
                    if (other == null) {
                        return;
                    }

                    if (other.primary != null) {
                        // When this side has no Primary, an empty mwX is created first, so that
                        // other's Primary is applied to it through go rather than assigned.
                        if (primary == null) {
                            primary = new mwX();
                        }

                        Primary.go(other.Primary);
                    }

                    if (other.secondary != null) {
                        if (secondary == null) {
                            secondary = new mwm();
                        }

                        // Secondary follows the same rule with mwm: it is created empty only if
                        // missing, then go runs with other's Secondary.
                        Secondary.go(other.Secondary);
                    }

                    unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
                }

                public void MergeFrom(CodedInput input) {
                    uint tag;
                    while ((tag = input.s()) != 0u) {
                        switch (tag) {
                        case 10u:
                            // A sub-message is created only when absent, so repeated tag 10
                            // entries are all read into the same mwX instance through input.N.
                            if (primary == null) {
                                primary = new mwX();
                            }

                            input.N(primary);
                            break;
                        case 18u:
                            if (secondary == null) {
                                secondary = new mwm();
                            }

                            input.N(secondary);
                            break;
                        default:
                            // Any tag other than 10 and 18 goes with the input to
                            // UnknownFieldSet.E, whose result replaces unknownFields.
                            unknownFields = UnknownFieldSet.E(unknownFields, input);
                            break;
                        }
                    }
                }

                static Detail() {
                    if (factory == null) {
                        factory = new System.Func<Details.Detail>(CreateInstance);
                    }

                    // The parser's factory yields empty Detail instances with both sub-messages
                    // null.
                    parser = new MessageParser<Details.Detail>(factory);
                }

                private static Details.Detail CreateInstance() {
                    Details.Detail result = new Details.Detail();
                    return result;
                }
            }
        }
    }
}
