/*
 * Three public rxr fields, each starting as its own instance; callers may reassign them.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Microsoft.VisualBasic.CompilerServices;
using vs220s;

namespace dwo220T
{
	internal sealed class TripleEntry
	{
		public rxr First = new rxr();
		public rxr Second = new rxr();
		public rxr Third = new rxr();
	}

}
