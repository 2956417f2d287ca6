namespace belmelia
{
    internal class AvG
    {
        private volatile bool isCanceled = false;

        public void A()
        {
            isCanceled = true;
        }

    }
}
