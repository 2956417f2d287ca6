/*
 * Pairs an rxf field with an rxi field, both created at construction.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Microsoft.VisualBasic.CompilerServices;
using vs220s;

namespace dwo220T
{
	internal sealed class MixedFieldGroup
	{
		public rxf Primary = new rxf();
		public rxi Secondary = new rxi();
	}

}
