/*
 * Produces PKCE values: a code verifier built from pieces returned by fc.t, and a challenge method
 * and challenge chosen by settings.OC().
 */
namespace fn220P
{
    internal class PkceHelper
    {
        /// <summary>
        /// Generates a PKCE Code Verifier.
        /// </summary>
        /// <returns>PKCE Code Verifier.</returns>
        public static string GenerateCodeVerifier()
        {
            // Five calls to fc.t are concatenated, and a call that throws hb is skipped, so the
            // verifier can have fewer than five pieces or even be empty.
            kqk verifier = new kqk();
            int count = 0;
            while (count < 5)
            {
                try
                {
                    verifier.Tz(fc.t());
                }
                catch (hb)
                {
                }

                count++;
            }

            string result = verifier.ToString();
            return result;
        }

        public static string GetCodeChallengeMethod(Iuw settings)
        {
            string method;
            if (settings.OC() == 1)
            {
                method = "S256";
            }
            else
            {
                method = "plain";
            }

            return method;
        }

        public static string GetCodeChallenge(Iuw settings)
        {
            string verifier = settings.Ov();
            string challenge;
            // When OC() is 1, the challenge is the SHA-256 hash of the verifier's bytes encoded
            // with fc.UL, matching the "S256" method; any other value sends the verifier
            // unchanged, matching "plain".
            if (settings.OC() == 1)
            {
                byte[] bytes = fc.PO(verifier);
                byte[] hash = yy.t("SHA-256", bytes);
                challenge = fc.UL(hash);
            }
            else
            {
                challenge = verifier;
            }

            string result = challenge;
            return result;
        }
    }
}
