/*
 * Part of drK: a static nested rrt plus an instance rrt that the private constructor creates.
 */
using System.Data.OleDb;
using System.Management;
using System.Windows.Forms;
using System.Timers;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace rqo160w
{
	internal partial class drK
	{
		private static rrt<string, rrt<string, string>> _sharedTables;

		private rrt<string, string> _values;

		/// <summary>
		/// Private, so only drK's own code can create instances.
		/// </summary>
		private drK()
		{
			this._values = new rrt<string, string>();
		}
	}
}
