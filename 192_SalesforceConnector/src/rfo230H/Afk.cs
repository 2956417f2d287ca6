/*
 * Condition set labelled IN(targets) whose elements describe target columns. M extracts their
 * expressions when all of them belong to the given column set, and bP returns a row structure when
 * there are several targets.
 */
using Ie4Ln;
using Q0gPW;
using AaZgl;

namespace rfo230H
{
    internal sealed class Afk : AMo
    {
        public Afk(Asf coll) : base("IN(targets)", coll, true)
        {
        }

        public IQE[] M(IfZ keepColumns)
        {
            IQE[] ct = new IQE[base.Kw()];

            int ix = 0;

            foreach (var o in this)
            {
                // An element that is not an AMJ, or whose oH().a() differs from keepColumns.a()
                // under AkL.e, makes the whole result null.
                if (o is AMJ == false || !AkL.e(((AMJ)(object)o).oH().a(), keepColumns.a()))
                {
                    return null;
                }

                ct[ix++] = (((AMJ)(object)o).oK());
            }

            return ct;
        }

        public override bool ro()
        {
            return true;
        }

        public override bool ry()
        {
            // Walks rb() up to the outermost set; a set with no parent answers false.
            Asf kopc = this ;

            while (kopc.rb() != null)
            {
                kopc = kopc.rb();
            }

            return kopc != this && kopc.ry();
        }


        public override bool UA()
        {
            foreach (var chs in this.rr())
            {
                if (chs.UA())
                    return true;
            }
            return false;
        }
        
        public override AMH bP(bool removeOrdFunc)
        {
            // More than one target column needs a row structure (BrareTec) instead of one value.
            AMH nskj = Kw() > 1 ? new BrareTec() : base.bP(removeOrdFunc);
            return nskj;
        }
    }
}
