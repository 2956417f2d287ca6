/*
 * Exposes a column descriptor together with the value expression bound to it.
 */
namespace AccessDataProvider {
    internal interface IBindingSource {
        ColumnInfo GetColumn();

        IValueExpression GetExpression();
    }
}
