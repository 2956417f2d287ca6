/*
 * Converts a timestamp_tz string to a uB. A null value yields null, and a value with no space
 * throws fL naming the value and the type. Otherwise the text before the first space is split at
 * "." and turned into ticks as w + (parts[0]*y + parts[1]) / C.
 */
namespace owo240q
{
    
    using System;
    
    internal sealed class NeG : Nem
    {
        
        public override object Ot(string value)
        {
            int spaceIndex;
            long[] parts;
            long ticks;
            object result;
            bool flag;
            flag = (value != null);
            if (flag)
            {
                spaceIndex = value.IndexOf(" ");
                flag = (spaceIndex < 0);
                if (flag)
                {
                    string[] args;
                    args = new string[2];
                    args[0] = value;
                    args[1] = "timestamp_tz";
                    throw new fL("CoreException", JQ.Wg("Failed to convert the value \'{0}\' to type \'{1}\'.", args));
                }
                // Passing spaceIndex as q's length makes the spans handed to JQ.v end at the
                // space, so nothing after it reaches the ticks.
                parts = this.q(value, ".", spaceIndex);
                ticks = (Nem.w 
                            + ((parts[0] * Nem.y) 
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
