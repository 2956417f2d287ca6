namespace QueryRewriting
{
	/// <summary>
	/// Declares one setter taking a name, an int code and a value.
	/// </summary>
	internal interface IRecordSetter
	{
		void SetRecordValue(string name, int code, string value);
	}
}
