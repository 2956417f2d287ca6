namespace QueryRewriting
{
	/// <summary>
	/// Extends IFlagWriter with one write that takes a name, a value and three bools.
	/// </summary>
	internal interface IExtendedFlagWriter : IFlagWriter
	{
		void WriteExtendedFlags(string name, string value, bool first, bool second, bool third);
	}
}
