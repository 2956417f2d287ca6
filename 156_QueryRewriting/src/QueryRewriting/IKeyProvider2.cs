namespace QueryRewriting
{
	/// <summary>
	/// Declares a key text getter and a step that applies a key to a RequestContext.
	/// </summary>
	internal interface IKeyProvider2
	{
		string GetKeyText();

		void ApplyKey(RequestContext context);
	}
}
