/*
 * Pairs a string key with an xwD value by passing both to xOx.
 */
namespace cmo220L
{
	internal sealed class StringResourceEntry : xOx
	{
		public StringResourceEntry(string key, xwD value) : base(key, value)
		{
		}
	}
}
