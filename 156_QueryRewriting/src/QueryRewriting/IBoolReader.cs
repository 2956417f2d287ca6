namespace QueryRewriting
{
	/// <summary>
	/// Declares two reads, each with no arguments and a bool result.
	/// </summary>
	internal interface IBoolReader
	{
		bool ReadFirstFlag();

		bool ReadSecondFlag();
	}
}
