/*
 * Contract that receives begin and end texts, coded writes, comments, notes and a finishing text.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ICommandSink
	{
		void Begin(string text);
		void End(string text);
		void Write(int code, string text);
		void Comment(string text);
		void Note(string text);
		void Finish(string text);
	}
}
