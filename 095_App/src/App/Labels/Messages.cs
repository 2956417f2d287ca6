/*
 * Defines two MessageBase subclasses whose constructors only forward their arguments to
 * MessageBase constructors and add no state of their own.
 */
namespace App.Labels {
    internal class TaggedMessage : MessageBase {
        public TaggedMessage(int code, string text) : base(code, text) {
        }
    }

    internal class SimpleMessage : MessageBase {
        /// <summary>
        /// Forwards the literal 0 to a one-argument base constructor.
        /// </summary>
        public SimpleMessage() : base(0) {
        }

        public SimpleMessage(int code, string text) : base(code, text) {
        }

        public SimpleMessage(string text) : base(text) {
        }
    }
}
