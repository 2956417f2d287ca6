/*
 * Extends IFileWriter and declares the IAdvancedWriter output methods other than WriteData and
 * WriteText. It does not inherit IAdvancedWriter, so an implementer cannot be used as one unless
 * it also declares that interface.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IMultiWriter : IFileWriter
	{
		void WriteStatus(int code, string text);
		void WriteEntry(string name, int code, string text);
		void WriteError(int code, string text);
		void SetLevel(int level);
		void WriteWarning(int code, string text);
		void WriteHeader(string name, string value);
		void WriteRecord(int code, string name, string value);
		void WriteFlags(string name, bool[] flags);
		void WriteDetails(string first, string second, string third, string fourth, string fifth, bool flag);
		void WriteLine(string name, int code, string text);
		void SetCode(int code);
		void WriteBlock(int code, long position, int length, byte[] data);
	}
}
