/*
 * Exception subtype offering three ways to build a CodedException.
 */
namespace ErrorHandling
{
    internal class GeneralCodedException : CodedException
    {
        /// <summary>
        /// The parameterless form passes code 0 to the base.
        /// </summary>
        public GeneralCodedException() : base(0)
        {
        }

        public GeneralCodedException(int code, string message) : base(code, message)
        {
        }

        public GeneralCodedException(string message) : base(message)
        {
        }
    }
}
