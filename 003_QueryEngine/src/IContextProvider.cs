/*
 * Contract that hands out the IPageReader used to walk pages.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IContextProvider
	{
		IPageReader GetReader();
	}
}
