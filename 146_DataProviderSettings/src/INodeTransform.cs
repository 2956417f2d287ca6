/*
 * Transforms one visitable node into another.
 */
namespace DataProviderSettings {
    internal interface INodeTransform {
        IVisitable Transform(IVisitable sc);
    }
}
