using BigQueryConnector;
using System.Security.Cryptography;
using System;

namespace BigQueryConnector
{
    /// <summary>
    /// Operation processor that performs SELECT, INSERT, DELETE and UPDATE operations.
    /// </summary>
    internal abstract class CloudRequestExecutor
    {
        /// <summary>
        /// The downstream HTTP client handler.
        /// </summary>
        protected internal RequestThreadPool threadPool;

        /// <summary>
        /// The listener.
        /// </summary>
        protected internal ILifecycle eventListener;

        /// <summary>
        /// The query object.
        /// </summary>
        protected internal BigQueryConnection configuration;

        /// <summary>
        /// Executes the operation.
        /// </summary>
        public abstract void DispatchPending();

        /// <summary>
        /// Executes the batch operation.
        /// </summary>
        public abstract void DispatchSingle();
        protected internal ConditionBatch<ByteBuffer> pendingRequests = new ConditionBatch<ByteBuffer>();
        protected internal bool useGzip = false;
        protected internal long inFlightCount = 0L;
        /// <summary>
        /// Initializes the class with the query object.
        /// </summary>
        /// <param name="query">The query object.</param>
        protected internal CloudRequestExecutor(BigQueryConnection query)
        {
            configuration = query;
        }

        /// <summary>
        /// Instantiates the appropriate implementation of the processor based on the query object.
        /// </summary>
        /// <param name="httpOutputHandler">The downstream HTTP handler.</param>
        /// <param name="queryObj">The query object.</param>
        /// <returns>The operation processor.</returns>
        public static CloudRequestExecutor Create(HttpHandlerFactory httpOutputHandler, BigQueryConnection queryObj)
        {
            CloudRequestExecutor result = new ThreadedRequestExecutor(httpOutputHandler, queryObj);
            return result;
        }

        /// <summary>
        /// Sets the abort listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        public void SetListener(ILifecycle listener)
        {
            eventListener = listener;
        }

        /// <summary>
        /// Adds the gathered data to be processed.
        /// </summary>
        /// <param name="data">A stream with the gathered data.</param>
        public virtual void Submit(StreamParameterValue data)
        {
            Enqueue(data, -1);
        }

        public virtual void Enqueue(StreamParameterValue data, int length)
        {
            bool unknownLength = length == -1;
            if (unknownLength)
            {
                pendingRequests.Add(useGzip ? ReadAllCompressed(data) : ReadAll(data));
            }
            else
            {
                pendingRequests.Add(useGzip ? this.ReadFixedCompressed(data, length) : ReadFixed(data, length));
            }
        }

        /// <summary>
        /// Closes the HTTP handler.
        /// </summary>
        public void Shutdown()
        {
            bool isNull = threadPool == null;
            if (!isNull)
            {
                threadPool.Close();
            }
        }

        /// <summary>
        /// Gathers data from a stream.
        /// </summary>
        /// <param name="stream">The stream containing the data.</param>
        /// <returns>A buffer with the gathered data.</returns>
        private ByteBuffer ReadAll(StreamParameterValue stream)
        {
            ByteBuffer result = null;
            byte[] temp = new byte[4096];
            try
            {
                int length;
                while ((length = stream.Read(temp)) != -1)
                {
                    if (result == null)
                    {
                        result = new ByteBuffer();
                    }
                    result.Write(temp, 0, length);
                }
            }
            catch (System.Exception th)
            {
                throw new BigQueryException("CloudClient", StringUtils.GetMessage(th), th);
            }
            return result;
        }
        private ByteBuffer ReadAllCompressed(StreamParameterValue stream)
        {
            CompressingSink sink = new CompressingSink(configuration.GetLogger());
            GzipCompressor compressor = new GzipCompressor((IBytesWriter)sink);
            compressor.SetLevel(4);
            compressor.SetStrategy(2);
            compressor.SetWriter(sink);
            byte[] temp = new byte[4096];
            try
            {
                int length;
                while ((length = stream.Read(temp)) != -1)
                {
                    compressor.Write(temp, 0, length);
                }
            }
            catch (System.Exception th)
            {
                throw new BigQueryException("CloudClient", StringUtils.GetMessage(th), th);
            }
            compressor.SetFinished(true);
            compressor.Close();
            ByteBuffer result = sink.GetBuffer();
            return result;
        }

        /// <summary>
        /// Gathers data from a stream with the total size known in advance.
        /// </summary>
        /// <param name="stream">The stream containing the data.</param>
        /// <param name="length">The total length of the data.</param>
        /// <returns>A buffer with the gathered data.</returns>
        private ByteBuffer ReadFixed(StreamParameterValue stream, int length)
        {
            ByteBuffer result = new ByteBuffer(length);
            int remaining = length;
            try
            {
                byte[] temp = new byte[4096];
                while (remaining > 0)
                {
                    if (remaining < 4096)
                    {
                        temp = new byte[remaining];
                        int read = stream.Read(temp);
                        result.Write(temp, 0, read);
                        remaining = 0;
                    }
                    else
                    {
                        stream.Read(temp);
                        result.Append(temp);
                        remaining -= 4096;
                    }
                }
            }
            catch (System.Exception th)
            {
                throw new BigQueryException("CloudClient", StringUtils.GetMessage(th), th);
            }
            return result;
        }
        private ByteBuffer ReadFixedCompressed(StreamParameterValue stream, int length)
        {
            CompressingSink sink = new CompressingSink(configuration.GetLogger());
            GzipCompressor compressor = new GzipCompressor((IBytesWriter)sink);
            compressor.SetLevel(4);
            compressor.SetStrategy(2);
            compressor.SetWriter(sink);
            int remaining = length;
            try
            {
                byte[] temp = new byte[4096];
                while (remaining > 0)
                {
                    if (remaining < 4096)
                    {
                        temp = new byte[remaining];
                        int read = stream.Read(temp);
                        compressor.Write(temp, 0, read);
                        remaining = 0;
                    }
                    else
                    {
                        stream.Read(temp);
                        compressor.WriteAll(temp);
                        remaining -= 4096;
                    }
                }
            }
            catch (System.Exception th)
            {
                throw new BigQueryException("CloudClient", StringUtils.GetMessage(th), th);
            }
            compressor.SetFinished(true);
            compressor.Close();
            ByteBuffer result = sink.GetBuffer();
            return result;
        }

        /// <summary>
        /// Adds an operation to the downstream HTTP handler.
        /// </summary>
        /// <param name="operation">The operation to add.</param>
        protected internal void Dispatch(IMessageSource operation)
        {
            threadPool.Enqueue(operation);
            System.Threading.Interlocked.Increment(ref inFlightCount);
        }
    }
}
