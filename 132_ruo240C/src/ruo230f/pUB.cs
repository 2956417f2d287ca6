/*
 * Rewrites a CURRENT_TIMESTAMP call with no arguments into a bare CURRENT_TIMESTAMP token of kind
 * Xrj.Z, keeping node.l(); calls with arguments are returned unchanged by pUp.DE.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUB : pUp
	{
		private string functionName = "CURRENT_TIMESTAMP";

		public pUB()
		{
			this.J = this.functionName;
		}

		public override XUK DE(XUm node)
		{
			XUd<XUK> args = ((XtL)node).t();
			XUK result;
			if (args.V() == 0)
			{
				result = new XUt(node.l(), new XrG(Xrj.Z, this.functionName));
			}
			else
			{
				result = base.DE(node);
			}
			return result;
		}
	}
}
