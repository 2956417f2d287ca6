/*
 * Defines an alert whose three constructors each pass their arguments straight to a matching hhp
 * constructor.
 */
namespace QueryEngine
{
    internal class DefaultAlert : hhp
    {
        /// <summary>
        /// Builds the alert with code zero and no message.
        /// </summary>
        public DefaultAlert() : base(0)
        {
        }

        public DefaultAlert(int code, string message) : base(code, message)
        {
        }

        public DefaultAlert(string message) : base(message)
        {
        }
    }
}
