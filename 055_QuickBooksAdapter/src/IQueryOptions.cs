/*
 * Query options: a strict-mode toggle, case sensitivity, name quoting, per-column constraints, and
 * a support test for each feature.
 */
namespace QuickBooksAdapter {
    interface IQueryOptions {
        void SetStrict(bool strict);
        bool IsStrict();
        bool IsCaseSensitive();
        string Quote(string name);
        FdC GetConstraint(ColumnDef column);
        bool Supports(FAy feature);
    }
}
