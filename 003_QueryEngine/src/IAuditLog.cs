/*
 * Contract for writing a trace message tagged with an integer level.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IAuditLog
	{
		void WriteTrace(string message, int level);
	}
}
