/*
 * Computes the same ticks as NeN over the whole string, w + (parts[0]*y + parts[1]) / C, but
 * builds the uB with true as its third argument. A null value yields null.
 */
namespace owo240q
{
    
    internal sealed class Nef : Nem
    {
        
        public override object Ot(string value)
        {
            long[] parts;
            long ticks;
            object result;
            bool hasValue;
            hasValue = (value != null);
            if (hasValue)
            {
                parts = this.q(value, ".", value.Length);
                ticks = (Nem.w + (((parts[0] * Nem.y) 
                                + parts[1]) 
                                / Nem.C));
                result = new uB(ticks, false, true);
            }
            else
            {
                result = null;
            }
            return result;
        }
    }
}
