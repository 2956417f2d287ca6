/*
 * Has the same members as IByteStream but is a separate type, so the two are not interchangeable.
 */
using System.Windows.Forms;
using System.Management;

namespace QueryEngine
{
	internal interface IStreamWriter
	{
		void Write(byte[] buffer, int offset, int count);
		byte[] ToArray();
		long GetLength();
	}
}
