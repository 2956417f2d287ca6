/*
 * Declares a sealed, internal subtype of CodedItem that adds no members of its own and only
 * forwards its code and text to the base class.
 */
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Security.Principal;
using System.Timers;
using System.Web;
using System.Web.Hosting;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
namespace DriverCore
{
	internal sealed class CodedItemVariant : CodedItem
	{
		/// <summary>
		/// Both arguments go to the base constructor unchanged, with no checks done here.
		/// </summary>
		public CodedItemVariant(int code, string text) : base(code, text)
		{
		}
	}
}
