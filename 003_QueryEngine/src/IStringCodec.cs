/*
 * Bag of named string properties: read a property, set one (which returns a string), list the
 * names, and report the default property name.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IStringCodec
	{
		string GetProperty(string name);
		string SetProperty(string name, string value);
		string[] GetPropertyNames();
		string GetDefaultPropertyName();
	}
}
