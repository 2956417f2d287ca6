/*
 * Renames a LOCATE call with two or three arguments to CHARINDEX, passing the same argument list
 * in the same order and keeping node.l(); other counts are returned unchanged.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUe : pUp
	{
		private string functionName = "LOCATE";

		public pUe()
		{
			this.J = this.functionName;
		}

		public override XUK DE(XUm node)
		{
			XUd<XUK> args = ((XtL)node).t();
			XUK result;
			if (args.V() == 2 || args.V() == 3)
			{
				result = new XtL("CHARINDEX", node.l(), args);
			}
			else
			{
				result = base.DE(node);
			}
			return result;
		}
	}
}
