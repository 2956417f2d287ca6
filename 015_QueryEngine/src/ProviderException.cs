/*
 * Connection error that carries only a message, with an empty first base argument.
 */
namespace QueryEngine
{
	internal class ProviderException : ConnectionException
	{
		public ProviderException(string s) : base("", s)
		{
		}
	}
}
