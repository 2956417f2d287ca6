/*
 * Sealed UIF subclass that passes null plus its argument to the base and overrides zv to return a
 * WVa.
 */
using System.Xml.Serialization;
using System.Data.Common;

using System.Web.UI.WebControls;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace dpp230u
{
	internal sealed class Uzq : UIF
	{
		public Uzq(object o)
			:base(null, o)
		{
			
		}
		
		protected internal override UYp zv()
		{
			// The WVa gets false and this instance, so each call to zv creates a new one tied to
			// this object.
			UYp z = new WVa(false, this);
			return z;
		}
		
	}
}
