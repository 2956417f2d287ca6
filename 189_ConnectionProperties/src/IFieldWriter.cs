namespace ConnectionProperties
{
	interface IFieldWriter
	{
		void WriteFlags(int code, bool[] flags);

		void WriteCount(int count);

		void WriteCell(string name, int row, int column, string value, bool[] flags);

		void WriteRow(string[] values, bool[] flags);

		void WriteBlob(byte[] data, string name, long offset, int length);
    }
}
