/*
 * Converts a string to a DateTime by adding the day count from JQ.Ax (fallback 0) to env, which is
 * 1970-01-01. A count of 3 gives 1970-01-04, and null gives null.
 */
namespace owo240q
{
    internal sealed class NeR : Nem
    {
        
        public override object Ot(string value)
        {
            long days;
            object result;
            bool hasValue;
            hasValue = (value != null);
            if (hasValue)
            {
                days = JQ.Ax(value, 0L);
                result = Nem.env.AddDays(((double)(days)));
            }
            else
            {
                result = null;
            }
            return result;
        }
    }
}
