namespace ConnectionProperties
{
	interface IRecordWriter
	{
		void WriteBlob(string name, byte[] data, string first, string second, string third, bool[] flags);

		void WritePair(string key, string value);

		void WriteTable(string name, string first, string second, int[] sizes, string[] names, string[] types, string[] values);
    }
}
