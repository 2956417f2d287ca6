/*
 * Holds an optional node collection handle; Clear calls Nc on it when one is set, then drops the
 * reference.
 */
namespace QueryEngine
{
    internal class PendingRequestSlot : Disposable
    {
        public void Clear()
        {
            bool empty = Handle == null;
            if (!empty)
            {
                Handle.Nc();
                Handle = null;
            }
        }
        public INodeCollection Handle = null;
        public PendingRequestSlot() { }
    }
}
