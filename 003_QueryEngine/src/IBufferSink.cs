/*
 * Contract for a readable and writable byte buffer that can also take appended arrays, attach Sb
 * items, flush, enable or disable itself, and reset.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IBufferSink
	{
		int Read(byte[] buffer, int offset, int count);
		void Write(byte[] buffer, int offset, int count, int first, int second);
		void Append(byte[] data);
		void Attach(Sb item);
		void Flush();
		void SetEnabled(bool value);
		void Reset();
	}
}
