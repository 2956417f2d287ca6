/*
 * Exception type that passes a function name and message to ProviderException.
 */
namespace DataProviderSettings
{
	internal sealed class MetadataException : ProviderException
	{
		public MetadataException(string functionName, string error) : base(functionName, error)
		{
		}
	}
}
