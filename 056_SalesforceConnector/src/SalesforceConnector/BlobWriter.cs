/*
 * Receives zip-stream events and ignores all but WriteBlob, which appends the whole data array to
 * a private buffer; an IOException from that write is caught and not rethrown.
 */
using System.IO;
namespace SalesforceConnector
{
	internal class BlobWriter : IZipEventListener
	{
		private ByteBuffer3 buffer = new ByteBuffer3();
		public void OnBooleanColumns(int count, bool[] values)
		{
		}
		public void OnColumnCount(int count)
		{
		}
		public void OnFieldDefined(string name, int type, int size, string format, bool[] flags)
		{
		}
		public void OnStringColumns(string[] names, bool[] flags)
		{
		}
		public void OnIndexedNames(int index, string[] names)
		{
		}
		public void WriteBlob(byte[] data, string name, long offset, int length)
		{
			try
			{
				this.buffer.Write(data);
			}
			catch (IOException)
			{
			}
		}
	}
}
