namespace QueryRewriting
{
	/// <summary>
	/// Declares a two-string transform, and a record transform taking a code and nine strings.
	/// </summary>
	internal interface ITextTransformer
	{
		void TransformTextPair(string key, string value);

		void TransformTextRecord(int code, string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8, string value9);
	}
}
