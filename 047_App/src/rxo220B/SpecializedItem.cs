/*
 * An internal subclass of pqV that adds no members of its own.
 */
using System.ComponentModel.Design;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace rxo220B
{
	internal class SpecializedItem : pqV
	{
		/// <summary>
		/// Both strings reach the pqV constructor unchanged and in the same order, with no checks
		/// here.
		/// </summary>
		public SpecializedItem(string first, string second) : base(first, second)
		{
		}
	}
}
