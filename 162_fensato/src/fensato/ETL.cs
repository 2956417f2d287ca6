/*
 * Accepts only a VMX literal that passes dp() and whose value has NULL type; any other expression
 * gives false.
 */
namespace fensato
{
    internal sealed class ETL : global::fensato.ETr
    {
        public bool yz(global::fensato.VTM co)
        {
            if (!(co is global::fensato.VMX))
            {
                return false;
            }
            // Must be a literal.
            global::fensato.VMX val = (global::fensato.VMX)co;
            if (!val.dp())
            {
                return false;
            }
            global::fensato.VMN vnt = val.dz();
            return vnt.U() == global::fensato.VMA.NULL;
        }
    }
}
