/*
 * Holds a static map of string-keyed inner maps shared by every instance, plus a per-instance
 * string map.
 */
using Microsoft.VisualBasic;
using System.Web;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using App.MarketoLeads;

namespace App.MarketoLeads
{
	internal partial class NestedStringCache
	{
		/// <summary>
		/// Has no initializer, so it stays null until code inside the class assigns it.
		/// </summary>
		private static KeyValueMap<string, KeyValueMap<string, string>> sections;

		private KeyValueMap<string, string> values = new KeyValueMap<string, string>();

		/// <summary>
		/// Being private, only code within this class can create instances.
		/// </summary>
		private NestedStringCache()
		{
		}
	}
}
