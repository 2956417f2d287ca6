/*
 * Subclass of MUH with only one constructor, which passes its code and message unchanged to MUH.
 */
namespace cos160A
{
    internal class MUR : MUH
    {
        public MUR(int code, string message) : base(code, message)
        {
        }
    }
}
