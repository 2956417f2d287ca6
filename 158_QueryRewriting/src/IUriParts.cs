namespace QueryRewriting {
	/// <summary>
	/// URI parts plus a timestamp.
	/// </summary>
	internal interface IUriParts
	{
		string GetScheme();

		string GetHost();

		DateTimeParameterValue GetTimestamp();

		string GetPath();

		string GetQuery();
	}
}
