/*
 * Opens a path, writes text or lines to it, and closes it.
 */
namespace BigQueryConnector
{
    internal interface IStreamCloser
    {
        void Open(string path);
        void Close();
        void Write(string text);
        void WriteLine(string text);
    }
}
