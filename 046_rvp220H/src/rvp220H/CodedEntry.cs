/*
 * Sealed subclass that hands an integer code and text straight to its base constructor.
 */
namespace rvp220H
{
	internal sealed class CodedEntry : to
	{
		public CodedEntry(int code, string text) : base(code, text)
		{
		}
	}
}
