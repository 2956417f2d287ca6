/*
 * Contract for emitting binary blocks or whole data buffers, each with three string labels, plus
 * status, entry and plain text output.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IBlockWriter
	{
		void WriteBlock(byte[] data, string first, string second, string third, int offset, int count);
		void WriteData(byte[] data, string first, string second, string third, bool final);
		void WriteStatus(int code, string text);
		void WriteEntry(string name, int code, string text, int length);
		void WriteText(string text);
	}
}
