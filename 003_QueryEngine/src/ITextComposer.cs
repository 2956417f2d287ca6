/*
 * Builds a string from parallel arrays of names and values, and returns text.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ITextComposer
	{
		string Compose(string[] names, string[] values);
		string GetText();
	}
}
