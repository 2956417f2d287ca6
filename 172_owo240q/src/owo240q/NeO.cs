/*
 * Works like the other Nem converters but does not add w: ticks are (parts[0]*y + parts[1]) / C,
 * so parts {2, 0} give 20000000. A null value yields null.
 */
namespace owo240q
{
    internal sealed class NeO : Nem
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
                ticks = (((parts[0] * Nem.y) 
                            + parts[1]) / Nem.C);
                result = new uB(ticks, false, false);
            }
            else
            {
                result = null;
            }
            return result;
        }
    }
}
