/*
 * Adapts a session's callbacks to an IConnectionHandler. Each override, from errors and events to
 * data, acknowledgements and messages, is passed unchanged to the handler taken from the owner at
 * construction. When the owner does not implement that interface, every callback does nothing: the
 * session still runs, but its reports go nowhere.
 */
namespace ConnectionProperties {
    internal sealed class ForwardingConnectionHandler : SessionBase {
        /// <summary>
        /// Set only in the constructor, so it stays null for the object's whole life if the owner
        /// is not a handler.
        /// </summary>
        private IConnectionHandler handler;

        /// <summary>
        /// The third base argument is null here, whereas ServerConnection passes its
        /// ConnectionRouter in that position.
        /// </summary>
        public ForwardingConnectionHandler(object owner, object state) : base(owner, state, null) {
            if (owner is IConnectionHandler) {
                handler = (IConnectionHandler) owner;
            }
        }

        public override void OnError(int code, string message) {
            if (handler != null) {
                handler.OnError(code, message);
            }
        }

        public override void OnEvent(string name, int code, string message) {
            if (handler != null) {
                handler.OnEvent(name, code, message);
            }
        }

        public override void OnWarning(int code, string message) {
            if (handler != null) {
                handler.OnWarning(code, message);
            }
        }

        public override void OnInfo(int code, string message) {
            if (handler != null) {
                handler.OnInfo(code, message);
            }
        }

        public override void OnDetail(int code, string name, string message) {
            if (handler != null) {
                handler.OnDetail(code, name, message);
            }
        }

        public override void OnWindowUpdate(long size) {
            if (handler != null) {
                handler.OnWindowUpdate(size);
            }
        }

        public override void OnSent(long count) {
            if (handler != null) {
                handler.OnSent(count);
            }
        }

        /// <summary>
        /// Offset and length are passed on with the array, so the handler must read only that slice
        /// of it.
        /// </summary>
        public override void OnData(long streamId, byte[] data, int offset, int length) {
            if (handler != null) {
                handler.OnData(streamId, data, offset, length);
            }
        }

        public override void OnAck(long count) {
            if (handler != null) {
                handler.OnAck(count);
            }
        }

        public override void OnText(string text) {
            if (handler != null) {
                handler.OnText(text);
            }
        }

        public override void OnMessage(byte[] data, string name, string type, string text, bool[] accept) {
            if (handler != null) {
                handler.OnMessage(data, name, type, text, accept);
            }
        }
    }
}
