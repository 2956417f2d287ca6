/*
 * Wraps a CJS value as a Cor node whose visitor calls go to the Cor overload, whose two boolean
 * checks return false, whose pB returns CmA.D(), and whose EQ does nothing.
 */
namespace eo160m
{
    using DD;
    using pw;

    internal sealed class CoW : Cor
    {
        private readonly CJS inner;

        public CoW(CJS inner)
        {
            this.inner = inner;
        }

        public override void pX(WZ visitor)
        {
            // The cast makes the visitor take its Cor overload of @is.
            visitor.@is((Cor)this);
        }

        public override bool pr()
        {
            var result = false;
            return result;
        }

        public override CmA pB()
        {
            var result = CmA.D();
            return result;
        }

        public override bool ET()
        {
            var result = false;
            return result;
        }

        public override void EQ()
        {
        }

        public CJS F()
        {
            var result = this.inner;
            return result;
        }

        public override object pG()
        {
            // The new wrapper holds the same CJS reference.
            var result = (object)new CoW(this.F());
            return result;
        }
    }
}
