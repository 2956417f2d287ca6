/*
 * Resolves a parsed expression into a value expression.
 */
namespace AccessDataProvider {
    internal interface IItemResolver {
        IValueExpression Resolve(IExpression expression);
    }
}
