/*
 * Public tracing contract where each call starts with a level and a category. Text, byte and
 * format traces each come in a short form and a form with extra detail and source strings. Byte
 * traces also have forms with an offset and count for a slice, and exceptions have their own call.
 */
namespace DataProviderSettings {
    public interface ITraceSink {
        void Trace(int level, string category, string message);
        void Trace(int level, string category, string message, string detail, string source);
        void TraceBytes(int level, string category, byte[] data);
        void TraceBytes(int level, string category, byte[] data, string detail, string source);
        void TraceBytes(int level, string category, byte[] data, int offset, int count);
        void TraceBytes(int level, string category, byte[] data, int offset, int count, string detail, string source);
        void TraceFormat(int level, string category, string format, string[] args);
        void TraceFormat(int level, string category, string format, string[] args, string detail, string source);
        void TraceException(int level, string category, System.Exception error);
    }
}
