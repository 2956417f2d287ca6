/*
 * Contract that returns an array of strings together with a completion flag.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IListSource
	{
		string[] GetItems();
		bool IsComplete();
	}
}
