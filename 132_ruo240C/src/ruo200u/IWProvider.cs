/*
 * Defines the abstract provider and protocol-layer types, and the pre-login and login steps they
 * share. PU packs a pre-login record and sends it through the transport's v, and WWS parses the
 * reply into WWC items. Pw then reads the encryption byte from those items and updates provider.S.
 * N packs the login payload through WRl.v and sends it with code 0x10. i checks the
 * acknowledgement, throws if it lists any errors, and otherwise copies its changes into the
 * provider. WWM holds the transport and output for a subclass's ot.
 */
using System;

namespace ruo200u
{
    #region Type: IWProvider
    /// <summary>
    /// Abstract command-side contract; oV/Xy and oC/XA are getter and setter pairs for a long and a
    /// bool.
    /// </summary>
    internal abstract class WWR
    {
        public abstract WYY oh();

        public abstract long oV();
        public abstract void Xy(long value);

        public abstract bool oC();
        public abstract void XA(bool value);

        internal abstract WYt ow();
    }
    #endregion

    #region Type: IWProviderLayer
    internal abstract class WWn
    {
        protected internal readonly WEl dis;
        protected internal readonly WEn v;
        protected internal WWd T;
        protected internal WWH y;

        /// <summary>
        /// r and M fill the six data bytes of pre-login option 0 in PU: four bytes for r, then two
        /// bytes for M.
        /// </summary>
        protected internal readonly int r = 0x10;
        protected internal readonly int M = 0;
        internal abstract void oX();

        protected internal WWn(WEl transport, WEn output, WWH counters)
        {
            this.dis = transport;
            this.v = output;
            this.T = default(WWd);
            this.y = counters;
        }

        internal abstract void oo();

