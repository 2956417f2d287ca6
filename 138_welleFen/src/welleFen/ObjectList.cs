/*
 * An ArrayList under its own type name, with no added members.
 */
using System.Windows.Forms;

namespace welleFen
{
	internal sealed class ObjectList : System.Collections.ArrayList
	{
		public ObjectList() : base()
		{
		}
	}
}
