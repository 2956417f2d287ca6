/*
 * Record for one filter entry: column name, option code, low and high values, and an input index
 * that defaults to -1.
 */
using System;

namespace rys220G
{
    class FilterOption
    {
        public String I = "";
        public String K = "";
        public String g = "";
        public String b = "";
        public int dol = -1;

        public FilterOption() { }

        public FilterOption(String name, String option, String low, String high, int index) { this.I = name; this.K = option; this.g = low; this.b = high; this.dol = index; }
    }
}
