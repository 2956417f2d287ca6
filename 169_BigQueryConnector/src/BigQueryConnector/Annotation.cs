/*
 * Annotation is a message type holding a Name string and a Content value of type mFl. A shared
 * Parser is built in the static constructor from a factory that makes empty instances, and Clone
 * goes through a copy constructor. Descriptor is looked up by position, and equality and text
 * output are delegated to the typed Equals overload and MessageFormatter.
 */
namespace BigQueryConnector {
    internal sealed partial class Annotation : IMessage<Annotation>, IHasDescriptor, System.IEquatable<Annotation>, IDeepCloneable<Annotation> {
        private static readonly MessageParser<Annotation> parser;
        private UnknownFieldSet unknownFields;
        private mFl content;
        private static System.Func<Annotation> factory;

        public static MessageParser<Annotation> Parser {
            get {
                MessageParser<Annotation> result = parser;
                return result;
            }
        }

        public static Descriptor Descriptor {
            get {
                // Position 7 of the list returned by mwI.r().W() is this type's slot; the other
                // message types here read their own positions, so each index belongs to one type.
                Descriptor result = mwI.r().W()[7];
                return result;
            }
        }

        private string name = "";
        public Annotation() {
        }

        public Annotation Clone() {
            Annotation result = new Annotation(this);
            return result;
        }

        public string Name {
            get {
                string result = name;
                return result;
            }

            set {
                // Every write passes through Preconditions.A, with the parameter name "value",
                // before it is stored.
                name = Preconditions.A<string>(value, "value");
            }
        }

        public mFl Content {
            get {
                mFl result = content;
                return result;
            }

            set {
                content = value;
            }
        }

        public override bool Equals(object other) {
            // A non-Annotation argument becomes null through the as cast, and the typed overload
            // receives that null.
            bool result = Equals(other as Annotation);
            return result;
        }

        public override string ToString() {
            string result = MessageFormatter.D((IHasDescriptor)this);
            return result;
        }

        static Annotation() {
            if (factory == null) {
                factory = new System.Func<Annotation>(CreateInstance);
            }

            parser = new MessageParser<Annotation>(factory);
        }

        private static Annotation CreateInstance() {
            Annotation result = new Annotation();
            return result;
        }
    }
}
