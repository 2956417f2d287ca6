using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUw : pUp
	{
		private string functionName = "CHAR_LENGTH";

		public pUw()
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
