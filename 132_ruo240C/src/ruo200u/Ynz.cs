namespace ruo200u
{
    /// <summary>
    /// Holds a string that is never null: v stores "" for null, so M and D are always safe to call.
    /// </summary>
    internal sealed class Ynz
    {
        private string value = "";
        public int M()
        {
            int length = this.value.Length;
            return length;
        }
        public int L()
        {
            this.value = "";
            int result = 0;
            return result;
        }
        public string D()
        {
            string current = this.value;
            return current;
        }
        public int v(string text)
        {
            this.value = text == null ? "" : text;
            int result = 0;
            return result;
        }
    }
}
