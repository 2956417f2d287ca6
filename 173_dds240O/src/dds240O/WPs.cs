/*
 * Holds a plain set of public fields with fixed starting values and no behavior.
 */
using System;

namespace dds240O
{
    internal sealed class WPs
    {
        public bool x = true;
        public long M = 0;
        public dmg j = null;
        public String a = "";
        public String G = "";
        public String E = "";
        public String n = "";
        public bool Y = false;
    }
}
