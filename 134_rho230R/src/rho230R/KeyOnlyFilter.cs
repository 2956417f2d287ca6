/*
 * Wraps one boolean setting and writes it as a JSON object of type KeyOnlyFilter. Unlike most
 * filters here, Parse never throws: a bad parameter list simply yields false.
 */
using System;

namespace rho230R
{
    internal sealed class KeyOnlyFilter : WAM
    {
        public KeyOnlyFilter(bool keyOnlyValue)
        {
            this.keyOnlyValue = keyOnlyValue;
        }

        public static KeyOnlyFilter Parse(LAQ<String> parameters)
        {
            KeyOnlyFilter filter;

            // With exactly one entry, the value comes from KO.Rd with false as its second
            // argument. A null list or any other count gives false.
            if (parameters != null && parameters.Wa() == 1)
            {
                filter = new KeyOnlyFilter(KO.Rd(parameters.UO(0), false));
            }
            else
            {
                filter = new KeyOnlyFilter(false);
            }

            return filter;
        }

        private bool keyOnlyValue = false;

        public override String Rz()
        {
            WWM builder = new WWM();
            // The flag is lowercased from KO.Av and then written inside quotes, so it comes out as
            // a string, not as a bare boolean.
            builder.kW("{\"type\":\"KeyOnlyFilter\",\"value\":\"")
               .kW(KO.Av(keyOnlyValue).ToLower())
               .kW("\"}");

            String result = builder.ToString();
            return result;
        }
    }
}
