/*
 * Contract for writing byte ranges and reading back the bytes and their total length.
 */
using System.Windows.Forms;
using System.Management;

namespace QueryEngine
{
	internal interface IByteStream
	{
		void Write(byte[] buffer, int offset, int count);
		byte[] ToArray();
		long GetLength();
	}
}
