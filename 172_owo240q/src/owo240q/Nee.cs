/*
 * Answers null from rW for every column it is given.
 */
namespace owo240q
{
    internal class Nee : emf
    {
        
        public override string rW(mmk column)
        {
            string result;
            result = null;
            return result;
        }
    }
}
