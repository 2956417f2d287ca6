/*
 * Declares a sealed internal ConnectionBase subtype whose only constructor passes its code and
 * text straight to the base constructor.
 */
using System.Windows.Forms;


using System.Management;
using Microsoft.Win32;
using Microsoft.VisualBasic;

namespace Connectivity {
	internal sealed class ConnectionHandle : ConnectionBase {
		public ConnectionHandle(int code, string text) : base(code, text) { }
	}
}
