/*
 * Holds a volatile stopped flag that V sets to true.
 */
namespace ba
{
    internal class StopFlag
    {
        private volatile bool stopped = false;

        public void V()
        {

            stopped = true;
        }
    }
}
