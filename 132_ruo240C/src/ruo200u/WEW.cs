using cKJ;

namespace ruo200u {
    // Summary:
    //     Implements authentication for Kerberos users.
    internal sealed class WEW : WWn {
        private readonly WYY settings;

        // Summary:
        //     Creates a new instance of the WEW class initialized with the given TDSConnection
        //     object.
        protected internal WEW(WEl stream, WEn protocol, WYY settings, WWH connection) : base(stream, protocol, connection) {
            this.settings = settings;
        }

        // Summary:
        //     Handles the communication with the underlying socket connection through the
        //     TDSConnection object. TDSConnection object calls this method after initial
        //     settings are set.
        //
        // Throws:
        //   ruo200u.En:
        //     Thrown if an exception is encountered while attempting to login.
        internal override void oX() {
            this.T = (WWd)1;
            WWS preLogin = PU(dis, settings.S);
            Pw(preLogin, settings);
            this.T = (WWd)4;
            WWY login = new WWX(dis, settings, y);
            W(login);
            dis.K(login);
            if (settings.S) {
                v.S(login);
            }

            this.T = (WWd)3;
            YSE kerberos = new YSE();
            kerberos.H(settings.p);
            kerberos.b(settings.s + (Xz.Ho(settings.r) ? "" : "@" + settings.r));
            kerberos.G(settings.b);
            kerberos.u(settings.W);
            kerberos.L();
            WER response = N(settings, dis, kerberos.M());
            this.T = (WWd)6;
            uYH<WXp> tokens = new uYH<WXp>();
            try {
                WRl.K(response, tokens, settings.K);
            } catch (System.Exception ex) {
                throw new Ev("Protocol", Xz.eP(ex));
            }

            ((WEi)response).tA();
            Wbt token = WRl.M(response, settings.K);
            i(token, settings);
            this.T = (WWd)7;
            bool encrypted = settings.S;
            if (!encrypted) {
                dis.K(null);
            }
        }

        internal override void oo() {
        }
    }
}
