/*
 * Extends IFileWriter with coded and named text writes, byte writes that carry a final flag, and
 * append, report and flush operations.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IEnhancedWriter : IFileWriter
	{
		void Write(int code, string text);
		void Write(string name, int code, string text);
		void Write(byte[] data, bool final);
		void Append(int code, string text);
		void Report(int code, string text);
		void Flush();
	}
}
