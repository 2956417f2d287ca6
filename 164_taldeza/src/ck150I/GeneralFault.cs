/*
 * Offers three constructors that pass their arguments unchanged to lSM; the parameterless one
 * passes 0.
 */
namespace ck150I
{
    class GeneralFault : lSM
    {
        public GeneralFault()
            : base(0)
        {
        }
        public GeneralFault(int a, string b)
            : base(a, b)
        {
        }
        public GeneralFault(string a)
            : base(a)
        {
        }
    }
}
