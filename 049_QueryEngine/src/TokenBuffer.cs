/*
 * Holds page tokens saved in a statestore. TakeTokens returns a snapshot array and empties the
 * list in one call, so readers that drain it each receive a given token only once.
 */
using System;

namespace QueryEngine
{
    internal class TokenBuffer : CacheEntry2
    {
        private TypedList<string> tokens = new TypedList<string>();

        public string[] TakeTokens()
        {
            string[] taken = this.tokens.ToArray();
            this.tokens.Clear();
            return taken;
        }

        public void ClearTokens()
        {
            this.tokens.Clear();
        }
    }
}
