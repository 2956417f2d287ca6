/*
 * Wraps a response frame header and ignores its body.
 */
namespace rcp220p 
{
	internal sealed class FgF : Fhj
	{
		public FgF(FNX header, FPz body) : base(header)
		{
		}
	}
}
