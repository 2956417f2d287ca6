/*
 * Factory override: each br call returns a new HCx instance.
 */
using rms150b;
using rms150f;
using rms150g;
using Microsoft.Win32;

namespace dratenix
{
    internal sealed class HCe : Nx
    {
        public override SK br()
        {
            return new HCx();
        }
    }
}
