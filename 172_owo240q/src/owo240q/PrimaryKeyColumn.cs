/*
 * Holds seven strings that the constructor copies in order into i, M, j, u, q, d and e without any
 * checks, so null arguments are stored as null.
 */
namespace owo240q
{
    
    internal sealed class PrimaryKeyColumn
    {
        
        public string i;
        
        public string M;
        
        public string j;
        
        public string u;
        
        public string q;
        
        public string d;
        
        public string e;
        
        public PrimaryKeyColumn(string first, string second, string third, string fourth, string fifth, string sixth, string seventh)
        {
            this.i = first;
            this.M = second;
            this.j = third;
            this.u = fourth;
            this.q = fifth;
            this.d = sixth;
            this.e = seventh;
        }
    }
}
