using BigQueryConnector;
using System;

namespace BigQueryConnector
{
    /// <summary>
    /// Operation processor that performs SELECT, INSERT, DELETE and UPDATE operations.
    /// </summary>
    internal sealed class ThreadedRequestExecutor : CloudRequestExecutor, IErrorReporter
    {
        /// <summary>
        /// The HTTP factory.
        /// </summary>
        private HttpHandlerFactory factory;

        /// <summary>
        /// Initializes the class with the query object.
        /// </summary>
        /// <param name="httpOutputHandler">The HTTP handler.</param>
        /// <param name="queryObj">The query object.</param>
        protected internal ThreadedRequestExecutor(HttpHandlerFactory httpOutputHandler, BigQueryConnection queryObj) : base(queryObj)
        {
            int maxThreads = StringUtils.ToInt(queryObj.GetProperty("MaxThreads"), 5);
            threadPool = new RequestThreadPool(this, maxThreads);
            factory = httpOutputHandler;
        }

        /// <summary>
        /// Executes the operation.
        /// </summary>
        public override void DispatchPending()
        {
            using (SetCursor<ByteBuffer> cursor = pendingRequests.GetCursor())
            {
                while (cursor.MoveNext())
                {
                    ByteBuffer temp = cursor.Current;
                    Dispatch(new UploadOperation(temp, factory, configuration));
                }
            }
            pendingRequests.Clear();
        }

        /// <summary>
        /// Executes the batch operation.
        /// </summary>
        public override void DispatchSingle()
        {
            Dispatch(new BatchOperation(factory, configuration));
        }

        /// <summary>
        /// Handles write completion event on the HTTP handler.
        /// </summary>
        /// <param name="handler">The HTTP handler.</param>
        public void OnSessionStarted(HttpHandler handler)
        {
        }

        /// <summary>
        /// Handles read completion event on the HTTP handler.
        /// </summary>
        /// <param name="handler">The HTTP handler.</param>
        public void OnSessionEnded(HttpHandler handler)
        {
        }

        /// <summary>
        /// Handles operation set completion event on the HTTP handler.
        /// </summary>
        /// <param name="handler">The HTTP handler.</param>
        public void OnSessionIdle(HttpHandler handler)
        {
        }

        /// <summary>
        /// Handles write completion event on the HTTP handler.
        /// </summary>
        /// <param name="handler">The HTTP handler.</param>
        /// <param name="op">The operation.</param>
        public void OnItemStarted(HttpHandler handler, IMessageSource op)
        {
            bool skip = eventListener == null;
            if (!skip)
            {
                skip = !(op is RetryingRequestHandler);
                if (!skip)
                {
                    eventListener.OnBegin();
                }
                else
                {
                    skip = !(op is SingleAttemptRequestHandler);
                    if (!skip)
                    {
                        eventListener.OnProgress();
                    }
                }
            }
        }

        /// <summary>
        /// Handles read completion event on the HTTP handler.
        /// </summary>
        /// <param name="handler">The HTTP handler.</param>
        /// <param name="op">The operation.</param>
        public void OnItemCompleted(HttpHandler handler, IMessageSource op)
        {
            System.Threading.Interlocked.Decrement(ref inFlightCount);
            bool skip = eventListener == null;
            if (!skip)
            {
                skip = !(op is RetryingRequestHandler);
                if (!skip)
                {
                    eventListener.SignalCompletion();
                }
                else
                {
                    skip = !(op is SingleAttemptRequestHandler);
                    if (!skip)
                    {
                        eventListener.MarkCancelled();
                    }
                }
            }
        }

        /// <summary>
        /// Handles error event on the HTTP handler.
        /// </summary>
        /// <param name="httpOutputHandler">The HTTP handler.</param>
        /// <param name="op">The operation.</param>
        /// <param name="error">The error.</param>
        public void OnItemFailed(HttpHandler httpOutputHandler, IMessageSource op, System.Exception error)
        {
            bool skip = eventListener == null;
            if (!skip)
            {
                skip = !(op is RetryingRequestHandler);
                if (!skip)
                {
                    eventListener.SetFailure(error);
                }
                else
                {
                    skip = !(op is SingleAttemptRequestHandler);
                    if (!skip)
                    {
                        eventListener.SetError(error);
                    }
                }
            }
        }
    }
}
