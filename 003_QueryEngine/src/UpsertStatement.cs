/*
 * Reuses the Epi constructor's parsing, then sets the inherited l to "UPSERT".
 */
namespace QueryEngine
{
	internal class UpsertStatement : Epi
	{
		public UpsertStatement(AggregateFormatter tokens, IQueryTranslator translator) : base(tokens, translator)
		{
			l = "UPSERT";
		}
	}
}
