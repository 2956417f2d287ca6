/*
 * Defines a sealed DHi subclass whose zn override produces an SVp tied to this instance.
 */
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Data.Common;
using System.Management;
using System.Transactions;
using System.Web;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
 
namespace rho230R
{
	#region Cust
	internal sealed class SSA: DHi
	{
		#region Con
				/// <summary>
				/// Passes null as the base's first argument and hands v through unchanged as the
				/// second.
				/// </summary>
				public SSA(object v): base(null, v)
		{
		}
		#endregion

		protected internal override DiD zn()
		{
			// Each call builds a new SVp with false and this instance rather than reusing one.
			DiD yn = new SVp(false, this);
			return yn;
		}

	}
	#endregion

}
