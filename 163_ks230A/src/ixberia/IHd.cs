/*
 * Subclass of IHI that changes nothing, so columns are built exactly as IHI builds them.
 */
namespace ixberia
{
    internal class IHd : IHI
    {
        public IHd() : base()
        {
        }
    }
}
