/*
 * Same field layout as FourFieldGroup: four public rxr fields, each a distinct new instance
 * initially.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Microsoft.VisualBasic.CompilerServices;
using vs220s;

namespace dwo220T
{
	internal sealed class QuadEntry
	{
		public rxr First = new rxr();
		public rxr Second = new rxr();
		public rxr Third = new rxr();
		public rxr Fourth = new rxr();
	}

}
