/*
 * A sets a volatile flag, so other threads see the cancellation without locking.
 */
namespace belmelia
{
    internal class CancelFlag
    {
        private volatile bool isCanceled = false;

        public void A()
        {
            isCanceled = true;
        }

    }
}
