/*
 * Contract with a description and an Execute step that runs against a host context.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IValueReader
	{
		string GetDescription();
		void Execute(IHostContext context);
	}
}
