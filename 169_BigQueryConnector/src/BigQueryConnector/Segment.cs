/*
 * Segment is a message type holding two optional mFm values, Start and End. Decoding reads tag 10
 * into Start and tag 18 into End, creating each only while it is still null, and passes every
 * other tag with the input to UnknownFieldSet.E. Either bound may be absent, and nothing here
 * checks how Start relates to End.
 */
namespace BigQueryConnector {
    internal sealed partial class Segment : IMessage<Segment>, IHasDescriptor, System.IEquatable<Segment>, IDeepCloneable<Segment> {
        private static readonly MessageParser<Segment> parser;
        private UnknownFieldSet unknownFields;
        private mFm start;
        private mFm end;
        private static System.Func<Segment> factory;

        public static MessageParser<Segment> Parser {
            get {
                MessageParser<Segment> result = parser;
                return result;
            }
        }

        public static Descriptor Descriptor {
            // Segment reads position 6 of the list from mwI.r().W().
            get {
                Descriptor result = mwI.r().W()[6];
                return result;
            }
        }

        public Segment() {
        }

        public Segment Clone() {
            Segment result = new Segment(this);
            return result;
        }

        public mFm Start {
            get {
                mFm result = start;
                return result;
            }

            set {
                // No copy is made: the assigned mFm instance is stored as it is, and null is
                // accepted.
                start = value;
            }
        }

        public mFm End {
            get {
                mFm result = end;
                return result;
            }

            set {
                end = value;
            }
        }

        public override bool Equals(object other) {
            bool result = Equals(other as Segment);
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
                    // Start is created only when null, so a second tag 10 is read into the
                    // existing instance by input.N instead of a fresh one.
                    if (start == null) {
                        start = new mFm();
                    }

                    input.N(start);
                    break;
                // Tag 18 is field 2 with the length-delimited wire type, (2 << 3) | 2, and it
                // fills End the same way.
                case 18u:
                    if (end == null) {
                        end = new mFm();
                    }

                    input.N(end);
                    break;
                default:
                    unknownFields = UnknownFieldSet.E(unknownFields, input);
                    break;
                }
            }
        }

        static Segment() {
            if (factory == null) {
                factory = new System.Func<Segment>(CreateInstance);
            }

            // The parser builds empty Segments through the factory, with Start and End both null.
            parser = new MessageParser<Segment>(factory);
        }

        private static Segment CreateInstance() {
            Segment result = new Segment();
            return result;
        }
    }
}
