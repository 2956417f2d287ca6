/*
 * Stop flag that L sets to true; volatile, so a thread polling it sees the write.
 */
namespace rys220G
{
    class His
    {
        public void L()
        {
            this.stopped = true;
        }

        private volatile bool stopped = false;
    }
}
