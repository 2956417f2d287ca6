/*
 * Contract that returns the first, next and last pages as tt values.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IPageReader
	{
		tt GetFirstPage();
		tt GetNextPage();
		tt GetLastPage();
	}
}
