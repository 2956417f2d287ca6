/*
 * Provides the concrete column operand, built from column info or copied from another operand. The
 * info constructor sets the pseudo-column flag from the IsPseudoColumn property of the metadata
 * node. The copy constructor also carries over result index, position and pseudo flag. Em writes
 * the operand as a bracketed reference, such as [t].[id] for label t and name id.
 */
namespace dwo220T
{
    class Poj : Paz
    {
        public Poj(gHa info, PWn expr, gfE type): this((gHW)info, info.Eq(), info.Eh(), type, info.Em(), null, expr)
        {
            gHC im = info.EK();
            gnx important;
            bool b2 = im == null;
            if (!b2)
            {
                important = im.Eh();
                b2 = important == null;
                if (!b2)
                {
                    Eh(Pfr.vg(important.qj("IsPseudoColumn"), "true"));
                }
            }
        }
        protected Poj(Pay source): this(source.hR(), source.hS(), source.hn(), source.hd(), source.BY(), source.Bc(), source.BB())
        {
            PR(source.BA());
            // Pv passes the position to the parent when one exists, so the copy stores it itself
            // only when it has no parent.
            this.Pv(source.BZ());
            Eh(source.gn());
        }
        protected Poj(gHW resolver, gHW field, string name, gfE type, string qualifier, string label, PWn expr): base(resolver, field, name, type, qualifier, label, expr)
        {
        }
        public override void Eg(Pay other){
            // When other.Bm() is true, nothing is adopted. Otherwise, equal copy indexes first
            // call PbS.H with the current name and type, and then the copy index, name and type of
            // other are taken over.
            bool c0 = !other.Bm();
            if (!c0) {
                return;
            }
            c0 = !(hq() == other.hq());
            if (!c0) {
                PbS.H(this.hn(), this.hd());
            }
            F(other.hq());
            G(other.hn());
            this.EP(other.hd());
        }
        protected override Paz hE()
        {
            Paz a = new Poj((Pay)this);
            return a;
        }
        public override string ToString()
        {
            string a;
            object[] parts = new object[7];
            parts[0] = "<";
            parts[1] = hn();
            parts[2] = ":";
            parts[3] = hd();
            parts[4] = ":";
            parts[5] = Bc();
            parts[6] = ">";
            a = string.Concat(parts);
            return a;
        }
        public override Pkl Em(Pkl builder){
            Pkl a;
            bool b0 = Pfr.gK(Bc());
            if (!b0) {
                builder = D(builder, this.Bc()).hA(".");
            }
            a = D(builder, this.hn());
            return a;
        }
        public override void gd()
        {
            // empty method
        }
        public static Pkl D(Pkl builder, string text)
        {
            // The text goes through glj.s with the bracket characters before it is wrapped in [
            // and ].
            text = glj.s(text, "[", "]");
            builder.hA("[").hA(text).hA("]");
            Pkl a = builder;
            return a;
        }
    }
}
