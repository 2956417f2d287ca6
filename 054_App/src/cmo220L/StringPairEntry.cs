/*
 * Holds two strings by passing both, in order and unchanged, to its base constructor.
 */
namespace cmo220L
{
	internal sealed class StringPairEntry : thu
	{
		public StringPairEntry(string first, string second) : base(first, second)
		{
		}
	}
}
