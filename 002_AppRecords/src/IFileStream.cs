using System.IO;

namespace App.Records
{
    /// <summary>
    /// A file opened by the file service.
    /// </summary>
    internal class IFileStream
    {
        internal Stream stream;

        internal IFileStream()
        {
        }

        internal IFileStream(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Reads into the buffer; returns the count read, or -1 at the end of the file.
        /// </summary>
        public int Pi(byte[] buffer)
        {
            int count = stream.Read(buffer, 0, buffer.Length);
            return count == 0 ? -1 : count;
        }

        public void PN(byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        public void xg()
        {
            stream.Close();
        }
    }
}
