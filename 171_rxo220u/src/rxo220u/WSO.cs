/*
 * Holds two private strings that the constructor sets to empty.
 */
namespace rxo220u
{
    internal class WSO
    {
        private string first, second;
        public WSO() { this.first = ""; second = ""; }
    }
}
