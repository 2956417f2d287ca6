/*
 * Its only constructor passes an int and a string unchanged to the lSM base constructor.
 */
namespace ck150I
{
    class SpecificFault : lSM
    {
        public SpecificFault(int a, string b) : base(a, b)
        {
        }
    }
}
