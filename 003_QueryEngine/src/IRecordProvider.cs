/*
 * Contract that returns a record of type Kt.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IRecordProvider
	{
		Kt GetRecord();
	}
}
