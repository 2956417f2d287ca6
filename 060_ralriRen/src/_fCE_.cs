using System;

namespace ralriRen
{
    internal abstract class fCE : fCi
    {
        protected internal fQT ddb = null; /* Private key */
        protected internal fQT w = null;
        protected internal fQT s = null;
        protected internal fQT t = null;
        protected internal fQT I = null;

        protected internal fCE()
        {
            // Runs before any subclass constructor body, so every reader here starts with dda
            // equal to 2.
            dda = 2;
        }

        protected internal void d(string passwd)
        {
            string error;
            if (w == null || s == null || t == null)
            {
                error = "DSA key data is missing one or more parameters.";
                throw new Boo(280, error);
            }
            if (I == null && ddb == null)
            {
                error = "DSA key data contained no public or private values.";
                throw new Boo(280, error);
            }

            if (I == null)
            {
                I = t.RR(ddb, w);
            }

            try
            {
                fQP dta = fCi.o("DSA", passwd);
                if (I != null)
                {
                    // base.t names the inherited member, which the field t declared in this class
                    // hides; the public key object goes there, while the private one goes to u.
                    base.t = dta.ON(
                        new fTC(I, w, s, t));
                }
                if (ddb != null)
                {
                    this.u = dta.OQ(
                        new fTV(ddb, w, s, t));
                }
            }
            catch (Exception)
            {
                // Any exception from fCi.o, ON or OQ is replaced by this one message.
                error = "Could not validate DSA key data.";
                throw new Boo(280, error);
            }
        }
    }

    internal sealed class fCJ : fCE
    {
        /// <summary>
        /// Reads a private key from ASN.1 data: w, s, t, optionally I, then ddb.
        /// </summary>
        internal fCJ(byte[] data, string passwd)
        {
            string error;
            try
            {
                fTr asnData = new fTr(data);
                fTr asnData2 = asnData;
                try
                {
                    // P and T enter the outer structure; data that fails to decode here is
                    // reported as a wrong password.
                    asnData.P();
                    asnData.T();
                }
                catch (Exception)
                {
                    error = "Error decoding key: password was incorrect.";
                    throw new Boo(280, error);
                }
                byte[] octets = asnData.Qk();

                // With bit 16 set the parameters sit in a nested structure: it is opened, its
                // first element entered, and w is read from there, while asnData stays at the
                // outer level.
                if ((asnData.k() & 16) == 16)
                {
                    fTr tmp = new fTr(octets);
                    tmp.Qc();
                    asnData2 = new fTr(tmp.Qk());
                    octets = asnData2.Qk();
                }

                if ((asnData2.k() & 2) != 2)
                {
                    error = "Unknown ASN.1 format for DSA key.";
                    throw new Boo(280, error);
                }

                w = new fQT(1, octets);
                s = new fQT(1, asnData2.Qk());
                t = new fQT(1, asnData2.Qk());
                // Back at the outer level; with bit 4 set the value is wrapped, so its content is
                // reparsed to reach the integer.
                octets = asnData.Qk();

                if ((asnData.k() & 4) == 4)
                {
                    asnData = new fTr(octets);
                    octets = asnData.Qk();
                }

                if ((asnData.k() & 2) != 2)
                {
                    error = "Unknown ASN.1 format for DSA key.";
                    throw new Boo(280, error);
                }

                if (asnData.n())
                {
                    I = new fQT(1, octets);
                    octets = asnData.Qk();
                    if ((asnData.k() & 2) != 2)
                    {
                        error = "Unknown ASN.1 format for DSA key.";
                        throw new Boo(280, error);
                    }
                }
                ddb = new fQT(1, octets);
            }
            catch (Exception)
            {
                // Every exception in the block, including the Boo for an unknown format, lands
                // here and is reissued with the password message.
                error = "Error decoding key: password was incorrect.";
                throw new Boo(280, error);
            }
            // Called outside the try, so a failure inside d keeps its own message.
            d(passwd);
        }
    }

    internal sealed class fCo : fCE
    {
        internal fCo(byte[] data, string passwd)
        {
            string error;
            try
            {
                fTr asnData = new fTr(data);
                fTr asnData2 = asnData;
                byte[] octets = null;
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
                    asnData2 = new fTr(tmp.Qk());
                    octets = asnData2.Qk();
                }

                if ((asnData2.k() & 2) != 2)
                {
                    error = "Unknown ASN.1 format for DSA key.";
                    throw new Boo(280, error);
                }

                w = new fQT(1, octets);
                s = new fQT(1, asnData2.Qk());
                t = new fQT(1, asnData2.Qk());
                octets = asnData.Qk();
                // With bits 1 and 2 both set, the leading octet is dropped before reparsing; unlike
                // the RSA reader, the result is a plain integer and is not entered.
                if ((asnData.k() & 3) == 3)
                {
                    int len = octets[0];
                    asnData = new fTr(BoE.d(octets, 1, octets.Length - 1));
                    octets = asnData.Qk();
                }

                if ((asnData.k() & 2) != 2)
                {
                    error = "Unknown ASN.1 format for DSA key.";
                    throw new Boo(280, error);
                }

                I = new fQT(1, octets);
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new Boo(280, error);
            }
            d(passwd);
        }
    }

    internal sealed class fCY : fCE
    {
        /// <summary>
        /// M is called twice before the values, which then come in the order w, t, s, I, ddb, with
        /// t before s, unlike the ASN.1 readers.
        /// </summary>
        public fCY(byte[] data, string passwd)
        {
            fCM input = new fCM(data);
            string error;
            try
            {
                input.M();
                input.M();
                w = new fQT(1, input.g());
                t = new fQT(1, input.g());
                s = new fQT(1, input.g());
                I = new fQT(1, input.g());
                ddb = new fQT(1, input.g());
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new Boo(280, error);
            }
            d(passwd);
        }
    }

    internal sealed class fCd : fCE
    {
        public fCd(fCM psub, string passwd)
        {
            string error;
            try
            {
                w = new fQT(1, psub.d());
                s = new fQT(1, psub.d());
                t = new fQT(1, psub.d());
                I = new fQT(1, psub.d());
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new Boo(280, error);
            }
            d(passwd);
        }
    }
}
