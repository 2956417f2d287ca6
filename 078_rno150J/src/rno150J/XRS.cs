/*
 * Holds the settings of one OAuth exchange as private fields with default values. They are read
 * through getter methods and, for some fields, changed through setter methods. Most string setters
 * turn null into an empty string, and aD turns null into a new XFA, so those fields never hold
 * null. Fields without a setter keep their initial value because no method of the class assigns
 * them; version always reads 1.0 and number3 reads 3600.
 */
namespace rno150J {
    class XRS {
        private XqY context;
        private byte[] rawData;

        /// <summary>
        /// K() returns setting15, which nothing here assigns, so it reads as an empty string. It is
        /// a different field from the clientId that K(string) sets.
        /// </summary>
        public string K() {
            return setting15;
        }

        public string p() {
            return accessTokenUrl;
        }

        /// <summary>
        /// y(string) sets accessTokenUrl, which p() reads back; y() with no argument returns
        /// callbackUrl instead.
        /// </summary>
        public void y(string value) {
            if (value == null) {
                value = "";
            }
            accessTokenUrl = value;
        }

        /// <summary>
        /// E() returns requestTokenUrl, which T(string) sets, while E(string) sets clientSecret,
        /// read back by w().
        /// </summary>
        public string E() {
            return requestTokenUrl;
        }

        public void T(string value) {
            if (value == null) {
                value = "";
            }
            requestTokenUrl = value;
        }

        public string v() {
            return authorizationUrl;
        }

        public void D(string value) {
            if (value == null) {
                value = "";
            }
            authorizationUrl = value;
        }

        /// <summary>
        /// G() returns verifier, the field that c(string) sets.
        /// </summary>
        public string G() {
            return verifier;
        }

        public void c(string value) {
            if (value == null) {
                value = "";
            }
            verifier = value;
        }

        public string N() {
            return version;
        }

        public string f() {
            return clientId;
        }

        /// <summary>
        /// Sets clientId, which is read back by f(), not by K().
        /// </summary>
        public void K(string value) {
            if (value == null) {
                value = "";
            }
            clientId = value;
        }

        public string w() {
            return clientSecret;
        }

        public void E(string value) {
            if (value == null) {
                value = "";
            }
            clientSecret = value;
        }

        public string i() {
            return setting14;
        }

        /// <summary>
        /// Returns callbackUrl, which z(string) sets.
        /// </summary>
        public string y() {
            return callbackUrl;
        }

        public void z(string value) {
            if (value == null) {
                value = "";
            }
            callbackUrl = value;
        }

        public string LK() {
            return token;
        }

        public void ay(string value) {
            if (value == null) {
                value = "";
            }
            token = value;
        }

        public string Lp() {
            return tokenSecret;
        }

        public void aT(string value) {
            if (value == null) {
                value = "";
            }
            tokenSecret = value;
        }

        public int LE() {
            return number2;
        }

        public string Lv() {
            return setting9;
        }

        public string LG() {
            return setting10;
        }

        public XFA LN() {
            return parameterSet1;
        }

        /// <summary>
        /// A null argument becomes a fresh empty XFA, so LN() never returns null. parameterSet2,
        /// read by Lf(), has no setter and stays the XFA created with the object.
        /// </summary>
        public void aD(XFA value) {
            if (value == null) {
                value = new XFA();
            }
            parameterSet1 = value;
        }

        public XFA Lf() {
            return parameterSet2;
        }

        public string Lw() {
            return setting11;
        }

        public void ac(string value) {
            if (value == null) {
                value = "";
            }
            setting11 = value;
        }

        public bool Li() {
            return flag1;
        }

        public string Ly() {
            return setting1;
        }

        public string KJ() {
            return setting2;
        }

        public string KL() {
            return setting3;
        }

        public string KK() {
            return setting4;
        }

        public string Kp() {
            return setting8;
        }

        public int KU() {
            return number3;
        }

        public string KE() {
            return setting5;
        }

        public int Kt() {
            return number1;
        }

        public string Kv() {
            return setting6;
        }

        public string KG() {
            return setting7;
        }

        public string Kd() {
            return successMessage;
        }

        /// <summary>
        /// aK, aE, az, nT and nD store their argument exactly as given, null included, unlike the
        /// null-normalizing setters above.
        /// </summary>
        public void aK(string value) {
            successMessage = value;
        }

        public string Ka() {
            return failureMessage;
        }

        public void aE(string value) {
            failureMessage = value;
        }

        public string KB() {
            return setting12;
        }

        public string KN() {
            return setting13;
        }

        public void az(string value) {
            setting13 = value;
        }

        public void ny(int value) {
            number4 = value;
        }

        public string Kq() {
            return logFile;
        }

        public void nT(string value) {
            logFile = value;
        }

        public string Kh() {
            return verbosity;
        }

        public void nD(string value) {
            verbosity = value;
        }

        public bool KM() {
            return flag2;
        }

        /// <summary>
        /// rawData has no initializer and no method here assigns it, so Kf() returns null.
        /// </summary>
        public byte[] Kf() {
            return rawData;
        }

        public XqY Kw() {
            return context;
        }

        /// <summary>
        /// XRZ's constructor passes the same object here that it also keeps in its own field e.
        /// </summary>
        public void nc(XqY value) {
            context = value;
        }

        private string accessTokenUrl = "";
        private string requestTokenUrl = "";
        private string authorizationUrl = "";
        private string verifier = "";
        private string version = "1.0";
        private string clientId = "";
        private string clientSecret = "";
        private string callbackUrl = "";
        private string token = "";
        private string tokenSecret = "";
        private bool flag1 = false;
        private string setting1 = "";
        private string setting2 = "";
        private string setting3 = "";
        private string setting4 = "";
        private int number1 = 0;
        private string setting5 = "";
        private string setting6 = "";
        private string setting7 = "";
        private string setting8 = "";
        private int number3 = 3600;
        private int number2 = 0;
        private string setting9 = "";
        private string setting10 = "";
        private XFA parameterSet1 = new XFA();
        private XFA parameterSet2 = new XFA();
        private string setting11 = "";
        private string successMessage = "OAuth Get Authorization Successful!";
        private string failureMessage = "OAuth Get Authorization Failed!";
        private string setting12 = "";
        private string setting13 = "";
        private string logFile = "";
        private string verbosity = "";
        private int number4 = -1;
        private string setting14 = "";
        private bool flag2 = false;
        private string setting15 = "";
    }
}
