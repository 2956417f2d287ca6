/*
 * Forwards a code and message unchanged to the yda base constructor.
 */
namespace cco150I
{
	internal class CodeMessageItem : yda
	{
		public CodeMessageItem(int code, string message) : base(code, message)
		{
		}
	}
}
