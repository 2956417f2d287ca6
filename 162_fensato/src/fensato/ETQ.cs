/*
 * Columns without Hk() are returned unchanged. A VdM is rebuilt from Hu() and S() only, and a Vdd
 * from its name and its arguments w(); any other column is returned as is.
 */
namespace fensato
{
    internal sealed class ETQ : global::fensato.SL
    {
        protected override global::fensato.VTf Np(global::fensato.VTf a)
        {
            if (!a.Hk())
            {
                return a;
            }
            if ((a is global::fensato.VdM))
            {
                return new global::fensato.VdM(a.Hu(), a.S());
            }
            else if ((a is global::fensato.Vdd))
            {
                global::fensato.Vdd func = (global::fensato.Vdd)a;
                return new global::fensato.Vdd(((global::fensato.VTf)func).S(), func.w());
            }
            else
            {
                return a;
            }
        }
    }
}
