/*
 * Fixed-size word list that PersonNameParser fills while splitting a name; TokenCount never goes
 * past nine.
 */
namespace QuickBooksAdapter
{
    internal sealed class NameTokenList
    {
        public string[] Tokens;
        public int TokenCount;

        internal NameTokenList()
        {
            this.Tokens = new string[10];
            this.TokenCount = 0;
        }

        internal void Add(string token)
        {
            this.Tokens[this.TokenCount] = token;
            if (this.TokenCount < 9)
            {
                this.TokenCount++;
            }
        }

        /// <summary>
        /// Joins tokens first through last inclusive with single spaces; when first is above last,
        /// only Tokens[first] is returned.
        /// </summary>
        internal string JoinTokens(int first, int last)
        {
            string text = this.Tokens[first];
            while (first < last)
            {
                first++;
                text = text + " " + this.Tokens[first];
            }
            return text;
        }
    }
}
