/*
 * Completes a two-argument SUBSTRING(s, start) as SUBSTRING(s, start, LEN(s)). The result
 * therefore runs to the end of s, so SUBSTRING('hello', 2) gives 'ello'. The s expression appears
 * twice in the output.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUK : pUp
	{
		private string functionName = "SUBSTRING";

		public pUK()
		{
			this.J = this.functionName;
		}

		public override XUK DE(XUm node)
		{
			XUd<XUK> args = ((XtL)node).t();
			XUK result;
			if (args.V() == 2)
			{
				XUd<XUK> newArgs = new XUd<XUK>(3);
				XUd<XUK> lengthArgs = new XUd<XUK>(1);
				lengthArgs.Add(args.e(0));
				XtL length = new XtL("LEN", lengthArgs);
				newArgs.Add(args.e(0));
				newArgs.Add(args.e(1));
				newArgs.Add(length);
				result = new XtL("SUBSTRING", node.l(), newArgs);
			}
			else
			{
				result = base.DE(node);
			}
			return result;
		}
	}
}
