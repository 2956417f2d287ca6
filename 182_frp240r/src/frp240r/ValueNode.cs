/*
 * Wraps one value in a node and, when asked, returns a uNM built from the node itself.
 */
using System.Security.Permissions;
using System.Windows.Forms;
using System.Transactions;

namespace frp240r
{
	internal sealed class ValueNode : uOW
	{
		/// <summary>
		/// Passes null as the first base argument, so only the given value is supplied.
		/// </summary>
		public ValueNode(object value) : base(null, value)
		{
		}

		protected internal override udK rlZ()
		{
			udK result = new uNM(false, this);
			return result;
		}
	}
}
