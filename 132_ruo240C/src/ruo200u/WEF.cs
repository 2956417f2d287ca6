using cKJ;

namespace ruo200u {
    // Summary:
    //     The default authentication class for SQL Server connections. This class implements
    //     the required methods of IDbAuthentication.
    internal sealed class WEF : WWn {
        private readonly WYY settings;

        // Summary:
        //     Creates a new instance of the WEF class.
        public WEF(WEl stream, WEn protocol, WYY settings, WWH connection) : base(stream, protocol, connection) {
            this.settings = settings;
        }

        // Summary:
        //     Handles the communication with the underlying socket connection through the
        //     TDSConnection object. This method is called by the TDSConnection object after
        //     initial settings are set.
        //
        // Throws:
        //   ruo200u.En:
        //     Thrown if an exception is encountered while attempting to log in.
        internal override void oX() {
            this.T = (WWd)1;
            WWS preLogin = PU(dis, this.settings.S);
            Pw(preLogin, this.settings);
            this.T = (WWd)4;
            WWY login = new WWX(dis, this.settings, y);
            W(login);
            dis.K(login);
            if (this.settings.S) {
                v.S(login);
            }

            this.T = (WWd)3;
            WER response = N(this.settings, dis, null);
            Wbt token = WRl.M(response, this.settings.K);
            i(token, this.settings);
            this.T = (WWd)7;
            bool encrypted = this.settings.S;
            if (!encrypted) {
                dis.K(null);
            }
        }

        internal override void oo() {
        }
    }
}
