/*
 * Forwards each transport callback to the matching method on the owning request, then most
 * callbacks call CheckDeadline. Once Clock.r() reaches the deadline set by SetDeadline,
 * CheckDeadline releases the request. A deadline of -1 disables this. The finished flag is never
 * reset, so Release runs at most once per instance. SendHeader, RecordMessage, HandleSslData and
 * WriteTriple never check the deadline, and OnStep checks it only for code 0.
 */
namespace DataProvider
{
    /// <summary>
    /// Forwards transport events to a request and releases the request once its deadline has passed.
    /// </summary>
    internal class ThrottledResponse : IResponseListener, IEventWriter
    {
        /// <summary>
        /// The request receiving the events.
        /// </summary>
        private HttpRequest request;

        /// <summary>
        /// The deadline in milliseconds, -1 for none.
        /// </summary>
        private long deadline = -1;

        /// <summary>
        /// If the request was released because the deadline passed.
        /// </summary>
        private bool finished = false;

        /// <summary>
        /// Every callback dereferences the stored owner.
        /// </summary>
        public ThrottledResponse(HttpRequest owner)
        {
            request = owner;
        }

        /// <summary>
        /// The time is compared with Clock.r(), so it must use the same clock. Setting it after
        /// finished is true has no effect.
        /// </summary>
        public void SetDeadline(long time)
        {
            deadline = time;
        }

        public bool IsFinished()
        {
            bool result = finished;
            return result;
        }

        /// <summary>
        /// Releases the request when the deadline has passed.
        /// </summary>
        private void CheckDeadline()
        {
            bool active = deadline != -1 && !finished;
            if (!active)
            {
                return;
            }
            // The deadline has passed once Clock.r() reaches it: with a deadline of 5000, a clock
            // of 4999 stays active and 5000 releases the request.
            active = Clock.r() < deadline;
            if (!active)
            {
                finished = true;
                request.Release();
            }
        }

        public void WriteNumbered(int code, string text)
        {
            // The event is forwarded before the check, so the event that crosses the deadline
            // still reaches the request.
            request.NotifyStatus(code, text);
            CheckDeadline();
        }

        public void WriteText(string text, int code, string detail)
        {
            request.NotifyMessage(text, code, detail);
            CheckDeadline();
        }

        /// <summary>
        /// No deadline check here, so this callback alone never releases the request.
        /// </summary>
        public void SendHeader(int code, string text)
        {
            request.NotifyLog(code, text);
        }

        public void RecordMessage(int code, string text)
        {
            request.NotifyFailure(code, text);
        }

        public void OnStatusUpdate(string name, string value)
        {
            request.NotifyHeaderReceived(name, value);
            CheckDeadline();
        }

        public void SetFlags(string location, bool[] flags)
        {
            request.NotifyRedirect(location, flags);
            CheckDeadline();
        }

        public void WriteHeader(string name, string value, string expires, string domain, string path, bool secure)
        {
            request.NotifyCookie(name, value, expires, domain, path, secure);
            CheckDeadline();
        }

        public void WriteEncoded(string text, int code, string detail)
        {
            request.NotifyResponse(text, code, detail);
            CheckDeadline();
        }

        public void OnProgress(int count)
        {
            request.NotifyRetry(count);
            CheckDeadline();
        }

        public void OnStep(int code)
        {
            request.NotifyComplete(code);
            // A nonzero code skips the check, so only a zero-code step can release the request
            // here.
            bool failed = !(code == 0);
            if (!failed)
            {
                CheckDeadline();
            }
        }

        public void OnData(int direction, long position, int length, byte[] data)
        {
            request.NotifyData(direction, position, length, data);
            CheckDeadline();
        }

        public void LogConnectionMessage(string location)
        {
            request.NotifyLocation(location);
            CheckDeadline();
        }

        /// <summary>
        /// The same accept array reference is passed on, and no deadline check follows.
        /// </summary>
        public void HandleSslData(byte[] data, string subject, string issuer, string status, bool[] accept)
        {
            request.NotifyPayload(data, subject, issuer, status, accept);
        }

        /// <summary>
        /// No deadline check, like SendHeader and RecordMessage.
        /// </summary>
        public void WriteTriple(int code, string scheme, string text)
        {
            request.LogAuthEvent(code, scheme, text);
        }
    }
}
