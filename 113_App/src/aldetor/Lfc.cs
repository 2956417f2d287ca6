/*
 * Lfv subtype whose three constructors forward a code, a message, or both to Lfv.
 */
namespace aldetor
{
    internal class Lfc : Lfv
    {
        /// <summary>
        /// Passes code 0 to Lfv, with no message.
        /// </summary>
        public Lfc()
            : base(0)
        {
        }

        public Lfc(int code, string message)
            : base(code, message)
        {
        }

        public Lfc(string message)
            : base(message)
        {
        }
    }
}
