/*
 * An Amn node that pairs an operand with a subquery, a flag and a mode; the base receives the
 * subquery wrapped in a new Auc. It reports BQ true and Bi false, and Bh does nothing. hE rebuilds
 * it from C(), a(), M() and k(), sharing the subquery instead of copying it.
 */
namespace dno230Y
{
    internal sealed class Amb : Amn
    {
        private readonly bool flag;

        private readonly AuG subquery;

        public Amb(Ame operand, AuG query, bool option, Acc mode) : base(operand, mode, (Ame)new Auc(query))
        {
            subquery = query;
            flag = option;
        }

        public override bool Bi()
        {
            bool result = false;
            return result;
        }

        public override bool BQ()
        {
            bool result = true;
            return result;
        }

        public override void Bh()
        {
        }

        public override void QP(AcV visitor)
        {
            visitor.QQ((AmD)(object)this);
        }

        public AuG a()
        {
            AuG result = subquery;
            return result;
        }

        public bool M()
        {
            bool result = flag;
            return result;
        }

        public override object hE()
        {
            object result = (object)new Amb(C(), a(), M(), k());
            return result;
        }
    }
}
