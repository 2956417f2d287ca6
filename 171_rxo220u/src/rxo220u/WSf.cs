/*
 * Holds two strings, set by the one-argument overloads of i and b and read back by the
 * parameterless ones.
 */
using rxo220u;
namespace rxo220u
{
    internal sealed class WSf
    {
        private string first;
        private string second;
        public void i(string value) { first = value; }
        public void b(string value) { second = value; }
        public string i() { string value = first; return value; }
        public string b() { string value = second; return value; }
        /// <summary>
        /// Nulls both strings before calling Y on y and n.
        /// </summary>
        public void A() { b(null); i(null); y.Y(); n.Y(); }
        public WSS y = new WSS();
        public WSS n = new WSS();
    }
}
