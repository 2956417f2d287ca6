/*
 * Runs a fixed pair of column mappers in sequence, so the second works on the columns the first
 * produced.
 */
namespace QueryEngine
{
    internal sealed class CompositeMapper : IColumnMapper
    {

        private TypedList<IColumnMapper> mappers;

        public CompositeMapper(IColumnMapper first, IColumnMapper second)
        {
            TypedList<IColumnMapper> list = new TypedList<IColumnMapper>();
            list.Add(first);
            list.Add(second);
            mappers = list;
        }

        /// <summary>
        /// Each step gets a fresh kac carrying the original e and the latest columns. A mapper that
        /// leaves n null passes its input columns through, and context.n ends as the last non-null
        /// output, or null if no mapper produced one.
        /// </summary>
        public void MapColumns(kac context)
        {
            if (mappers == null)
            {
                return;
            }
            ColumnMetadata[] mapped = null;
            kac current = new kac(context.e, context.C);
            using (Cursor2<IColumnMapper> cursor = mappers.CreateEnumerator())
            {
                while (cursor.MoveNext())
                {
                    IColumnMapper mapper = cursor.Current;
                    mapper.KU(current);
                    if (current.n != null)
                    {
                        mapped = current.n;
                        current = new kac(context.e, mapped);
                    }
                    else
                    {
                        current = new kac(context.e, current.C);
                    }
                }
            }
            context.n = mapped;
        }

    }
}
