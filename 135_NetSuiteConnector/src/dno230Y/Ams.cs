/*
 * A logical negation over one operand. Bi reports the operand's own Bi, while Bh, visiting and
 * cloning are forwarded to the operand only when it is an AmD.
 */
using System;

namespace dno230Y
{
    internal sealed class Ams : AmD
    {
        private readonly Ame operand;

        public Ams(Ame inner)
        {
            operand = inner;
        }

        public override bool BQ()
        {
            bool result = true;
            return result;
        }

        public override void Bh()
        {
            if (((object)operand) is AmD expression)
            {
                expression.Bh();
            }
        }

        public override bool Bi()
        {
            bool result = operand.Bi();
            return result;
        }

        public override Ayq BU()
        {
            Ayq result = Ayq.H();
            // Folds only a Boolean operand whose Bi holds: TRUE becomes FALSE, and FALSE, or a
            // value Qz cannot read, becomes TRUE because the caught exception leaves isTrue false.
            // Every other case returns Ayq.H().
            if (operand.Bi())
            {
                Ayq value = operand.BU();
                if (Ayf.Boolean == value.M())
                {
                    bool isTrue = false;
                    try
                    {
                        isTrue = value.Qz(false);
                    }
                    catch (Exception)
                    {
                    }
                    result = (isTrue ? new Ayq(Ayf.Boolean, "FALSE") : new Ayq(Ayf.Boolean, "TRUE"));
                }
            }
            return result;
        }

        public override void QP(AcV visitor)
        {
            if (((object)operand) is AmD expression)
            {
                expression.QP(visitor);
            }
        }

        public Ame t()
        {
            Ame result = operand;
            return result;
        }

        public override object hE()
        {
            Ame copy = t();
            // An AmD operand is deep-copied; any other operand is shared with the copy.
            if (((object)copy) is AmD expression)
            {
                copy = (Ame)expression.hE();
            }
            object result = new Ams(copy);
            return result;
        }
    }
}
