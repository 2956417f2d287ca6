/*
 * Builds a salted challenge response from a user name and password. U joins byte arrays, hm
 * supplies the digest object g, and d runs two rounds through g. The inner round covers the
 * password bytes followed by the user bytes. The outer round covers the text form of the inner
 * digest followed by the salt, and d returns "md5" plus the outer digest's text, encoded with i.
 */
namespace fpp220m {
    internal class Boa : Boy {
        /// <summary>
        /// Copies b, then c, then f into one array, so the empty middle array that d passes simply
        /// joins b and f.
        /// </summary>
        protected internal static byte[] U(byte[] b, byte[] c, byte[] f) {
            byte[] combined = new byte[b.Length + c.Length + f.Length];

            int i = 0;
            while (i < b.Length) {
                combined[i] = b[i];
                i++;
            }

            i = b.Length;

            int source = 0;
            while (i < b.Length + c.Length) {
                combined[i] = c[source];
                i++;
                source++;
            }

            i = b.Length + c.Length;
            source = 0;
            while (i < combined.Length) {
                combined[i] = f[source];
                i++;
                source++;
            }

            return combined;
        }

        protected internal override Sne hm() {
            Sne sne = new Sne();
            sne.v(7);
            sne.I(false);
            return sne;
        }

        protected internal override byte[] d(string b, string c, byte[] f, Sne g, string i) {
            // Only the first four salt bytes are kept; a salt of four bytes or fewer is used as
            // given.
            if (f.Length > 4) {
                byte[] truncated = new byte[4];
                Xno.G(f, 0, truncated, 0, 4);
                f = truncated;
            }
            byte[] empty = new byte[0];
            byte[] userBytes = Boy.W(b, i);
            byte[] passwordBytes = Boy.W(c, i);
            g.H(U(passwordBytes, empty, userBytes));
            g.C();
            byte[] innerHash = g.Y();
            innerHash = Boy.W(Boy.T(innerHash), i);
            g.H(U(innerHash, empty, f));
            g.C();
            byte[] outerHash = g.Y();
            string hashText = "md5" + Boy.T(outerHash);
            byte[] result = Boy.W(hashText, i);
            return result;
        }
    }
}
