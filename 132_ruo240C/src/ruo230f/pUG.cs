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
				result = new XtL("DATALENGTH", node.l(), args);
			}
			else
			{
				result = base.DE(node);
			}
			return result;
		}
	}
}
