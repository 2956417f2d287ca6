/*
 * Bundles four rxr fields, each created separately at construction so none starts out null.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Microsoft.VisualBasic.CompilerServices;
using vs220s;

namespace dwo220T
{
	internal sealed class FourFieldGroup
	{
		public rxr First = new rxr();
		public rxr Second = new rxr();
		public rxr Third = new rxr();
		public rxr Fourth = new rxr();
	}

}
