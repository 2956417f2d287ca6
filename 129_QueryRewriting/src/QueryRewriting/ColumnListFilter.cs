/*
 * In the Assignment phase, keeps only the ColumnReference2 items of a list, runs
 * QueryNormalizer.ResolveAmbiguousColumns over them and returns them as a new list, so items of
 * any other type are left out. In every other phase the base rewriter handles the list.
 */
namespace QueryRewriting
{
    internal class ColumnListFilter : QueryRewriter
    {
        protected override ItemList<T> RewriteList<T>(ItemList<T> result)
        {
            if (CurrentPhase != NodeKind.Assignment) {
                return base.RewriteList(result);
            }

            ItemList<ColumnReference2> filter = new ItemList<ColumnReference2>();

            foreach (T n in result) {
                if (n is ColumnReference2) {
                    filter.Add((ColumnReference2)(object) n);
                }
            }

            QueryNormalizer.ResolveAmbiguousColumns(filter);
            
            ItemList<T> rt=new ItemList<T>();
            foreach (ColumnReference2 column in filter) {
                rt.Add((T)(object) column);
            }

            return rt;
        }
    }
}
