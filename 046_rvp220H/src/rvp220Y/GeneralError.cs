/*
 * Subclass of LVQ whose constructors pass a code, a message, or both to LVQ.
 */
using System.Web;

namespace rvp220Y
{
	internal class GeneralError : LVQ
	{
		/// <summary>
		/// Passes only 0 to the base.
		/// </summary>
		public GeneralError() : base(0)
		{
		}

		public GeneralError(int code, string message) : base(code, message)
		{
		}

		public GeneralError(string message) : base(message)
		{
		}
	}
}
