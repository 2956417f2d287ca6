/*
 * Logging contract that tags each message with a level; the current level can be set.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ILogSink
	{
		void Log(int level, string message);
		void SetLevel(int level);
	}
}
