/*
 * Runs the get operation of the JSON provider. It builds a parameter row from the request, copies
 * connection settings into it, and sets the lower-cased query table and two fixed "FALSE" flags.
 * Column rows are fetched only when the table value fails the Oa check, and everything goes to
 * RepeatElementMapper.BuildRepeatPaths with this object as the response sink.
 */
using System;

namespace FileOps
{
/**
 * Get operation of the JSON provider.
 */
 
internal class JsonProviderGet : RepeatElementMapper, ServiceOperation, IResponseSink
{
	/// <summary>
	/// Request is set in Execute and read again in Complete, so Complete depends on Execute having
	/// run first on the same instance.
	/// </summary>
	internal RequestContext Request;
	internal IDataRow[] Results;
	/* This method returns the configuration information for an operation. */
	public string GetDescription()
	{
		return new JsonGetMetadata().CJ();
	}
	
	public void Execute(RequestContext context)
	{
		Request = context;
		IDataRow parameters = Request.nn();
		
		DataHelper.uf(Request.nQ(), parameters, false);
		ConnectionPropertyCopier.CopyConnectionProperties(Request, parameters);
		ILanguageService langService = (ILanguageService)Request.nW("language.service");
		IDataRow queryTable = langService.nn("_query");
		String columnNames = queryTable.Yh("table").ToLower();
		parameters.CQ("query:table", queryTable.Yh("table").ToLower());
		parameters.CQ("indexparentnodes", "FALSE");
		parameters.CQ("getallrepeatelementtags", "FALSE");
		// When DataHelper.Oa holds for the table name, Results becomes an empty array;
		// BuildRepeatPaths still runs but adds no column mappings.
		if(!DataHelper.Oa(columnNames))
			Results = Request.QT(new JsonQueryParams(), parameters);
		else
			Results = new IDataRow[0];
		RepeatElementMapper.BuildRepeatPaths(Request, Results, parameters, this);
	}
	
	public void Complete(IDataRow parameters)
	{
		Request.nY();
	}
}
}
