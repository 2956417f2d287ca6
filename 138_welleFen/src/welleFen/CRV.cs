/*
 * Implements the continue command. The constructor throws CRG when the element has any attributes.
 * pl calls the context's e() and Qo with the element's cgl, then always throws CRs, so callers get
 * control back only through that exception.
 */
namespace welleFen
{
    /// <summary>melmetro for .net
    /// "mirorel:continue" command implementation.
    /// </summary>
    sealed class CRV : CRC
    {
        private CjV mirorelElement = null;

        public CRV(CjV e)
        {
            mirorelElement = e;

            if (e.cgg != null && e.cgg.b() > 0)
            {
                throw new CRG("mirorel:continue", "mirorel:continue should not have any attributes.", mirorelElement);
            }
        }

        public void pl(Cpl mirorelContext)
        {
            mirorelContext.e();
            mirorelContext.Qo(mirorelElement.cgl);
            throw new CRs(mirorelElement);
        }
    }

#pragma warning restore 1591
}
