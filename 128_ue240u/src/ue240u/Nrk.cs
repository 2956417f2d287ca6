/*
 * Implements GETDATE by returning whatever NkD.Sh gives for the same context and arguments.
 */
namespace ue240u
{
    internal class Nrk : Clr
    {
        public Nrk()
            : base("GETDATE", 6, 0, 0)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            NkD getDateFunction = new NkD();
            object result = getDateFunction.Sh(context, args);
            return result;
        }

    }
}
