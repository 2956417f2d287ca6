/*
 * Common state for readers over one entry of a metadata vector: the entry's absolute position, the
 * byte array that holds it, and the metadata version that decides where the entry's values sit.
 */
namespace DataProviders
{
    /// <summary>
    /// base class of NumericVector
    /// </summary>
    internal class BufferSlice
    {
        /// <summary>
        /// offset
        /// </summary>
        protected internal int tableOffset;

        /// <summary>
        /// buffer
        /// </summary>
        protected internal byte[] buffer;

        /// <summary>
        /// version
        /// </summary>
        protected internal int version;

        /// <summary>
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        public BufferSlice(int a, byte[] b, int c)
        {
            this.tableOffset = a;
            this.buffer = b;
            this.version = c;
        }

        /// <summary>
        /// clear buffer
        /// </summary>
        public void Release()
        {
            // After this call, subclass readers would dereference a null array, so no read may
            // follow Release.
            this.buffer = null;
        }
    }
}
