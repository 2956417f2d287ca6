/*
 * Holds page tokens for later use; TakeTokens returns them all as an array and empties the list,
 * so each token is handed out once, and Clear discards them.
 */
namespace QueryEngine
{
    using System;

    /**
     * TokenList captures a list of execution-page-tokens.
     */
    internal class PageTokenList : Disposable
    {
        private ItemList<System.String> tokens = new ItemList<System.String>();

        public PageTokenList()
        {
        }

        public System.String[] TakeTokens()
        {
            System.String[] toks = tokens.ToArray();
            tokens.Clear();
            return toks;
        }

        public void Clear()
        {
            tokens.Clear();
        }
    }
}
