/*
 * Abstract base whose subclasses build a visitable node from a name and a string value.
 */
namespace DataProviderSettings {
    internal abstract class ExprNode {
        protected internal abstract IVisitable CreateNode(string name, string value);
    }
}
