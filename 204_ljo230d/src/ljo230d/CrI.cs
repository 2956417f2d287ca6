/*
 * Builds a CNK whose column array l is set directly from the given uNu array.
 */
namespace ljo230d
{
    internal sealed class CrI : CNK
    {
        public CrI(DJ b, GI c, uNu[] d): base(b, c)
        {
            this.l = d;
        }
    }
}
