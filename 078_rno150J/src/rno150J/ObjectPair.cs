/*
 * Creates two pOO instances per pair; no member reads them.
 */
namespace rno150J
{
    internal class ObjectPair
    {
        private pOO first = new pOO();
        private pOO second = new pOO();

        public ObjectPair()
        {
        }
    }
}
