using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Creates the input/output storages for streams and files.
    /// </summary>
    internal class WMX
    {
        /* @category constructors */
        /// <summary>
        /// Inits a blob stream.
        /// </summary>
        /// <param name="result">Response object containing data.</param>
        /// <param name="inputStreamAsBlob">True if the blob should be the input stream.</param>
        /// <param name="limit">Limit on how much blob buffer can grow to.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public static WMT g(Object result, bool inputStreamAsBlob, int limit)
        {
            // Picks the storage for a response body: a write-through stream storage, or a read
            // storage over the stream.
            WMT blobIn;
            if (inputStreamAsBlob)
            {
                // For MEMORY_INPUT_STREAM, r() wraps a stream result in a writer storage; for any
                // other result it returns null.
                blobIn = r(result, WMA.MEMORY_INPUT_STREAM);
            }
            else
            {
                // The limit is passed to c(), but c() builds the reader over the stream without
                // it, so the reader uses int.MaxValue.
                blobIn = c(result, WMA.MEMEORY_LIMITED, limit);
            }

            return blobIn;

        }

        /// <summary>
        /// Inits a blob stream with Memory Limited.
        /// </summary>
        /// <param name="result">Response Object.</param>
        /// <param name="bufferType">Provide what buffer type.</param>
        /// <param name="limit">int Limit.</param>
        /// <returns>Returns WMT object.</returns>
        public static WMT c(Object result, WMA bufferType, int limit)
        {

            // Null and non-stream results both give null, so callers must check for null.
            if (result == null)
            {
                return null;
            }

            if (!(result is System.IO.Stream))
            {
                return null;
            }

            // Only MEMEORY_LIMITED is handled; any other type returns null even for a valid
            // stream.
            if (bufferType == WMA.MEMEORY_LIMITED)
            {
                return new WMP((System.IO.Stream)result);
            }

            return null;
        }

        /// <summary>
        /// Inits a blob stream responsible for buffering.
        /// </summary>
        /// <param name="result">Response object containing data.</param>
        /// <param name="bufferType">DB type indicator for blob.</param>
        /// <returns>The blob, or null if none applies.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public static WMT r(Object result, WMA bufferType)
        {
            // A stream result with MEMORY_INPUT_STREAM gets a writer over that stream.
            if (result != null)
            {
                if (result is System.IO.Stream)
                {
                    if (bufferType == (WMA.MEMORY_INPUT_STREAM))
                    {
                        return new WMq((System.IO.Stream)result);
                    }
                }
            }

            // MEMORY gives a fresh in-memory buffer even when the result is null or not a stream.
            if (bufferType == WMA.MEMORY)
            {
                return new WMR();
            }

            // Any other combination returns null.
            return null;
        }

        /// <summary>
        /// Return a blob which has the data stored for the given file name.
        /// </summary>
        /// <param name="fileName">Name of the file to create blob for.</param>
        /// <param name="isWrite">Is a write blob or not.</param>
        /// <returns>Returns WMT object.</returns>
        public static WMT l(string fileName, bool isWrite)
        {
            // Reads open the file shared for reading; writes open it for appending, so existing
            // content is kept.
            if (!isWrite)
            {
                return new WMP(fileName);
            }
            else
            {
                return new WMq(fileName);
            }

        }

        /// <summary>
        /// Create a blob from a file. The end of the blob is defined by the length of the file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="isWrite">If true, opens in write mode.</param>
        /// <param name="limit">Limit for the read blob.</param>
        /// <returns>Returns WMT object.</returns>
        public static WMT k(string fileName, bool isWrite, int limit)
        {
            // The limit only applies to the read storage; the write storage has none.
            if (!isWrite)
            {
                return new WMP(fileName, limit);
            }
            else
            {
                return new WMq(fileName);
            }
        }
    }
}
