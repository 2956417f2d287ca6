/*
 * Narrows the select list to its NamedReference items. In the SelectList step every other item is
 * dropped, the remaining columns are handed to ErrorPolicy.i, and a new list of the same element
 * type is rebuilt from them in their original order; other steps go to the base rewriter.
 */
using System;

#pragma warning disable CS1591

namespace QueryRewriting {
    internal class ColumnListFilter : BaseRewriter {
        protected override ColumnCollection<T> RewriteList<T>(ColumnCollection<T> list) {
            if (currentStep != BindingContext.SelectList) {
                return base.RewriteList<T>(list);
            }
            ColumnCollection<NamedReference> columns = new ColumnCollection<NamedReference>();
            ListEnumerator<T> items = list.N();
            try {
                while (items.MoveNext()) {
                    T item = items.Current;
                    // Items of any other type are left out of the result.
                    if (item is NamedReference) {
                        columns.Add((NamedReference)(object)item);
                    }
                }
            } finally {
                if (items != null) {
                    ((IDisposable)items).Dispose();
                }
            }
            ErrorPolicy.i(columns);
            ColumnCollection<T> result = new ColumnCollection<T>();
            ListEnumerator<NamedReference> checkedColumns = columns.N();
            try {
                while (checkedColumns.MoveNext()) {
                    NamedReference column = checkedColumns.Current;
                    // The double cast through object is needed because T has no constraint
                    // relating it to NamedReference.
                    result.Add((T)(object)column);
                }
            } finally {
                if (checkedColumns != null) {
                    ((IDisposable)checkedColumns).Dispose();
                }
            }
            return result;
        }
    }
}
