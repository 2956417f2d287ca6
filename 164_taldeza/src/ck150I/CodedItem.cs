/*
 * Sealed class whose constructor passes an integer code and text unchanged to lgC.
 */
namespace ck150I
{
	internal sealed class CodedItem : lgC
	{
		public CodedItem(int code, string text) : base(code, text)
		{
		}
	}
}
