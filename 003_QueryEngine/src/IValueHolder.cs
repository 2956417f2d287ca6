/*
 * Contract that exposes a Clone method returning an object.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IValueHolder
	{
		object Clone();
	}
}
