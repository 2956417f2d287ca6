namespace QueryRewriting
{
	/// <summary>
	/// Extends IStreamWriter2 with nine field emit methods, including a timed field with a flag, a
	/// long time and text.
	/// </summary>
	internal interface IFieldEmitter : IStreamWriter2
	{
		void EmitFieldValue(string name, int code, string value);

		void EmitTimedField(string name, string value, bool flag, long time, string text);

		void EmitFieldCount(int count);

		void EmitFieldCode(int code, string text);

		void EmitFieldText(int code, string text);

		/// <summary>
		/// EmitFieldBlob takes three strings and bytes. The code/offset/length form is
		/// EmitFieldChunk here, but it is named WriteFieldBlob in IFieldWriter.
		/// </summary>
		void EmitFieldBlob(string first, string second, string third, byte[] data);

		void EmitFieldEnd(int code);

		void EmitFieldChunk(int code, long offset, int length, byte[] data);

		void EmitFieldBytes(string name, byte[] data);
	}
}
