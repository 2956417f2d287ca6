/*
 * Keeps one request's settings: four flags, two integer limits and three text values, each behind
 * a get and set method pair. Each text value lives in a TextBuffer created once with the instance
 * and then reused. Setters pass strings to dRo and getters return what y gives. Reset restores
 * every starting value, and CreateSnapshot makes a shallow copy.
 */
namespace Archiving
{
    internal sealed class RequestOptions
    {
        private bool isOpen;
        private bool isSecure;
        private bool isCompressed;
        private bool isCached;
        private int maxRetries;
        private int timeoutSeconds;
        /// <summary>
        /// Field initializers run before the constructor body, so the buffers already exist when
        /// Reset calls D on them.
        /// </summary>
        private TextBuffer hostText = new TextBuffer();
        private TextBuffer routeText = new TextBuffer();
        private TextBuffer tokenText = new TextBuffer();
        /// <summary>
        /// Construction goes through Reset, so a new instance and a reset one start from the same
        /// values.
        /// </summary>
        public RequestOptions()
        {
            Reset();
        }
        /// <summary>
        /// Flags go to false and both counts to 0, then D is called on each of the three buffers;
        /// the buffer objects are kept, not replaced.
        /// </summary>
        public void Reset()
        {
            this.isOpen = false;
            isSecure = false;
            this.isCompressed = false;
            isCached = false;
            maxRetries = 0;
            timeoutSeconds = 0;
            this.hostText.D();
            this.routeText.D();
            tokenText.D();
        }
        public string GetHostText()
        {
            string result = this.hostText.y();
            return result;
        }
        public void SetHostText(string value)
        {
            this.hostText.dRo(value);
        }
        public bool GetIsOpen()
        {
            bool result = this.isOpen;
            return result;
        }
        public void SetIsOpen(bool value)
        {
            this.isOpen = value;
        }
        public bool GetIsSecure()
        {
            bool result = isSecure;
            return result;
        }
        public void SetIsSecure(bool value)
        {
            isSecure = value;
        }
        public bool GetIsCompressed()
        {
            bool result = this.isCompressed;
            return result;
        }
        public void SetIsCompressed(bool value)
        {
            this.isCompressed = value;
        }
        public bool GetIsCached()
        {
            bool result = isCached;
            return result;
        }
        public void SetIsCached(bool value)
        {
            isCached = value;
        }
        public int GetMaxRetries()
        {
            int result = maxRetries;
            return result;
        }
        /// <summary>
        /// There is no range check, so zero, negative or very large values are stored as given.
        /// </summary>
        public void SetMaxRetries(int value)
        {
            maxRetries = value;
        }
        public string GetRouteText()
        {
            string result = this.routeText.y();
            return result;
        }
        public void SetRouteText(string value)
        {
            this.routeText.dRo(value);
        }
        public string GetTokenText()
        {
            string result = tokenText.y();
            return result;
        }
        public void SetTokenText(string value)
        {
            tokenText.dRo(value);
        }
        public int GetTimeoutSeconds()
        {
            int result = timeoutSeconds;
            return result;
        }
        /// <summary>
        /// Stored without any check, like the retry limit.
        /// </summary>
        public void SetTimeoutSeconds(int value)
        {
            timeoutSeconds = value;
        }
        /// <summary>
        /// MemberwiseClone copies the bool and int fields by value but copies only the references
        /// to the three TextBuffer objects, so the snapshot and this instance share buffers. The
        /// result is typed object and must be cast back.
        /// </summary>
        public object CreateSnapshot()
        {
            object result = MemberwiseClone();
            return result;
        }
    }
}
