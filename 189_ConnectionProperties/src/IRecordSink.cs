namespace ConnectionProperties
{
	interface IRecordSink
	{
		void WriteRecord(string name, int code, string text);

		void Reset(int code);

		void WriteSymbol(int code, string symbol);

		void WriteDoc(string text);

		void WriteGap(int code, string text);

		void WriteBlob(byte[] data, string first, string second, string third, bool[] flags);

		void WriteNote(string text);

		void Close(int code);

		void WriteBin(int code, long offset, int length, byte[] data);
    }
}
