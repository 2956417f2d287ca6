/*
 * Adds nothing to bID; it only passes the context to its base.
 */
namespace eg220n
{
    internal class bIJ : bID
    {
        public bIJ(bIw context)
            : base(context)
        {
        }
    }
}
