/*
 * Overrides HZ to pass m.a the key "drives" together with a one-element array holding "SiteId".
 */
using System.Security.Permissions;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Transactions;
using System.Web;
using System.Web.UI;

namespace fx200S
{
	internal class CSl : CCr
	{
		public override void HZ()
		{
			m.a("drives", new string[]
			{
				"SiteId"
			});
		}
	}
}
