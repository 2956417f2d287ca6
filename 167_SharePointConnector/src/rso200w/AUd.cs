/*
 * An AGr subtype that passes its source and columns straight to the base constructor.
 */
namespace rso200w
{
    internal class AUd : AGr
    {
        public AUd(Apj source, ABy<ABj> columns)
            : base(source, columns)
        {
        }
    }
}
