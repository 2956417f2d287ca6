/*
 * A sealed ApplicationInfo subtype whose only member passes both constructor arguments, unchanged,
 * to the base.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;


namespace Configuration
{
	internal sealed class ScriptFile: ApplicationInfo
	{
		public  ScriptFile(int a, string b): base(a, b)
		{
		}
	}
}
