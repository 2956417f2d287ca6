/*
 * Passes a numeric code and message straight to the Eky base constructor.
 */
namespace by160I
{
	internal class CodedException : Eky
	{
		public CodedException(int code, string message) : base(code, message)
		{
		}
	}
}
