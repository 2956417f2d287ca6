/*
 * An Nz policy that adds every table under every usage and always descends. bl copies a table with
 * H, X, m and B through the four-argument Apq constructor.
 */
namespace rso200w
{
    internal sealed class ApK : Nz
    {
        public Apq bl(Apq table, ApC usage)
        {
            Apq result = new Apq(table.H(), table.X(), table.m(), table.B());
            return result;
        }

        public bool bo(Apq table, ApC usage)
        {
            bool result = true;
            return result;
        }

        public bool bu(Apq table, ApC usage)
        {
            bool result = true;
            return result;
        }

        public ApK()
        {
        }
    }
}
