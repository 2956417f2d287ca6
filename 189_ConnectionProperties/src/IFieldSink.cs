namespace ConnectionProperties
{
	interface IFieldSink
	{
		/// <summary>
		/// WriteCode is overloaded with and without text.
		/// </summary>
		void WriteCode(int code); 
		void WriteCode(int code, string text);
		void WriteRecord(string name, int code, string text);
		void WriteGap(int code, string text); 
		void WriteEntry(int code, string name, string text, bool flag);
		void WriteNumber(int code, string text);
		void WriteFields(string first, string second, string third, string fourth, bool[] flags);

		void WriteRow(string first, string second, string third, string fourth, int code, string fifth, string sixth, string seventh, string eighth, string ninth);
		void WriteInfo(int code, string text);

		void WriteItem(string first, string second, string third, int code, string fourth);

		void Begin();

		void WriteUnit(byte[] data, string first, string second, string third, bool[] flags);

		void WriteMark(string text); 

		void WriteSet(int code, string first, string second, string third, string fourth, string[] values, string fifth, long size, bool[] flags);
		void WriteFlags(string name, string value, bool[] flags);
		void End(); 
		/// <summary>
		/// The offset is a long and the length an int, followed by the data.
		/// </summary>
		void WriteData(int code, string name, string text, long offset, int length, byte[] data, bool[] flags);
    }
}
