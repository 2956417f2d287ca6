/*
 * Builds a yda from code zero, a code with a message, or a message alone.
 */
namespace cco150I
{
	internal class CodeMessageValue : yda
	{
		public CodeMessageValue() : base(0)
		{
		}

		public CodeMessageValue(int code, string message) : base(code, message)
		{
		}

		public CodeMessageValue(string message) : base(message)
		{
		}
	}
}
