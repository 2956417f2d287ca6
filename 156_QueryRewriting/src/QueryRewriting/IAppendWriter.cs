/*
 * Extends IStreamWriter2 with seven append methods. They take codes, names and text, a long time
 * value, a count, or byte data given with an offset and length.
 */
namespace QueryRewriting
{
	internal interface IAppendWriter : IStreamWriter2
	{
		void AppendValue(string name, int code, string value);

		void AppendTimed(string name, string value, bool flag, long time, string text);

		void AppendCode(int code, string text);

		void AppendCount(int count);

		void AppendBlob(int code, long offset, int length, byte[] data);

		void AppendEnd(int code);

		void AppendText(int code, string text);
	}
}
