namespace QueryRewriting
{
	/// <summary>
	/// Extends IStreamWriter2 with eight field writes, including a timed field and two byte forms.
	/// </summary>
	internal interface IFieldWriter : IStreamWriter2
	{
		void WriteFieldValue(string name, int code, string value);

		void WriteTimedField(string name, string value, bool flag, long time, string text);

		void WriteFieldCount(int count);

		void WriteFieldCode(int code, string text);

		void WriteFieldText(int code, string text);

		void WriteFieldEnd(int code);

		/// <summary>
		/// The blob takes a code, a long offset, an int length and the bytes; WriteFieldBytes takes
		/// only a name and bytes.
		/// </summary>
		void WriteFieldBlob(int code, long offset, int length, byte[] data);

		void WriteFieldBytes(string name, byte[] data);
	}
}
