/*
 * Holds proxy firewall settings for a connection and guards them against change while connected.
 * i(bool) sets the connected flag; every setter checks it first and throws Boo 211 when it is set,
 * so settings must be made before connecting. Null strings are stored as empty strings. Setting
 * the user or password rebuilds the authorization string from both, and setting the type fills in
 * a default port when none was given.
 */
namespace ralriRen
{
    /// <summary>
    /// This class represents the attributes of a firewall
    /// </summary>
    internal sealed class fCP : Bog
    {
        // Variables

        private bool connected = false;
        private string authorization = ""; //firewall authorization
        private string host = ""; // firewall host
        private string password = ""; // firewall password
        private int port = 0; // firewall port
        private int firewallType = 0; // firewall type
        private string user = ""; // firewall user
        private bool autoDetect = false; // automatically detect firewall

        // ****************************
        // *** CONSTRUCTORS ***
        // ****************************

        /// <summary>
        /// Constructor.
        /// </summary>
        public fCP()
        {
        }

        /// <summary>
        /// The string getters never return null, since the fields start as "" and every setter maps
        /// null to "".
        /// </summary>
        public string c()
        {
            string tmp = authorization;
            return tmp;
        }

        public string v()
        {
            string tmp = host;
            return tmp;
        }

        public string q()
        {
            string tmp = password;
            return tmp;
        }

        public int P()
        {
            int tmp = port;
            return tmp;
        }

        public int B()
        {
            int tmp = firewallType;
            return tmp;
        }

        public string d()
        {
            string tmp = user;
            return tmp;
        }

        public bool k()
        {
            bool tmp = autoDetect;
            return tmp;
        }

        /// <summary>
        /// Sets authorization directly; a later call to the user or password setter recomputes it
        /// and replaces this value.
        /// </summary>
        public void q(string fAuth)
        {
            string mess;
            if (connected)
            {
                mess = "Cannot change Firewall Authorization while connected.";
                throw new Boo(211, mess);
            }
            authorization = fAuth != null ? fAuth : "";
        }

        public void B(string fHost)
        {
            string mess;
            if (connected)
            {
                mess = "Cannot change Firewall Host while connected.";
                throw new Boo(211, mess);
            }
            host = fHost != null ? fHost : "";
        }

        public void v(string fPasswd)
        {
            string mess;
            if (connected)
            {
                mess = "Cannot change Firewall Password while connected.";
                throw new Boo(211, mess);
            }
            // A null password is stored as "", like the other string setters.
            // UpdateAuthorization can then read the length safely.
            password = fPasswd != null ? fPasswd : "";
            UpdateAuthorization(); // authentication determined through the passwd/user
        }

        public void L(int fPort)
        {
            string mess;
            if (connected)
            {
                mess = "Cannot change Firewall Port while connected.";
                throw new Boo(211, mess);
            }
            port = fPort;
        }

        /// <summary>
        /// The default applies only while port is 0: P(1) on a fresh object gives 80, a later P(2)
        /// keeps 80, and after L(8080) any type leaves the port at 8080.
        /// </summary>
        public void P(int fType)
        {
            string mess;
            if (connected)
            {
                mess = "Cannot change Firewall Type while connected.";
                throw new Boo(211, mess);
            }
            firewallType = fType;
            // If port is unspecified, automatically choose based on type
            if (port == 0)
            {
                port = fType == 1 ? 80 : 1080;
            }
        }

        /// <summary>
        /// The user is stored before UpdateAuthorization runs, because that method reads both
        /// fields.
        /// </summary>
        public void g(string fUser)
        {
            string mess;
            if (connected)
            {
                mess = "Cannot change Firewall User while connected.";
                throw new Boo(211, mess);
            }
            user = fUser != null ? fUser : "";
            UpdateAuthorization(); // authentication determined through the passwd/user
        }

        public void d(bool fdetect)
        {
            string mess;
            if (connected)
            {
                mess = "Cannot change Firewall AutoDetect while connected.";
                throw new Boo(211, mess);
            }
            autoDetect = fdetect;
        }

        // adjust the authentication by the user/password
        // [Used internally only]
        private void UpdateAuthorization()
        {
            BoQ bbuf;

            // EXCEPTION: if user and password empty, then empty string
            if (user.Length == 0 && password.Length == 0)
            {
                authorization = "";
            }
            else
            {
                // Builds the text user:password (user a with an empty password gives a:), converts
                // it to bytes with BoE.bH and passes it through a BoQ buffer with cey 1 and x(2).
                // A Boo from x is ignored, and whatever T then returns is turned into the string
                // by BoE.J.
                bbuf = new BoQ (null, new object());
                bbuf.cey = 1;
                bbuf.A (BoE.bH(user + ":" + password));
                try
                {
                    bbuf.x (2);
                }
                catch (Boo)
                {
                    // ignore
                }
                authorization = BoE.J(bbuf.T());
            }
        }

        /// <summary>
        /// Set by the owner of the connection; while it is true, every setter above refuses
        /// changes.
        /// </summary>
        public void i(bool flage)
        {
            connected = flage;
        }
    }
}
