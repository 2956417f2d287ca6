/*
 * Holds two strings, an Xmn and a Tn as public fields, with no behaviour of its own.
 */
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Authentication;
using System.Security.Principal;
using System.ServiceProcess;
using System.Web;
using System.Windows.Forms;
using rjo150g;
using System.Data.Common;
namespace rjo150g
{
	internal class vH
	{
		public string K;

		public string a;

		public Xmn l;

		public Tn d;
	}
}
