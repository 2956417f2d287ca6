/*
 * Advances the buffer's counter and, while it is below 100, stores a new item holding both values
 * and the consumer at that index; otherwise calls wa.
 */
namespace Buffering
{
    partial class ItemEnqueuer
    {
        static void Enqueue(BoundedBuffer buffer, int first, int second, Consumer consumer)
        {
            Item item = new Item();
            buffer.k = buffer.k + 1;

            // A counter of 99 becomes 100 above, so nothing is stored.
            bool hasRoom = buffer.k < 100;
            if (!hasRoom)
                wa(buffer, consumer);
            else
            {
                buffer.Q[buffer.k] = item;
                item.o = first;
                item.S = second;
                item.k = consumer;

            }

            return;
        }
    }
}
