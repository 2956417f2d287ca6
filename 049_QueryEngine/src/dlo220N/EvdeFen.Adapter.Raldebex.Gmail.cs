/*
 * Reuses the base behavior of jE but returns the base result wrapped in an oWR.
 */
namespace dlo220N
{
    internal sealed class oWY : oWN
    {
        public oWY(oWV owner, ohh settings)
            : base(owner, settings)
        {
        }

        public override oiS jE(okg command, QSN options)
        {
            // Casting through object means a non-null base result that is not an oWk throws
            // InvalidCastException.
            oWk result = (oWk)(object)base.jE(command, options);
            oiS wrapped = new oWR(result);
            return wrapped;
        }
    }
}
