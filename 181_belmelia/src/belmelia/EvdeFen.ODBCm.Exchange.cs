/*
 * Holds string-keyed storage for the partial class HI: two static fields shared by every HI object
 * and two per-instance fields set when each object is built.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Resources;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.Timers;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Transactions;
using System.Windows.Forms;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
using bk05642ba63cc76c3;
using cee98ce971c219c58;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
namespace belmelia
{
	internal partial class HI
	{
		/// <summary>
		/// Static, so one value is shared by all HI objects.
		/// </summary>
		private static vJd<string, vJd<string, string>> E;

		private static vJd<string, System.Collections.Generic.List<string[]>> B;

		/// <summary>
		/// Initialized per instance, so it is non-null once construction finishes.
		/// </summary>
		private vJd<string, string> x = new vJd<string, string>();

		private System.Collections.Generic.List<string[]> nj = (System.Collections.Generic.List<string[]>)new HBv<string[]>();

		/// <summary>
		/// Private, so only code inside HI can create instances.
		/// </summary>
		private HI() { }
	}
}
