/*
 * Error type whose one constructor passes its integer and string straight to gee.
 */
namespace dds150K
{
	internal class ProviderCodedError : gee
	{
		public ProviderCodedError(int a, string b) : base(a, b)
		{
		}
	}
}
