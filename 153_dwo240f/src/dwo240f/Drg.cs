/*
 * Declares Drg, a sealed class with no members, fields or behavior.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Runtime.CompilerServices;
using System.Transactions;
using System.Data.Common;

namespace dwo240f
{
	sealed class Drg
	{
		
	}
}
