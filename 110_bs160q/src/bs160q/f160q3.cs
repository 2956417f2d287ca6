/*
 * Declares two driver exception types deriving from LmF; each constructor hands its arguments to
 * an LmF constructor.
 */
namespace bs160q
{
	internal class CodedDriverException : LmF
	{
		public CodedDriverException(int code, string message)
			: base(code, message)
		{
		}
	}
    internal class GeneralDriverException : LmF
    {
        /// <summary>
        /// With no arguments, LmF's single-integer constructor receives 0.
        /// </summary>
        public GeneralDriverException() : base(0) { }
        public GeneralDriverException(int code, string message) : base(code, message) { }
        public GeneralDriverException(string message) : base(message) { }
    }
}
