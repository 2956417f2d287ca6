/*
 * Defines a mutable pair of integers held in public fields, with no behaviour of its own.
 */
using System.Drawing.Imaging;
using System.Data.Odbc;
using System.Security.Permissions;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net.Cache;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography;
using System.Transactions;
using System.Web;
using System.Xml.Schema;
using System.Xml.Xsl;

#pragma warning disable
namespace EvdeFen.ODBCm.D365BusinessCentral {
	/// <summary>
	/// As a class, copies of a reference share one instance, and both fields start at zero.
	/// </summary>
	internal sealed class IntPair {
		#region Class Members
		public int First;
		public int Second;
		#endregion
	}
}
