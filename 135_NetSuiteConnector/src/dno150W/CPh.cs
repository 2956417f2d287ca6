/*
 * Each uP call creates and returns a new CPP instance, typed as PO.
 */
namespace dno150W
{
    internal sealed class CPh : sP
    {
        public override PO uP()
        {
            PO processor = new CPP();
            return processor;
        }
    }
}
