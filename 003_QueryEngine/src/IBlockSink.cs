/*
 * Contract that accepts a byte range given as a buffer, a start offset and a count.
 */
using System.Windows.Forms;
using System.Management;

namespace QueryEngine
{
	internal interface IBlockSink
	{
		void Write(byte[] buffer, int offset, int count);
	}
}
