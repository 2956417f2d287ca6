/*
 * Passes an integer code and a message unchanged to the GGV base constructor.
 */
using System.Windows.Forms;

namespace djo220Y
{
	internal class CodedError : GGV
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
