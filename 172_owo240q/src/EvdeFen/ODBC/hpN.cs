/*
 * Wraps a single string, set at construction and read back through O.
 */
using System;

namespace EVDEFEN.ODBC
{
    internal sealed class hpN
    {
        private String value;
        public hpN(String value)
        {
            this.value = value;
        }

        public String O()
        {
            return value;
        }
    }
}
