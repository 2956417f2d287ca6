/*
 * Rewrites a one-argument CHARACTER_LENGTH call as LEN(REPLACE(s, SPACE(1), CHAR(95))), carrying
 * node.l() over to the outer LEN; pUp.DE returns calls with other argument counts unchanged.
 * Swapping each space for another character before LEN keeps trailing spaces in the count, so 'ab
 * ' gives 4.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUG : pUp
	{
		private string functionName = "CHARACTER_LENGTH";

		public pUG()
		{
			this.J = this.functionName;
		}

		public override XUK DE(XUm node)
		{
			XUd<XUK> args = ((XtL)node).t();
			XUK result;
			if (args.V() == 1)
			{
				// LEN(REPLACE(s, SPACE(1), CHAR(95))) counts characters, trailing blanks included,
				// where DATALENGTH counts bytes.
				XUd<XUK> spaceArgs = new XUd<XUK>(1);
				spaceArgs.Add(new XrG(Xrj.Number, "1"));
				XUd<XUK> charArgs = new XUd<XUK>(1);
				charArgs.Add(new XrG(Xrj.Number, "95"));
				XUd<XUK> replaceArgs = new XUd<XUK>(3);
				replaceArgs.Add(args.e(0));
				replaceArgs.Add(new XtL("SPACE", spaceArgs));
				replaceArgs.Add(new XtL("CHAR", charArgs));
				XUd<XUK> lengthArgs = new XUd<XUK>(1);
				lengthArgs.Add(new XtL("REPLACE", replaceArgs));
				result = new XtL("LEN", node.l(), lengthArgs);
			}
			else
			{
				result = base.DE(node);
			}
			return result;
		}
	}
}
