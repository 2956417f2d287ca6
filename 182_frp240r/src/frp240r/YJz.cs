/*
 * Login packet, built with type LOGIN, no header, a response expected and no execution context. It
 * carries a batch flag, a version pair set by the caller and a list of string-array parameters. It
 * also drives authentication: R starts a SCRAM-SHA-256 exchange, n answers the server challenge, x
 * passes the server signature and h reads a result, so R must run before the other three. M runs a
 * Kerberos step instead and creates that helper on first use.
 */
using System;
using System.Collections.Generic;

namespace frp240r
{
    internal class YJz : YJS
    {
        private readonly bool batchMode;
        private int majorVersion;
        private int minorVersion;
        private JMJ<string[]> parameters = new JMJ<string[]>();
        private OSr kerberos;
        private YdA scram;

        public YJz(OGV connection, bool batch) : base(YTX.LOGIN, false, true, connection, null)
        {
            batchMode = batch;
        }

        public bool d()
        {
            var ret = batchMode;
            return ret;
        }

        public JMJ<string[]> M()
        {
            var ret = parameters;
            return ret;
        }

        public void L(int major)
        {
            majorVersion = major;
        }

        public void E(int minor)
        {
            minorVersion = minor;
        }

        public int V()
        {
            var ret = majorVersion;
            return ret;
        }

        public int x()
        {
            var ret = minorVersion;
            return ret;
        }

        public byte[] R(HashSet<string> methods)
        {
            byte[] ret;
            // Only SCRAM-SHA-256 is accepted; an offered set without it throws, whatever other
            // mechanisms it lists.
            if (!methods.Contains("SCRAM-SHA-256"))
                throw new Exception("Not supported authentication mechanisms");
            scram = YdA.d("SCRAM-SHA-256", n().AD());
            ret = scram.Y(n().AS());
            return ret;
        }

        public byte[] n(byte[] challenge)
        {
            // Any failure here, including the call on a null scram when R never ran, is replaced
            // by one generic exception, so the original cause is not carried along.
            try
            {
                return scram.V(challenge, n().Aw());
            }
            catch (Exception)
            {
                throw new Exception("Broken SASL messaging");
            }
        }

        public void x(byte[] signature)
        {
            scram.E(signature);
        }

        public string h()
        {
            var ret = scram.eX();
            return ret;
        }

        public byte[] M(byte[] response)
        {
            byte[] ret;
            // The Kerberos helper is set up once with the connection's ee value and reused for
            // every later round.
            if (kerberos == null)
            {
                kerberos = OSr.a("kerberos5");
                YOP auth = n().ee();
                kerberos.g(auth);
            }
            ret = kerberos.DN(response);
            return ret;
        }
    }
}
