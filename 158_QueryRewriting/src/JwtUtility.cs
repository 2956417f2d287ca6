/*
 * Static helpers for token handling: SplitTokenParts breaks a token at each '.' into a StringList,
 * ReadStreamInto reads a CipherStream into a TextBuffer in 131072-byte chunks, and LoadCertificate
 * puts the EC key parameters that EcdsaVerifier.NQ gets from a certificate into a
 * CertificateHolder.
 */
using System.IO;

namespace QueryRewriting {
    internal sealed class JwtUtility {
        /// <summary>
        /// Adds to parts without clearing it first; IsEncryptedToken and IsSignedToken each pass a
        /// new list, so their part counts are exact.
        /// </summary>
        public static void SplitTokenParts(string token, StringList parts) {
            LineReader tokenizer = new LineReader();
            tokenizer.N(token, ".");
            tokenizer.k(false);
            while (tokenizer.VlT()) {
                parts.j(tokenizer.VlV());
            }

        }

        public static void ReadStreamInto(CipherStream stream, TextBuffer output) {
            int count = 0;
            byte[] array = new byte[131072];
            try {
                // The loop ends once VOR returns zero or less; an IOException becomes As4Exception
                // 113 with As4Exception.t(e) appended to its message.
                while ((count = stream.VOR(array)) > 0) {
                    output.F(array, count);
                }

            } catch (IOException e) {
                throw new As4Exception(113, "An I/O exception has occurred: " + As4Exception.t(e));
            }
        }

        public static CertificateHolder LoadCertificate(CertificateFingerprint certificate) {
            CertificateHolder holder = new CertificateHolder();
            EcKeyParameters keyParameters = EcdsaVerifier.NQ(certificate);
            holder.i(keyParameters, true);
            return holder;
        }
    }
}
