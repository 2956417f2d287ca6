/*
 * Resolves a reference to a column descriptor by position. The reference's index in one collection
 * picks the entry at the same index in a parallel array.
 */
namespace QueryRewriting
{
    internal class IndexedResultResolver : ResolverBase
    {
        
        private ColumnDescriptor[] columns;

        private ColumnCollection<NamedReference> references;

        public IndexedResultResolver(ColumnCollection<NamedReference> references, ColumnDescriptor[] columns)
        {
            this.references = references;
            this.columns = columns;
        }

        public override ColumnDescriptor dI(MappingSpec spec, NamedReference reference)
        {
            // A reference missing from references gives null. A match at index 2 returns
            // columns[2], so both inputs must line up position for position.
            int num = this.references.IndexOf(reference);
            ColumnDescriptor result;
            if (num > -1)
            {
                result = this.columns[num];
            }
            else
            {
                result = null;
            }

            return result;
        }
    }
}
