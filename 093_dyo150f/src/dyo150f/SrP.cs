/*
 * Implements an rsb:break element. Construction rejects any attributes. Running it calls
 * request.R() and request.id with the element's cho, then always throws SrZ carrying the element,
 * so qI never returns normally.
 */
namespace dyo150f
{
    internal sealed class SrP : Srr
    {
        private SFv element;

        public SrP(SFv elmt)
        {
            this.element = elmt;
            if (elmt.X != null && elmt.X.w() != 0)
            {
                throw new SrY("rsb:break", "rsb:break" +
                        " should not have any attributes.", this.element);
            }
        }
        public void qI(SiM request)
        {
            request.R();
            request.id(this.element.cho);
            throw new SrZ(this.element);
        }
    }
}
