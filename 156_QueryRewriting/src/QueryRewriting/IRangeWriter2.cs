namespace QueryRewriting
{
	/// <summary>
	/// Declares a coded text write, a seven-argument range record and a raw byte write.
	/// </summary>
	internal interface IRangeWriter2
	{
		void WriteRangeCode(int code, string text);

		void WriteRangeRecord(int code, string name, int start, string first, string second, string third, int length);

		void WriteRangeBytes(byte[] data);
	}
}
