namespace QueryRewriting
{
	/// <summary>
	/// Declares two callbacks: one given a RequestContext, one given a ResultList of ResultRow.
	/// </summary>
	internal interface IFileSink
	{
		void OnStart(RequestContext context);

		void OnComplete(ResultList<ResultRow> rows);
	}
}
