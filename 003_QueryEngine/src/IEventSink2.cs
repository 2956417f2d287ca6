/*
 * Contract that receives a notification message paired with an integer code.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IEventSink2
	{
		void Notify(string message, int code);
	}
}