        /// <summary>
        /// Looks only at the first item with token 1 that carries data, and only at its first byte.
        /// 0x01 and 0x03 set provider.S, while 0x00 and 0x02 throw when provider.S is already true.
        /// Any other first byte changes nothing, and the break means later items are never checked.
        /// </summary>
        protected internal virtual void Pw(WWS prel, WYY provider)
        {
            using (var it = prel.F().L())
            {
                while (it.MoveNext())
                {
                    var e = it.Current;
                    if (e.K != 1)
                    {
                        continue;
                    }
                    if (e.T is null)
                    {
                        continue;
                    }
                    var b = (byte[])e.T;
                    if (b[0] == 0x00)
                    {
                        if (provider.S == true)
                        {
                            throw WRn.x("sendPreLogin", "The server is not capable of encryption.", new object[0]);
                        }
                    }
                    else
                    {
                        if (b[0] == 0x01)
                        {
                            provider.S = true;
                        }
                        else if (b[0] == 0x02)
                        {
                            if (provider.S == true)
                            {
                                throw WRn.x("sendPreLogin", "The server is not capable of encryption.", new object[0]);
                            }
                        }
                        else if (b[0] == 0x03)
                        {
                            provider.S = true;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Checks a login acknowledgement. Any entry in G makes it throw; otherwise each change in
        /// r is applied to the provider, and then provider.K takes F.M.
        /// </summary>
        protected internal void i(Wbt logAckRecord, WYY provider)
        {
            WEj.O<WbH>(y, 227, logAckRecord.r, 3);

            if (logAckRecord.G.yf() > 0)
            {
                var errors = new FdK();
                // client ends up holding E of the last entry, while errors collects every o joined
                // with Xz.aqf; three entries give o1, separator, o2, separator, o3.
                string client = "";
                using (var it1 = logAckRecord.G.L())
                {
                    while (it1.MoveNext())
                    {
                        var e = it1.Current;
                        if (errors.M() > 0)
                        {
                            errors.lg(Xz.aqf);
                        }
                        client = e.E;
                        errors.lg(e.o);
                    }
                }
                throw WRn.x("sendLogin7Record", "Failed to login '{0}', {1}", new object[] { client, errors.ToString() });
            }

            using (var changes = logAckRecord.r.L())
            {
                while (changes.MoveNext())
                {
                    var change = changes.Current;
                    if (change.M == 7)
                    {
                        var value = (byte[])change.K;
                        // Right-aligns the value in eight bytes before WXY.R reads them: a 4-byte
                        // value lands in padded[4..7], with zeros in front.
                        var padded = new byte[8];
                        int shift = padded.Length - value.Length;
                        for (var index = 0; index < value.Length; index++)
                        {
                            padded[index + shift] = value[index];
                        }
                        provider.u = WXY.R(padded, 0);
                    }
                    else if (change.M == 1)
                    {
                        // The database name is taken from the server only when the provider has
                        // none set.
                        if (Xz.Ho(provider.Q))
                        {
                            provider.Q = (string)change.K;
                        }
                    }
                    else if (change.M == 20)
                    {
                        var error = (WXa)change.K;
                        // A change with code 20 stops processing with WWl, so later changes and
                        // the provider.K assignment are skipped.
                        throw new WWl(error.S, error.dlt, error.dlu);
                    }
                }
            }
            provider.K = logAckRecord.F.M;
        }

        /// <summary>
        /// Packs the login payload from the provider's fields, sends it with code 0x10 through
        /// error.v, and returns what v returns.
        /// </summary>
        protected internal WER N(WYY provider, WEl error, byte[] seed)
        {
            byte optionFlags1 = 0xE0;
            byte optionFlags2 = 0x03;

            if (seed != null)
            {
                // Bit 0x80 is added to the second option byte only when a seed is given, so 0x03
                // becomes 0x83.
                optionFlags2 |= 0x80;
            }

            // Read-only mode is requested when provider.bt matches ReadOnly under Xz.vf.
            byte typeFlags = Xz.vf("ReadOnly", provider.bt) ? (byte)0x20 /* Read-only. */ : (byte)0x00;
            byte optionFlags3 = 0x00;
            long clientTimeZone = 0x00;

            var clientLcid = new byte[4];

            var blankName = "";
            var workstation = provider.s;
            var userName = provider.b;
            // A null password is sent as an empty string; the other fields are passed as they are.
            var password = provider.m != null ? provider.m : "";
            var hostName = provider.L;

            var clientName = provider.C;
            var appName = provider.N;
            var database = provider.Q;

            var clientId = new byte[6];

            var payload = new WWu();
            WRl.v(payload, provider.K, (long)provider.djg, 0L, 0L, 0L, optionFlags1, optionFlags2, typeFlags, optionFlags3, clientTimeZone, clientLcid, blankName, workstation, userName, password, hostName, clientName, appName, database, clientId, seed);
            var content = payload.Xm();

            var rec = error.v(content, 0x10);
            return rec;
        }

        /// <summary>
        /// Writes a header of five options, each a one-byte token plus a two-byte offset and a
        /// two-byte length, ends it with 0xFF, and then writes the data in the same order. The
        /// header is 5 × 5 + 1 = 26 = 0x1A bytes, so option 0's six data bytes start there. They
        /// are followed by 1, 1, 4 and 1 bytes at 0x20, 0x21, 0x22 and 0x26. If any data write
        /// changes size, every later offset must move with it.
        /// </summary>
        protected internal virtual WWS PU(WEl error, bool enFlag)
        {
            var b = new WWu();

            b.dJ(0x00);
            b.XI(0x1A);
            b.XI(0x06);

            b.dJ(0x01);
            b.XI(0x20);
            b.XI(0x01);

            b.dJ(0x02);
            b.XI(0x21);
            b.XI(0x01);

            b.dJ(0x03);
            b.XI(0x22);
            b.XI(0x04);

            b.dJ(0x04);
            b.XI(0x26);
            b.XI(0x01);

            b.dJ(0xFF);
            b.XV(r);
            b.XI(this.M);

            // Option 1 data is a single byte: 1 when enFlag is set and 0 otherwise.
            if (enFlag)
            {
                b.dJ(0x01);
            }
            else
            {
                b.dJ(0x00);
            }
            b.dJ(0x00);
            b.XV(0x01);
            b.dJ(0x00);

            // Sent with code 0x12, and the reply is parsed straight into WWS.
            var prelog = error.v(b.Xm(), 0x12);

            var prel = new WWS(prelog);
            return prel;
        }

        /// <summary>
        /// Delegates to XE, which on WWX calls tls.F().
        /// </summary>
        protected internal void W(WWY tls)
        {
            tls.XE();
        }
    }
    #endregion

    #region Type: ProviderPreLoginRecord
    /// <summary>
    /// Parses a pre-login reply. It reads token bytes with oQ until it meets 0xFF, storing the two
    /// values after each token in F and then u. It then adds a final 0xFF item with zero values and
    /// reads u bytes of data for each item, in list order.
    /// </summary>
    internal sealed class WWS
    {
        private uYH<WWC> items;
        protected internal WWS(WER prelog)
        {
            this.items = new uYH<WWC>();

            WWC item = null;
            int token;
            while (0xFF != (token = prelog.oQ()))
            {
                item = new WWC(token);
                item.F = prelog.tw();
                item.u = prelog.tw();
                this.items.Add(item);
            }
            item = new WWC(token);
            item.u = 0;
            item.F = 0;
            this.items.Add(item);

            // Data is read back to back in item order and the F values are not used to seek, so
            // this relies on the data following the header in token order.
            using (var it = this.items.L())
            {
                while (it.MoveNext())
                {
                    var pp = it.Current;
                    if (pp.u > 0)
                    {
                        var bs = prelog.XX(pp.u);
                        pp.T = bs;
                    }
                }
            }
        }

        public uYH<WWC> F()
        {
            var v = this.items;
            return v;
        }
    }
    #endregion

    #region Type: ProviderPreLoginItem
    /// <summary>
    /// K is the token, F and u are the two header values, and T holds the data bytes, or null when
    /// u is 0.
    /// </summary>
    internal sealed class WWC
    {
        public readonly int K;
        public object T;
        public int u;
        public int F;

        protected internal WWC(int token)
        {
            this.K = token;
        }
    }
    #endregion

    #region Type: ProviderDbException
    /// <summary>
    /// Carries the server error raised from a login change with code 20; S returns the number and p
    /// the message.
    /// </summary>
    internal sealed class WWl : Exception
    {
        private readonly byte code;
        private readonly int number;
        private readonly string message;

        public WWl(byte code, int no, string msg)
        {
            this.code = code;
            this.number = no;
            this.message = msg;
        }

        public int S()
        {
            var v = this.number;
            return v;
        }

        public string p()
        {
            var v = this.message;
            return v;
        }
    }
    #endregion

    #region Type: QProtocolFactory
    /// <summary>
    /// Holds the transport H and output Q set through S and p, which a subclass's ot can use to
    /// build a WWn.
    /// </summary>
    internal abstract class WWM
    {
        protected internal WEl H;
        protected internal WEn Q;
        internal abstract WWn ot();

        public void S(WEl ewinfo)
        {
            this.H = ewinfo;
        }

        public void p(WEn output)
        {
            this.Q = output;
        }
    }
    #endregion
}
