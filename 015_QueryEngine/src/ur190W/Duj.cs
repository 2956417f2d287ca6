namespace ur190W {
    using System.Web;
    using System.Dynamic;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;


    internal sealed class Duj : Duy {

        private readonly string password;

        public Duj(string password) {
            this.password = password;
        }

        public static Duj Q(string password) {
            Duj scheme = new Duj(password);

            return scheme;
        }

        /// <summary>
        /// Returns the fixed name "PASSWORD" for this scheme.
        /// </summary>
        public override string yO() {
            string schemeName = "PASSWORD";

            return schemeName;
        }

        public override string yy(string value) {
            // The value first passes through Drr.WP, then AesEcbCipher.B with the password; yh applies the
            // inverse steps in reverse order, so the two orders must stay mirrored.
            return AesEcbCipher.B(this.password, Drr.WP(value));
        }

        public override string yh(string value) {
            return Drr.WV(AesEcbCipher.t(this.password, value));
        }

        /// <summary>
        /// Intentionally empty: this scheme holds only the password string and has nothing to
        /// release.
        /// </summary>
        public override void yE() {
        }
    }
}
