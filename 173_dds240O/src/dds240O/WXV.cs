/*
 * Fixed-width variant of the WXX parser. A tag ends when the buffer reaches the tag length taken
 * from the WXO layout, and while a definition with a positive v() is set, a segment ends when the
 * buffer reaches that length instead of at a delimiter. When no definition is set and exactly two
 * characters are buffered, that text goes to the layout through pOO and o notifies the handler.
 */
namespace dds240O
{
    internal sealed class WXV : WXX
    {
        public WXV(WXO e)
        {
            this.layout = e;
            tagLength = this.layout.pLM();
            fieldLength = (-1);
        }
        private int tagLength;
        private int fieldLength;
        private WXO layout;
        public override void pOe(WRk e)
        {
            base.pOe(e);
            bool f = (!((e) == null));
            if (f)
                fieldLength = (e.v());
        }
        public override void pLr()
        {
            // At end of input, text still pending in element state is pushed through pOV('\n')
            // before the base emits the segment.
            bool e = (((g() != 1) || (!(R() > 0))));
            if (!e)
                pOV('\n');
            base.pLr();
        }
        protected internal override bool pOG(char e)
        {
            bool f = ((((fieldLength <= 0))) ? base.pOG(e) : R() == fieldLength);
            return f;
        }
        protected internal override bool pOy(char e)
        {
            // Never treats a character as a tag terminator, so tags end only by length in bS.
            bool f = (false);
            return f;
        }
        protected internal override void bS(WXC e, char f)
        {
            base.bS(e, f);
            bool i = (!(R() == tagLength));
            if (!i)
                bc(e, false);
        }
        protected internal override void bc(WXC e, bool f)
        {
            fieldLength = (-1);
            base.bc(e, f);
        }
        protected internal override void pOV(char e)
        {
            base.pOV(e);
            bool f = ((((((this.layout) == null) || (!((v()) == null)))) || (!(R() == 2))));
            if (!f)
            {
                (this.layout).pOO(J());
                o(this.layout);
            }
        }
    }
}
