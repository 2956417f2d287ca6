/*
 * Hey.Ow request on a connection, built inactive with sync on and no context.
 */
namespace fpp240k
{
    internal sealed class HeD : HeH
    {
        public HeD(NBq connection)
            : base(Hey.Ow, false, true, connection, null)
        {
        }
    }
}
