/*
 * Carries the returned documents and the paging Tag that QueryOperation writes as rows@next.
 */
namespace App.CertificateSelection
{
	internal class QueryResult
	{
		public ResultList<BsonDocument> Documents = null;
		public string Tag = null;
	}
}
