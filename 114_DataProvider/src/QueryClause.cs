/*
 * Base for clauses that write their argument sources into a BSON document through AppendTo.
 */
namespace DataProvider
{
	internal abstract class QueryClause
	{
		protected internal readonly Collection<TableSource> clauses;

		internal abstract void AppendTo (BsonDocumentWriter msb);

		protected internal QueryClause (Collection<TableSource> clauses)
		{
			this.clauses = clauses;
		}
	}
}
