/*
 * Turns TRUNC(x) into ROUND(x, 0, 1) and TRUNC(x, n) into ROUND(x, n, 1). A nonzero third ROUND
 * argument truncates instead of rounding, so TRUNC(2.79) yields 2.00. Other argument counts pass
 * through unchanged.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUL : pUp
	{
		private string functionName = "TRUNC";

		public pUL()
		{
			this.J = this.functionName;
		}

		public override XUK DE(XUm node)
		{
			XUd<XUK> args = ((XtL)node).t();
			XUK result;
			if (args.V() == 1 || args.V() == 2)
			{
				XUd<XUK> newArgs = new XUd<XUK>(args.V());
				newArgs.Add(args.e(0));
				if (args.V() == 1)
				{
					newArgs.Add(new XrG(Xrj.N, "0"));
				}
				else
				{
					newArgs.Add(args.e(1));
				}
				newArgs.Add(new XrG(Xrj.N, "1"));
				result = new XtL("ROUND", node.l(), newArgs);
			}
			else
			{
				result = base.DE(node);
			}
			return result;
		}
	}
}
