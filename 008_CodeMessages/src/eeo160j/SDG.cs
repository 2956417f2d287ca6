/*
 * Declares an abstract class that extends Slu with SlV and Sln, passing its name and parent to the
 * base constructor and overriding fW to yield no ScG.
 */
using System.CodeDom.Compiler;
using System.Windows.Forms;
using System.IO.Compression;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using SelneVio;
using eeo160j;
using mf03102;
using ekk012;
using kcn08c;
using ebg07zk;
using zky07_4;
using ofi08zc;
using Microsoft.Win32;
using System.Drawing.Printing;
using Microsoft.VisualBasic.ApplicationServices;
using ikn08ip;
using jzo066j;
using qgk084o;
using bl06a6t;
using sfr057h;
using kih02pj.exc073f;
using Microsoft.VisualBasic.CompilerServices;
using wde081m;
using Microsoft.VisualBasic;
using LateBindingApi.Core;
using qhl071w;
using snp086t;

namespace eeo160j
{
	internal abstract class SDG : Slu, SlV, Sln
	{
		/// <summary>
		/// Adds no state; name and parent go unchanged to the Slu constructor.
		/// </summary>
		public SDG(string name, SlV parent) : base(name, parent)
		{
		}
		/// <summary>
		/// Always returns null, so subclasses that keep this override supply no ScG through fW.
		/// </summary>
		protected override ScG fW()
		{
			ScG result = null;
			return result;
		}
	}
}
