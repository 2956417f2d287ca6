/*
 * Decides whether two expressions match. It first requires SPh.YD to accept their sV() values,
 * then requires FtU.Pg to hold for either expression's F() against the other's E(), in either
 * direction.
 */
namespace rvp220Y
{
    internal sealed class SPC : SPU
    {
        public bool YP(Idj first, Idj second)
        {
            bool result;
            
            if (solutionComparer.YD(first.sV(), second.sV()))
            {
                bool firstIsAlias = FtU.Pg(first.F(), second.E()); // first as alias for second
                
                bool secondIsAlias = FtU.Pg(second.F(), first.E());
                
                result = firstIsAlias ? true : secondIsAlias;
            }
            else
            {
                result = false;
            }
            
            return result;
        }
        
        private SPh solutionComparer = new SPh();
    }
}
