/*
 * Error that can be built with no arguments, from a message alone, or from a code and a message.
 */
namespace App.Catalog
{
	internal class MessageError : ErrorBase
	{
		/// <summary>
		/// Uses ErrorBase's code-only constructor, with code zero.
		/// </summary>
		public MessageError() : base(0)
		{
		}

		public MessageError(int code, string message) : base(code, message)
		{
		}

		public MessageError(string message) : base(message)
		{
		}
	}
}
