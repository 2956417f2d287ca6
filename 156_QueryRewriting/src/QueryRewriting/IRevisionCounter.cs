namespace QueryRewriting
{
	/// <summary>
	/// Declares one parameterless getter that returns an int revision number.
	/// </summary>
	internal interface IRevisionCounter
	{
		int GetRevisionNumber();
	}
}
