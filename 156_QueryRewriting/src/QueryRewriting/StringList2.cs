/*
 * Returns k(0) as a string array through ku; no constructor here passes a D value.
 */
namespace QueryRewriting
{
    internal sealed class StringList2 : EncodedValue
    {
        public string[] Items()
        {
            return ku(k(0));
        }
    }
}
