/*
 * Request2 is a message type with a RequestId, a Body (mwU) and Settings (mwF), plus two
 * independent oneofs. payload holds either a Command (mwV) or a Statement (mge), and option holds
 * either a Filter (mgz) or a Selection (mgQ). Each oneof keeps its object in one shared field and
 * its current member in a case enum. Assigning one member therefore replaces the other in the same
 * group and leaves the other group alone.
 */
namespace BigQueryConnector {
    internal sealed partial class Request2 : IMessage<Request2>, IHasDescriptor, System.IEquatable<Request2>, IDeepCloneable<Request2> {
        private static readonly MessageParser<Request2> parser;
        private UnknownFieldSet unknownFields;
        private long requestId;
        private mwU body;
        private mwF settings;
        /// <summary>
        /// Storage for the payload oneof, read only through the Command and Statement getters,
        /// which check payloadCase before casting.
        /// </summary>
        private object payload;
        /// <summary>
        /// Storage for the option oneof, guarded the same way by optionCase.
        /// </summary>
        private object option;
        private static System.Func<Request2> factory;

        public static MessageParser<Request2> Parser {
            get {
                MessageParser<Request2> result = parser;
                return result;
            }
        }

        public static Descriptor Descriptor {
            get {
                // Request2 reads position 4 of the list from mwI.r().W().
                Descriptor result = mwI.r().W()[4];
                return result;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        Descriptor IHasDescriptor.r() {
            Descriptor result = Descriptor;
            return result;
        }

        /// <summary>
        /// Both cases start at None, so every oneof getter returns null on a fresh Request2.
        /// </summary>
        private PayloadOneofCase payloadCase = PayloadOneofCase.None;
        private OptionOneofCase optionCase = OptionOneofCase.None;
        public Request2() {
        }

        public Request2 Clone() {
            Request2 result = new Request2(this);
            return result;
        }

        public mwV Command {
            get {
                mwV result = payloadCase == PayloadOneofCase.Command ? (mwV)payload : null;
                return result;
            }
            set {
                // Setting Command after Statement was set drops the Statement, because payload is
                // overwritten and the case becomes Command; setting null clears the whole oneof to
                // None.
                payload = value;
                payloadCase = value == null ? PayloadOneofCase.None : PayloadOneofCase.Command;
            }
        }

        public mge Statement {
            get {
                mge result = payloadCase == PayloadOneofCase.Statement ? (mge)payload : null;
                return result;
            }
            set {
                payload = value;
                payloadCase = value == null ? PayloadOneofCase.None : PayloadOneofCase.Statement;
            }
        }

        public long RequestId {
            get {
                long result = requestId;
                return result;
            }
            set {
                requestId = value;
            }
        }

        public mwU Body {
            get {
                mwU result = body;
                return result;
            }
            set {
                body = value;
            }
        }

        public mwF Settings {
            get {
                mwF result = settings;
                return result;
            }
            set {
                settings = value;
            }
        }

        public mgz Filter {
            get {
                mgz result = optionCase == OptionOneofCase.Filter ? (mgz)option : null;
                return result;
            }
            set {
                // Filter and Selection share option in the same way. For example, setting
                // Selection after Filter leaves Filter reading null, while Command or Statement
                // stays unchanged.
                option = value;
                optionCase = value == null ? OptionOneofCase.None : OptionOneofCase.Filter;
            }
        }

        public mgQ Selection {
            get {
                mgQ result = optionCase == OptionOneofCase.Selection ? (mgQ)option : null;
                return result;
            }
            set {
                option = value;
                optionCase = value == null ? OptionOneofCase.None : OptionOneofCase.Selection;
            }
        }

        public PayloadOneofCase PayloadCase {
            get {
                PayloadOneofCase result = payloadCase;
                return result;
            }
        }

        /// <summary>
        /// Clears only the payload group; option, RequestId, Body and Settings are kept.
        /// </summary>
        public void ClearPayload() {
            payloadCase = PayloadOneofCase.None;
            payload = null;
        }

        public OptionOneofCase OptionCase {
            get {
                OptionOneofCase result = optionCase;
                return result;
            }
        }

        /// <summary>
        /// Clears only the option group, leaving payload and the other fields as they are.
        /// </summary>
        public void ClearOption() {
            optionCase = OptionOneofCase.None;
            option = null;
        }

        public override bool Equals(object other) {
            bool result = Equals(other as Request2);
            return result;
        }

        public override string ToString() {
            string result = MessageFormatter.D((IHasDescriptor)this);
            return result;
        }

        static Request2() {
            if (factory == null) {
                factory = new System.Func<Request2>(CreateInstance);
            }

            parser = new MessageParser<Request2>(factory);
        }

        private static Request2 CreateInstance() {
            Request2 result = new Request2();
            return result;
        }
    }
}
