/*
 * Forwards each call unchanged to the wrapped m, except that belmeVan runs the base version first.
 * gEB first flushes any nonzero ken: it passes ken to b.y, Q.G and m.gEk, calls m.F, then clears
 * ken before forwarding the value.
 */
using System.Data.Common;
using System.Xml.Serialization;

namespace dwo240f
{
    internal sealed class OYh : OYT, OYX
    {
        public void gEu(bool enabled)
        {
            m.gEu(enabled);
        }


        public void gEN(bool enabled)
        {
            m.gEN(enabled);
        }


        /// <summary>
        /// The base class runs its own belmeVan before the wrapped m gets the call.
        /// </summary>
        public override void belmeVan()
        {
            base.belmeVan();
            m.belmeVan();
        }


        public void gEB(OYC value)
        {
            // Zero means nothing pending. With ken = 5, the calls b.y(5), Q.G(5) and m.gEk(5) run,
            // then m.F() and ken = 0, and only then m.gEB(value).
            bool noPending = ken == 0L;
            if (!noPending)
            {
                b.y(ken);
                Q.G(ken);
                m.gEk(ken);
                m.F();
                // Clearing ken means the next gEB skips this block unless ken is set again.
                ken = 0L;
            }
            m.gEB(value);
        }


        public void OD(byte[] buffer, int offset, int count)
        {
            m.OD(buffer, offset, count);
        }


        public void hf(int value)
        {
            m.hf(value);
        }


        public void gEM(int value)
        {
            m.gEM(value);
        }


        public void gqC()
        {
            m.gqC();
        }


        public void gqT()
        {
            m.gqT();
        }


        public void gEr(string text)
        {
            m.gEr(text);
        }


        public void gEk(long id)
        {
            m.gEk(id);
        }
    }
}
