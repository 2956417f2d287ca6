/*
 * Exception type derived from gMY, constructed only with a numeric code and message.
 */
namespace deo150k
{
	internal class ProviderException : gMY
	{
		public ProviderException(int code, string message) : base(code, message) {}
	}
}
