/*
 * Forwards both operation listing and query-part building to the one SugarQueryBuilder it owns, so
 * that builder's culture field persists across calls on the same provider.
 */
using System.Data.SqlTypes;
using System.Data.Common;

using System.Runtime.CompilerServices;


namespace App.Records {
internal class SugarQueryProvider : QueryProviderBase {
	private SugarQueryBuilder builder=new SugarQueryBuilder();

	public override ItemList < string > GetOperationNames() {
    ItemList < string > names = builder.GetOperationNames();
    return names;
	}
	public override string BuildQueryPart(string name, QueryContext query){
  	return builder.BuildQueryPart(name, query);
	}
}

}  // END NAMESPACE
