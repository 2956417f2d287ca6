/*
 * Attaches the stored table reference, set to null by the constructor, to the created source, then
 * wraps the source in a SourceResult with the caller's owned flag.
 */
namespace DataProviders {
	internal abstract class TempTableBuilder : CteBuilderBase {
		private TableReference table;

		/* Methods */
		protected TempTableBuilder(IDocumentSource source, IConnectionPool pool) : base(source, pool)
		{
			this.table = null;
		}
		protected override SourceResult CreateResult(IContextFactory factory, IDocumentSource source, bool owned)
		{
			source.SetTable(this.table);
			SourceResult result = new SourceResult(factory, source, owned);
			return result;
		}
	} /* class DataProviders.TempTableBuilder */
} /* Package DataProviders */
