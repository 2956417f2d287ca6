/*
 * Declares the same five members as IBlockWriter in a different order; because it is a separate
 * interface, an IBlockWriter cannot be passed where an IRecordSink is expected.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IRecordSink
	{
		void WriteBlock(byte[] data, string first, string second, string third, int offset, int count);
		void WriteData(byte[] data, string first, string second, string third, bool final);
		void WriteEntry(string name, int code, string text, int length);
		void WriteStatus(int code, string text);
		void WriteText(string text);
	}
}
