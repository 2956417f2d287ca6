/*
 * Has no settings: Create returns a new instance, and Rz always returns the same fixed JSON object
 * naming FirstKeyOnlyFilter.
 */
using System;


namespace rho230R
{
    internal sealed class FirstKeyOnlyFilter : WAM
    {
        public static FirstKeyOnlyFilter Create()
        {
            FirstKeyOnlyFilter filter = new FirstKeyOnlyFilter();
            return filter;
        }

        public override String Rz()
        {
            String result = "{\"type\":\"FirstKeyOnlyFilter\"}";
            return result;
        }
    }
}
