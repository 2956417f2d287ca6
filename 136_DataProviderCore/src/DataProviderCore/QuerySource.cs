/*
 * Runs a query by requiring queryURL and format and handing both to PushQueryResult; GetDialect
 * always returns an empty string.
 */
using System.Data.SqlTypes;
using System.Data.OleDb;

namespace DataProviderCore 
 
{ 	internal class QuerySource
		: QueryLoader,IBatchVisitor
	{
		public string GetDialect()
		{
			string c = "";
			return c;
		}         
		public void Connect(ConverterContext a) 
		{
			RequiredSettings.RequireSetting("queryURL", a);
			RequiredSettings.RequireSetting("format", a);
			this.PushQueryResult(a, a.KK("queryURL"), a.KK("format"));
		}
	}
}
