namespace QueryRewriting
{
	/// <summary>
	/// Declares one setter taking a name, an int code, a value and a flag.
	/// </summary>
	internal interface IOptionSetter
	{
		void SetOption(string name, int code, string value, bool flag);
	}
}
