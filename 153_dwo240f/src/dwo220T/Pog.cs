/*
 * Wraps a Pay so that it takes its place in the parse tree and reads values from a row bound
 * later. The constructor splices the wrapper between the wrapped operand and its old parent. PX
 * and Bh forward to the wrapped operand, Bg exposes it as the only child, and Pw yields Par.O
 * until Ei binds a row.
 */
using System.Reflection.Emit;

namespace dwo220T
{
  /** Wraps a {@link Pay Pay} and takes its place in the
	* parse tree.
	*/
    class Pog : Poj
    {
        private Pay inner;

        private Pag boundRow;
        /** construtor
	* @param wrapped the encapsulated parameter node
	*/
        public Pog(Pay wrapped): base(wrapped)
        {
            PWn c1 = wrapped.BB();
            wrapped.EB(this);
            bool c0 = c1 == null;
            if (!c0)
            {
                // The old parent is asked to swap its child for this wrapper, after the wrapped
                // operand's parent has already been set to this.
                c1.Ru(wrapped, this);
            }
            inner = wrapped;
        }
        public override void PX(Pat context)
        {
            inner.PX(context);
        }

        public override PWl Pw(Pag row)
        {
            // The row passed in is ignored, and the bound row is used instead.
            PWl b0 = boundRow == null ? Par.O : base.Pw(boundRow);
            return b0;
        }
        public override bool Bh()
        {
            bool b1 = inner.Bh();
            return b1;
        }
        protected override Paz hE()
        {
            Paz a = new Pog(inner);
            return a;
        }
        public override gCx<PWk> Bg()
        {
            gCx<PWk> title = new gCx<PWk>();
            title.Add(inner);
            gCx<PWk> a = title;
            return a;
        }
        public override void Ru(PWk previous, PWk replacement)
        {
            // Only a Pay replacing the current inner operand is accepted; other calls are ignored.
            bool b0 = !(previous == inner && replacement is Pay);
            if (!b0)
            {
                inner = (Pay)replacement;
            }
        }
        public override PWn BB()
        {
            PWn b1 = base.BB();
            return b1;
        }
        public void Ei(Pag row)
        {
            boundRow = row;
        }

        public Pay J(){
            Pay a = inner;
            return a;
        }
    }
}
