/*
 * Groups five public rxi fields; each gets its own new instance at construction, so none starts
 * null.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Microsoft.VisualBasic.CompilerServices;
using vs220s;

namespace dwo220T
{
	internal sealed class FiveFieldGroup
	{
		public rxi First = new rxi();
		public rxi Second = new rxi();
		public rxi Third = new rxi();
		public rxi Fourth = new rxi();
		public rxi Fifth = new rxi();
	}

}
