/*
 * Reads RSA key values from three encodings into the fCu fields and then calls c(passwd) on the
 * base class to finish the key. fCT reads J and b from ASN.1 data, fCC reads six values from an
 * fCM sequence, and fCV reads b and J from a reader the caller has already positioned. Each turns
 * decoding exceptions into Boo 280 with the password message.
 */
using System;

namespace ralriRen
{
    internal sealed class fCT : fCu
    {
        public fCT(byte[] data, string passwd)
        {
            fTr asnData = new fTr(data);
            byte[] octets = null;
            string error;
            try
            {
                asnData.P();
                octets = asnData.Qk();
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new Boo(280, error);
            }

            if ((asnData.k() & 16) == 16)
            {
                fTr tmp = new fTr(octets);
                tmp.Qc();
                tmp.QP();
                octets = asnData.Qk();
            }

            // With bits 1 and 2 set, the leading octet is dropped and the rest reparsed; unlike
            // the DSA reader, P enters the result before the first integer is read.
            if ((asnData.k() & 3) == 3)
            {
                int len = octets[0];
                asnData = new fTr(BoE.d(octets, 1, octets.Length - 1));
                asnData.P();
                octets = asnData.Qk();
            }

            // This check lies outside any try, so an unknown format here keeps its own message
            // rather than the password one.
            if ((asnData.k() & 2) != 2)
            {
                error = "Unknown ASN.1 format for RSA key.";
                throw new Boo(280, error);
            }

            try
            {
                J = new fQT(1, octets);
                b = new fQT(1, asnData.Qk());
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new Boo(280, error);
            }
            c(passwd);
        }
    }

    internal sealed class fCC : fCu
    {
        public fCC(byte[] data, string passwd)
        {
            try
            {
                fCM input = new fCM(data);
                input.M();
                // After one M call, the six values are taken in the order b, Q, J, v, W, D.
                b = new fQT(1, input.g());
                Q = new fQT(1, input.g());
                J = new fQT(1, input.g());
                v = new fQT(1, input.g());
                W = new fQT(1, input.g());
                D = new fQT(1, input.g());
            }
            catch (Exception)
            {
                string error = "Error decoding key: password was incorrect.";
                throw new Boo(280, error);
            }
            c(passwd);
        }
    }

    internal sealed class fCV : fCu
    {
        public fCV(fCM asnData2, string passwd)
        {
            try
            {
                b = new fQT(1, asnData2.d());
                J = new fQT(1, asnData2.d());
            }
            catch (Exception)
            {
                string error = "Error decoding key: password was incorrect.";
                throw new Boo(280, error);
            }
            c(passwd);
        }
    }
}
