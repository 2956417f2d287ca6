/*
 * Accepts a visitor, which can then act on this object.
 */
namespace AccessDataProvider {
    internal interface IVisitable {
        void Accept(IVisitor visitor);
    }
}
