/*
 * Checks whether a value row can become an expression, then creates it.
 */
namespace AccessDataProvider {
    internal interface IPairFactory {
        IExpression Create(IValueRow row);
        bool CanCreate(IValueRow row);
    }
}
