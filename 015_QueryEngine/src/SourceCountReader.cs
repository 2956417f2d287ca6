/*
 * Reads a count from the reference join behind a node's source, by one of two routes.
 */
namespace QueryEngine
{
	internal class SourceCountReader : CountReaderBase
	{
		public SourceCountReader(IConnectionContext context, ExecModelBase model, ISchemaTable schema)
			: base(context, model, schema)
		{
		}

		protected override int ReadCountFromCounter(CompositeNode<IConnectionContext> node)
		{
			// Casting via object compiles for any source but throws at run time unless the source
			// is an IReferenceJoin.
			IReferenceJoin join = (IReferenceJoin)(object)node.GetSource();
			// This route also needs the join to be a ColumnDef, or the cast throws.
			int result = ((ColumnDef)join).d();
			return result;
		}

		protected override int ReadCountDirect(CompositeNode<IConnectionContext> node)
		{
			IReferenceJoin join = (IReferenceJoin)(object)node.GetSource();
			int result = join.U();
			return result;
		}
	}
}
