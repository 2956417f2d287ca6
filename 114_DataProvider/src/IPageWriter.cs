/*
 * Page writer that inherits its two Write overloads from IFileWriter and declares the other page
 * operations itself.
 */
namespace DataProvider
{
	internal interface IPageWriter : IFileWriter
	{
		void WriteEntry(int code, string text);
		void WriteField(string name, int index, string value);
		void WriteStatus(int code, string text);
		void WriteStatus(int code);
		void WriteMessage(int code, string text);
		void WritePair(string name, string value);
		void WriteEntry(int code, string name, string value);
		void WriteFlags(string name, bool[] flags);
		void WriteRecord(string first, string second, string third, string fourth, string fifth, bool flag);
		void WriteProperty(string name, int index, string value);
		/// <summary>
		/// Where IPageSink has a one-argument WriteEntry, this interface has a one-argument
		/// WriteMessage.
		/// </summary>
		void WriteMessage(int code);
		/// <summary>
		/// Same long offset and int length as IPageSink.WriteBlock.
		/// </summary>
		void WriteBlock(int code, long offset, int length, byte[] data);
	}
}
