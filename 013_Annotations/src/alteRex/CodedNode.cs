/*
 * Defines an XJU subclass constructed only from an integer code and text.
 */
namespace alteRex
{
	internal class CodedNode : XJU
	{
		public CodedNode(int code, string text) : base(code, text)
		{
		}
	}
}
