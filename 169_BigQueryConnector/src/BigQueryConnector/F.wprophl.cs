/*
 * Action is a message type carrying an Options value and a oneof named action, which holds either
 * a nested Actions.Delay or an RpcStatus, tracked by actionCase. Setting either oneof property
 * stores the object in the shared action field and switches actionCase, so the last assignment
 * wins and the other property then reads as null. Actions.Delay holds an optional Millis as a
 * nullable long. Its reading, writing, sizing and merging all go through millisCodec, which its
 * static constructor creates for tag 10, and unknown tags are kept in unknownFields.
 */
namespace BigQueryConnector {
    internal sealed partial class Action : IMessage<Action>, IHasDescriptor, System.IEquatable<Action>, IDeepCloneable<Action> {
        private static readonly MessageParser<Action> parser;
        private UnknownFieldSet unknownFields;
        private mFI options;
        /// <summary>
        /// Shared storage for both oneof members. It only has meaning together with actionCase,
        /// which tells the getters which cast they may apply.
        /// </summary>
        private object action;
        private static System.Func<Action> factory;

        public static MessageParser<Action> Parser {
            get {
                MessageParser<Action> result = parser;
                return result;
            }
        }

        public static Descriptor Descriptor {
            get {
                Descriptor result = mwI.r().W()[9];
                return result;
            }
        }

        private ActionOneofCase actionCase = ActionOneofCase.None;
        public Action() {
        }

        public Action Clone() {
            Action result = new Action(this);
            return result;
        }

        public Actions.Delay Delay {
            get {
                // This returns null rather than throwing when the oneof holds the other member or
                // nothing, so an Action holding a Status reads Delay as null.
                Actions.Delay result = actionCase == ActionOneofCase.Delay ? (Actions.Delay)action : null;
                return result;
            }

            set {
                action = value;
                // Assigning null clears the whole oneof: the case drops to None, so after Delay =
                // null neither getter returns anything, even if Status was set before.
                actionCase = value == null ? ActionOneofCase.None : ActionOneofCase.Delay;
            }
        }

        public RpcStatus Status {
            get {
                RpcStatus result = actionCase == ActionOneofCase.Status ? (RpcStatus)action : null;
                return result;
            }

            set {
                action = value;
                actionCase = value == null ? ActionOneofCase.None : ActionOneofCase.Status;
            }
        }

        public mFI Options {
            get {
                mFI result = options;
                return result;
            }

            set {
                options = value;
            }
        }

        public ActionOneofCase ActionCase {
            get {
                ActionOneofCase result = actionCase;
                return result;
            }
        }

        /// <summary>
        /// Resets both the case and the stored object, and leaves Options untouched.
        /// </summary>
        public void ClearAction() {
            actionCase = ActionOneofCase.None;
            action = null;
        }

        public override bool Equals(object other) {
            bool result = Equals(other as Action);
            return result;
        }

        public override string ToString() {
            string result = MessageFormatter.D((IHasDescriptor)this);
            return result;
        }

        static Action() {
            if (factory == null) {
                factory = new System.Func<Action>(CreateInstance);
            }

            // The parser is built once per type, around a factory that returns fresh, empty Action
            // instances.
            parser = new MessageParser<Action>(factory);
        }

        private static Action CreateInstance() {
            Action result = new Action();
            return result;
        }
        public static partial class Actions {
            public sealed partial class Delay : IMessage<Actions.Delay>, IHasDescriptor, System.IEquatable<Actions.Delay>, IDeepCloneable<Actions.Delay> {
                private static readonly MessageParser<Actions.Delay> parser;
                private UnknownFieldSet unknownFields;
                /// <summary>
                /// Codec for Millis, created for tag 10 in the static constructor. Every encode,
                /// size and decode of Millis goes through it.
                /// </summary>
                private static readonly FieldCodec<System.Nullable<long>> millisCodec;
                /// <summary>
                /// Null means Millis was never set, which is distinct from zero; writing, sizing
                /// and hashing test HasValue rather than the number.
                /// </summary>
                private System.Nullable<long> millis;
                private static System.Func<Actions.Delay> factory;

                public static MessageParser<Actions.Delay> Parser {
                    get {
                        MessageParser<Actions.Delay> result = parser;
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

                public Delay() {
                }

                public Delay(Actions.Delay other) : this() {
                    // The nullable value is copied through the property, so a null Millis stays
                    // null in the clone.
                    Millis = other.Millis;
                    unknownFields = UnknownFieldSet.b(other.unknownFields);
                }

                public Actions.Delay Clone() {
                    Actions.Delay result = new Actions.Delay(this);
                    return result;
                }

                public System.Nullable<long> Millis {
                    get {
                        System.Nullable<long> result = millis;
                        return result;
                    }

                    set {
                        millis = value;
                    }
                }

                public override bool Equals(object other) {
                    bool result = Equals(other as Actions.Delay);
                    return result;
                }

                public bool Equals(Actions.Delay other) {
                    if (object.ReferenceEquals(other, null)) {
                        return false;
                    }

                    if (object.ReferenceEquals(other, this)) {
                        return true;
                    }

                    // This is a lifted comparison on nullable longs: null equals only null, and
                    // null differs from 0.
                    if (Millis != other.Millis) {
                        return false;
                    }

                    return object.Equals(unknownFields, other.unknownFields);
                }

                public override int GetHashCode() {
                    int hash = 1;
                    if (millis.HasValue) {
                        hash ^= Millis.GetHashCode();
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
                    if (millis.HasValue) {
                        // A set Millis is written even when it is 0, because the guard is HasValue
                        // and not a non-zero test.
                        millisCodec.D(output, Millis);
                    }

                    if (unknownFields != null) {
                        unknownFields.O(output);
                    }
                }

                public int CalculateSize() {
                    int size = 0;
                    if (millis.HasValue) {
                        // This must test the same condition as WriteTo, so that the size matches
                        // the bytes written.
                        size += millisCodec.L(Millis);
                    }

                    if (unknownFields != null) {
                        size += unknownFields.t();
                    }

                    return size;
                }

                public void MergeFrom(Actions.Delay other) {
                    if (other == null) {
                        return;
                    }

                    if (other.millis.HasValue) {
                        // An incoming value replaces the current one unless it is zero and a value
                        // is already present. For example, current 500 merged with 0 stays 500,
                        // current null merged with 0 becomes 0, and current 500 merged with 7
                        // becomes 7.
                        if (!millis.HasValue || other.Millis != 0L) {
                            Millis = other.Millis;
                        }
                    }

                    unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
                }

                public void MergeFrom(CodedInput input) {
                    uint tag;
                    while ((tag = input.s()) != 0u) {
                        // Tag 10 is field 1 with the length-delimited wire type. Any other tag
                        // goes with the input to UnknownFieldSet.E.
                        if (tag != 10u) {
                            unknownFields = UnknownFieldSet.E(unknownFields, input);
                        } else {
                            System.Nullable<long> read = millisCodec.h(input);
                            // The same rule as the message merge applies: a decoded 0 does not
                            // replace a value that is already present.
                            if (!millis.HasValue || read != 0L) {
                                Millis = read;
                            }
                        }
                    }
                }

                static Delay() {
                    if (factory == null) {
                        factory = new System.Func<Actions.Delay>(CreateInstance);
                    }

                    parser = new MessageParser<Actions.Delay>(factory);
                    // The codec is bound to tag 10, the same tag the read loop matches.
                    millisCodec = FieldCodecs.v<long>(10u);
                }

                private static Actions.Delay CreateInstance() {
                    Actions.Delay result = new Actions.Delay();
                    return result;
                }
            }
        }
    }
}
