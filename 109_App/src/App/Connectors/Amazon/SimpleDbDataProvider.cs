/*
 * Exposes queryBuilder's selected columns as names and resolves each property name, with cfgA, to
 * the query string queryBuilder builds.
 */
namespace App.Connectors.Amazon {
	internal class SimpleDbDataProvider : QueryExecutor
	{

		private SelectQueryBuilder queryBuilder = new SelectQueryBuilder();


		public override ojb<string> GetNames()
		{
			ojb<string> retval = queryBuilder.GetSelectedColumns();
			return retval;
		}

		public override string ResolveValue(string sPropertyName, hh cfgA)
		{
			string v = queryBuilder.GetQueryString(sPropertyName, cfgA);
			return v;
		}



	}


}
