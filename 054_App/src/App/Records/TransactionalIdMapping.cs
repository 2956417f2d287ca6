/*
 * Proposes at most one candidate, binding "id" to the id column of transactionalmessages, and only
 * when a transactionalAPIKey is set, the query references TransactionalMessageContent, and "id" is
 * not yet mapped.
 */
using System.Data;
using System.Net.Mail;
namespace App.Records {
internal class TransactionalIdMapping : SqlFilterRewriter {
	public TransactionalIdMapping(ResolverOptions app, ConfigChain parentTable) : base(app, parentTable) {
	}
	public override ItemList<TableBinding> CreateCandidates(string q) {
		ItemList<TableBinding> res = new ItemList<TableBinding>();
		if (!PropertyChecker.IsEmpty(MetadataSource.GetValue("transactionalAPIKey")) && PropertyChecker.ReferencesTable("TransactionalMessageContent", q) && !FieldMappings.ContainsKey("id")) {
			res.Add(new TableBinding("id", "transactionalmessages", "id"));
		}
		// If any condition fails, the list comes back empty rather than null.
		return res;
	}
}
}
