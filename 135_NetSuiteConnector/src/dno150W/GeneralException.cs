/*
 * Subclass of CWi whose three constructors forward a code, a message, or both unchanged to the
 * base constructor.
 */
namespace dno150W
{
    internal class GeneralException : CWi
    {
        /// <summary>
        /// The parameterless form passes a code of 0 to the base.
        /// </summary>
        public GeneralException() : base(0)
        {
        }

        public GeneralException(int code, string message) : base(code, message)
        {
        }

        public GeneralException(string message) : base(message)
        {
        }
    }
}
