/*
 * Defines a sealed error type that passes its integer code and message unchanged to CodedMessage.
 */
namespace YouTubeAnalytics
{
	internal sealed class ErrorDetail : CodedMessage
	{
		public ErrorDetail(int code, string message)
			: base(code, message)
		{
		}
	}
}
