/*
 * Forwards every write to sink with the same arguments, so this sink adds no buffering, filtering
 * or formatting of its own; output lands wherever sink points. sink must be set before the first
 * write.
 */
namespace ConnectionProperties {
    internal sealed class MessageForwarder : MessageSinkBase {
        protected internal override void WriteMessage(string name, int code, string text) {
            sink.WriteMessage(name, code, text);
        }

        protected internal override void WriteStatus(string name, int code, bool[] accept) {
            sink.WriteStatus(name, code, accept);
        }

        protected internal override void WriteBinary(string name, byte[] data, bool last) {
            sink.WriteBinary(name, data, last);
        }

        protected internal override void WriteHeader(string name, int code, string text) {
            sink.WriteHeader(name, code, text);
        }

        protected internal override void WriteTrailer(string name, int code, string text) {
            sink.WriteTrailer(name, code, text);
        }

        /// <summary>
        /// Flush applies only to the named target, which is passed to sink unchanged.
        /// </summary>
        public override void Flush(string name) {
            sink.Flush(name);
        }

        /// <summary>
        /// The accept array is handed on as the same reference, so any flag the sink sets in it is
        /// visible to the caller.
        /// </summary>
        public override void WriteFrame(object source, byte[] data, string name, string type, string text, bool[] accept) {
            sink.WriteFrame(source, data, name, type, text, accept);
        }

        public override void WriteEvent(object source, string text) {
            sink.WriteEvent(source, text);
        }

        public override void WriteDetails(object source, string name, string text, int[] codes, string[] names, string[] values,
            string[] descriptions) {
            sink.WriteDetails(source, name, text, codes, names, values, descriptions);
        }
    }
}
