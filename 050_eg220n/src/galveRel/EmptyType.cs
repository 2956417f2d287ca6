/*
 * Declares an internal class with no members, so its instances hold no state.
 */
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace galveRel
{
	internal class EmptyType
	{
	}
}
