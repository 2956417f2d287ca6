namespace QueryRewriting
{
	/// <summary>
	/// Declares two setters: one with a code and text, one with a count.
	/// </summary>
	internal interface IStateSetter
	{
		void SetStateCode(int code, string text);

		void SetStateCount(int count);
	}
}
