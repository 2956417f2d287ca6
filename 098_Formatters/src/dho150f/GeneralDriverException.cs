/*
 * Exception whose constructors forward a code, a message, or both to vWR.
 */
namespace dho150f
{
	internal class GeneralDriverException : vWR
	{
		/// <summary>
		/// Supplies code 0 and no message.
		/// </summary>
		public GeneralDriverException() : base(0)
		{
		}

		public GeneralDriverException(int code, string message) : base(code, message)
		{
		}

		public GeneralDriverException(string message) : base(message)
		{
		}
	}
}
