/*
 * Defines a subclass with no members of its own, only a constructor passing code and text
 * unchanged to its base.
 */
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace dbo150d
{
	internal class tqO : tqa
	{
		public tqO(int code, string text) : base(code, text)
		{
		}
	}
}
