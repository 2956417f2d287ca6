/*
 * Accepts a statement whose current token is LOCK, COMMIT, ROLLBACK or UNLOCK and throws for any
 * other keyword.
 */
using System;
namespace reo150R
{
    internal sealed class GWt : Mz
    {
        private string target;

        public GWt(zG tokens)
        {
            zW token = tokens.b();
            if (token.Equals("LOCK"))
            {
            }
            else if (!token.Equals("COMMIT") && !token.Equals("ROLLBACK") && !token.Equals("UNLOCK"))
            {
                // Throws the exception GFY.w builds, with the unrecognised token text inserted
                // into the message.
                throw GFY.w("Macro", "Unrecognized keyword: '{0}'.", new object[]
                {
                    token.bky
                });
            }
        }

        public string T()
        {
            return this.target;
        }
    }
}
