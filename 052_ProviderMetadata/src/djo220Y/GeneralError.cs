/*
 * Builds GGV-derived errors by forwarding to base constructors in three ways: 0 alone, a code with
 * a message, or a message alone.
 */
using System.Windows.Forms;

namespace djo220Y
{
	internal class GeneralError : GGV
	{
		internal static int[] codes;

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
