/*
 * Contract that maps a name and a default value to a resulting string.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IPathResolver
	{
		string Localize(string name, string defaultValue);
	}
}
