/*
 * Subclasses hiW without adding members; its single constructor passes an int and a string
 * straight to hiW.
 */
namespace rgo150p
{
    internal class hiR : hiW
    {   
        public hiR(int a, string b) : base(a, b) { }
    }
}
