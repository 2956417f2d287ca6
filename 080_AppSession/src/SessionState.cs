/*
 * Sealed ConnectionError subclass carrying a numeric code and message.
 */
namespace App.Session
{
    internal sealed class SessionState : ConnectionError
    {
        /// <summary>
        /// Passes both values unchanged to the base constructor.
        /// </summary>
        public SessionState(int code, string message)
            : base(code, message)
        {
        }
    }
}
