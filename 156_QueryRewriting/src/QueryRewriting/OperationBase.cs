/*
 * Base operation whose Execute does nothing unless a subclass overrides it.
 */
namespace QueryRewriting
{
    class OperationBase
    {
        public OperationBase() {
        }
        public virtual void Execute(Connection commandThread) {
        }
    }
}
