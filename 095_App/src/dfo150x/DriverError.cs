/*
 * Defines DriverError, a qAq subclass whose three constructors add no logic of their own and only
 * call a base constructor.
 */
using System.Windows.Forms;
using System.Web.UI;
using System.Web;
using System.Xml.XPath;
using System.Resources;
using System.Security;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;

namespace dfo150x
{
	//----------------- class DriverError --------------------

	internal class DriverError : qAq
	{
		/// <summary>
		/// Supplies 0 as the single base-constructor argument, so no message is passed.
		/// </summary>
		public DriverError() : base(0) {;}
		public DriverError(string message) : base(message) {;}
		public DriverError(int code, string message) : base(code, message) {;}

	}
}
