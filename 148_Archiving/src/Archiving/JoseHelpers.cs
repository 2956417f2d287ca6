using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Archiving
{
    sealed class JoseHelpers
    {
        /// <summary> Splits a string at dots and adds the parts to a list.</summary>
        ///
        /// <param name="a">String to split.
        /// </param>
        /// <param name="c">List to append the parts to.
        /// </param>
        ///
        /// <exception cref="EdiException"> If an error occurs.</exception>

        public static void SplitInto(System.String a, StringList c)
        {
            EdiPathParser vector = new EdiPathParser();
            vector.e(a, ".");
            // The split parts are appended to c, which is never cleared here, so repeated calls
            // build up a longer list.
            for (vector.H(false);
                vector.M();
                 c.dCR(vector.A()))
            {
            }
        }

        /// <summary> Writes a stream to a buffer.</summary>
        ///
        /// <param name="a">Stream.</param>
        /// <param name="c">Buffer.</param>
        ///
        /// <exception cref="EdiException"> If an error occurs.</exception>

        public static void CopyStream(NativeStream a, TextBuffer c)
        {

            // Read the entire stream.

            int i = 0;

            // The stream is read in 128 KiB blocks until a read returns 0 or less; each block's
            // bytes are appended to c.
            const int BUFFER_SIZE = 128 * 1024;
            byte[] buf = new byte[BUFFER_SIZE];
            try
            {
                while ((i = a.dgC(buf)) > 0)
                {
                    c.w(buf, i);
                }
            }
            catch (System.IO.IOException exc)
            {
                throw new EdiException(113, "An I/O exception has occurred: " + EdiException.j(exc));
            }
        }

        /// <summary> Creates key parameters from key material.</summary>
        ///
        /// <param name="a">Certificate and private key.</param>
        ///
        /// <returns> The key parameters created from the key material.</returns>
        ///
        /// <exception cref="EdiException"> If the object cannot be created.</exception>

        public static EcKeyParameters LoadCertificateChain(KeyMaterial a)
        {

            EccParameters cxo = CertificateFactory.si(a);

            EcKeyParameters xtfPrivateKey = new EcKeyParameters();
            // The key parameters are loaded from the certificate with the second argument set to
            // true.
            xtfPrivateKey.O(cxo, true);
            return xtfPrivateKey;
        }
    }
}
