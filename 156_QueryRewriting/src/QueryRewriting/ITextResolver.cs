namespace QueryRewriting
{
	/// <summary>
	/// Declares text resolution from one string to another, and a parameterless list of names.
	/// </summary>
	internal interface ITextResolver
	{
		string ResolveText(string text);

		string[] ResolveNames();
	}
}
