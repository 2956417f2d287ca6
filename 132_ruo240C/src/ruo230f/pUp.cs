/*
 * Base for the function rewrites. Dc matches an XtL node whose name qr.cj finds equal to J, which
 * each subclass constructor sets. DE, unless overridden, returns the node itself.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal abstract class pUp : Xha
	{
		protected internal string J;

		public virtual XUK DE(XUm node)
		{
			XUK result = node;
			return result;
		}

		public virtual bool Dc(XUm node)
		{
			bool result;
			if (node is XtL)
			{
				result = qr.cj(node.C(), this.J);
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected pUp()
		{
		}
	}
}
