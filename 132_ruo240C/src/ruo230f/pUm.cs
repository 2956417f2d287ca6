/*
 * Rewrites CURRENT_DATE() with no arguments into CAST(GETDATE() AS date), which drops the time
 * part. GETDATE receives the original empty argument list, and node.l() moves to the CAST; calls
 * with arguments stay unchanged.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUm : pUp
	{
		private string functionName = "CURRENT_DATE";

		public pUm()
		{
			this.J = this.functionName;
		}

		public override XUK DE(XUm node)
		{
			XUd<XUK> args = ((XtL)node).t();
			XUK result;
			if (args.V() == 0)
			{
				XUd<XUK> newArgs = new XUd<XUK>(2);
				newArgs.Add(new XtL("GETDATE", args));
				newArgs.Add(new XrG(Xrj.Z, "date"));
				result = new XtL("CAST", node.l(), newArgs);
			}
			else
			{
				result = base.DE(node);
			}
			return result;
		}
	}
}
