/*
 * Contract that accepts an IEventVisitor passed in by the caller.
 */
namespace Ado.Email {
    internal interface IVisitorHost {
        void Accept(IEventVisitor visitor);
    }
}
