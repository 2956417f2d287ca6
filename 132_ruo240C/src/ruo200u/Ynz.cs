/*
 * Holds a single string that is never null: v stores "" in place of null, L clears it, M returns
 * its length and D returns it. The setters return 0 as a status.
 */
namespace ruo200u
{
    internal sealed class Ynz
    {
        private string value = "";
        public int M()
        {
            return this.value.Length;
        }
        public int L()
        {
            this.value = "";
            return 0;
        }
        public string D()
        {
            return this.value;
        }
        public int v(string text)
        {
            this.value = text == null ? "" : text;
            return 0;
        }
    }
}
