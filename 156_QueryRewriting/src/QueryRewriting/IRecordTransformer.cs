namespace QueryRewriting
{
	/// <summary>
	/// Declares one transform taking ten arguments, among them a code, four strings, a start, a
	/// length and a count.
	/// </summary>
	internal interface IRecordTransformer
	{
		void TransformRecord(int code, string name, int index, string first, string second, string third, string fourth, int start, int length, int count);
	}
}
