/*
 * Exception that carries an error code and a details string alongside the message; P, u and T read
 * them back, and Q replaces the details.
 */
namespace elremex
{
	/// <summary>
	/// Base error that carries an error code and a detailed description.
	/// </summary>
	internal class CodedException : System.Exception
	{
		private string errorCode;
		private string details;

		public CodedException(string code, string message) : base(message)
		{
			errorCode = code;
			// Default details read "code -- message", with a null code shown as empty, e.g.
			// "rsb:item -- This item cannot be modified."
			details = (code == null ? "" : code) + " -- " + message;
		}

		public CodedException(string code, string message, System.Exception inner) : base(message, inner)
		{
			errorCode = code;
			details = (code == null ? "" : code) + " -- " + message;
		}

		public CodedException(string code, string message, string detail) : base(message)
		{
			errorCode = code;
			details = detail;
		}

		public string u()
		{
			return Message;
		}

		public string T()
		{
			return details;
		}

		public void Q(string detail)
		{
			details = detail;
		}

		public string P()
		{
			return errorCode;
		}
	}
}
