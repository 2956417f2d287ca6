/*
 * An Nz policy that adds tables under every usage except (ApC)3 and always descends, copying the
 * same way as ApK.
 */
namespace rso200w
{
    internal sealed class ApX : Nz
    {
        public Apq bl(Apq table, ApC usage)
        {
            Apq result = new Apq(table.H(), table.X(), table.m(), table.B());
            return result;
        }

        public bool bo(Apq table, ApC usage)
        {
            // ApF only passes usages 0, 1 and 2, so in that visitor this policy acts like ApK.
            bool result = !(usage == (ApC)3);
            return result;
        }

        public bool bu(Apq table, ApC usage)
        {
            bool result = true;
            return result;
        }

        public ApX()
        {
        }
    }
}
