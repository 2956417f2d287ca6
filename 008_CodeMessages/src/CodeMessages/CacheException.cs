using System;
namespace CodeMessages
{
    ///
    /// <summary>
    /// Exception raised by the caching logic
    /// </summary>
    ///
    internal class CacheException:System.Exception
    {
        ///
        /// <summary>
        /// Name of the component that raised the error
        /// </summary>
        ///
        private string cacheName ;
        ///
        /// <summary>
        /// Detail message
        /// </summary>
        ///
        private string fullMessage;
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="cacheName">
        /// Name of the component that raised the error
        /// </param>
        /// <param name="detail">
        /// Detail message
        /// </param>
        ///
        public CacheException(string cacheName,string detail):base(detail)
        {
            this.cacheName =cacheName;
            // A null cache name becomes empty text, which gives " -- detail".
            this.fullMessage = (((cacheName==null)?("") : cacheName)) + " -- "+detail;
        }
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="cacheName">
        /// Name of the component that raised the error
        /// </param>
        /// <param name="detail">
        /// Detail message
        /// </param>
        /// <param name="innerException">
        /// Inner exception
        /// </param>
        ///
        public CacheException(string cacheName,string detail,System.Exception innerException):base(detail,innerException)
        {
            this.cacheName =cacheName;
            this.fullMessage = (((cacheName==null)?(""):cacheName))+" -- "+detail;
        }
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="cacheName">
        /// Name of the component that raised the error
        /// </param>
        /// <param name="detail">
        /// Message string
        /// </param>
        /// <param name="message">
        /// Full detail message
        /// </param>
        ///
        public CacheException(string cacheName,string detail,string message):base(detail)
        {
            this.cacheName =cacheName;
            // This overload stores message as the full message without adding the name prefix.
            this.fullMessage = message;
        }
        ///
        ///<summary>
        /// Get the message string for our error report
        ///</summary>
        ///
        /// <returns>
        /// string
        /// </returns>
        ///
        public string GetBaseMessage()
        {
            // Returns only the detail passed to the base exception, without the cache name.
            return Message;
        }
        ///
        ///<summary>
        /// Get the detail string for our error report
        ///</summary>
        ///
        /// <returns>
        /// string
        /// </returns>
        ///
        public string GetFullMessage()
        {
            return this.fullMessage;
        }
        ///
        ///<summary>
        /// Replace our detail message
        ///</summary>
        ///
        /// <param name="message">
        /// New detail message
        /// </param>
        ///
        public void SetFullMessage(string message)
        {
            this.fullMessage=message;
        }
        ///
        ///<summary>
        /// Get the name of the component that raised the error
        ///</summary>
        ///
        /// <returns>
        /// string
        /// </returns>
        ///
        public string GetCacheName()
        {
            return cacheName;
        }
    }
}
