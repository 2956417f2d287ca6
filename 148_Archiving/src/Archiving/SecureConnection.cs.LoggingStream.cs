/*
 * Wraps an IDataStream so every write is first reported to an ILogSink as incoming data. The write
 * is then passed on unchanged, and the inner stream's result is returned.
 */
namespace Archiving {
    internal sealed class LoggingStream : IDataStream {
        private IDataStream inner;
        private ILogSink sink;
        public LoggingStream(IDataStream inner, ILogSink sink) {
            this.inner = inner;
            this.sink = sink;
        }
        public bool Write(byte[] buf, int offset, int length) {
            this.sink.LogDataIn(buf, offset, length);
            bool result = this.inner.Write(buf, offset, length);
            return result;
        }
    }
}
