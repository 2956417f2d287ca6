/*
 * Error type with three constructors, each forwarding its arguments unchanged to gee.
 */
namespace dds150K
{
	internal class ProviderError : gee
	{
		/// <summary>
		/// The parameterless form supplies zero as the base's integer argument.
		/// </summary>
		public ProviderError() : base(0)
		{
		}
		public ProviderError(int a, string b) : base(a, b)
		{
		}
		public ProviderError(string a) : base(a)
		{
		}
	}
}
