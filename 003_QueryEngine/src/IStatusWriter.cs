/*
 * Pairs a coded status write with the same begin, end, comment, note and finish callbacks that
 * ICommandSink declares.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IStatusWriter
	{
		void WriteStatus(int code, string text);
		void Begin(string text);
		void End(string text);
		void Comment(string text);
		void Note(string text);
		void Finish(string text);
	}
}
