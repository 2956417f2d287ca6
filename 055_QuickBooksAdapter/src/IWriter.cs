/*
 * Structured writer with attributes, elements, start and end tags, text and raw bytes, indentation
 * and a level-tagged Write. It also has an open test, a position, a flush switch, Close, and
 * ReadAll, which returns a string.
 */
namespace QuickBooksAdapter {
    interface IWriter {
        void WriteAttribute(string name, string value);
        void WriteElement(string name, string value);
        void Close();
        void Write(int level, string text);
        bool IsOpen();
        void Indent(int level);
        int Position();
        void WriteStart(string name);
        void WriteEnd(string name);
        void WriteText(string text);
        void WriteBytes(byte[] buffer, int offset, int count);
        void SetFlush(bool flush);
        string ReadAll();
    }
}
