/*
 * Maps one pattern token: n is the token that hlU.i looks for, and V, returned by D, is the .NET
 * format text that replaces it.
 */
namespace owo230N {
    internal sealed class DateFormatElement {
        public string n;
        public string K;
        public string V;
        public DateFormatElement(string name, string pattern, string netPattern) {
            n = name;
            K = pattern;
            V = netPattern;
        }

        public string D() {
            return V;
        }
    }
}
