/*
 * Owns one mDa connection together with the credentials and login records for it. k(mjB) must come
 * before m, because m hands those settings to the new mDa, and m must come before any login. d
 * logs in to a database, and V sends raw requests. Successful logins are remembered per
 * upper-cased database name, so repeated logins to the same database send nothing. protocolVersion
 * starts at 2, can be changed with y, and is read back through e().
 */
using System;
using System.Security.Cryptography;

namespace dgp150m {
    class mDf {
        private string server;
        private int port;
        private string database;
        private string user;
        private string password;

        private mDa client;
        /// <summary>
        /// Holds the upper-cased names of databases already logged in to. i and e return true at
        /// once for a name in this list, so "Sales" and "SALES" count as one.
        /// </summary>
        private mnW loggedInDatabases;
        private mjB settings;

        private int protocolVersion;
        private bool serverSignatureRejected;

        // Constructors
        public mDf(string serverName, int serverPort, string databaseName) {
            server = serverName;
            port = serverPort;
            database = databaseName;

            user = null;
            password = null;
            this.loggedInDatabases = new mnW();

            protocolVersion = 2;
        }

        public string k() {
            string databaseName = database;
            return databaseName;
        }

        public void o(string userName) {
            user = userName;
        }

        public void V(string password) {
            this.password = password;
        }

        public void k(mjB authSchema) {
            settings = authSchema;
        }

        /// <summary>
        /// Throws mDn.U if a client exists and client.T() is true. Otherwise it drops any old
        /// client through j(), builds a new mDa from settings and calls n(server, port), throwing
        /// mDn.d if T() is still false. settings must already be set, because the mDa constructor
        /// reads from it at once.
        /// </summary>
        public void m() {
            if (client != null && client.T()) {
                throw new mPB(mDn.U);
            }

            this.j();

            client = new mDa(server, port, settings);
            client.n(server, port);
            if (!client.T()) {
                throw new mPB(mDn.d);
            }
        }

        public void j() {
            if (client != null && client.T()) {
                client.n();
            }
            client = null;
        }

        public void d(string aDatabase) {
            bool loggedIn = false;
            mjo lastException = null;

            // From protocol 3 on, challenge-response login (e) is tried first. Any failure falls
            // back to the nonce login (i), unless the server signature did not match. If both
            // fail, the first exception is rethrown, or a generic authentication error if there
            // was none.
            serverSignatureRejected = false;
            if (3 <= protocolVersion) {
                try {
                    loggedIn = this.e(aDatabase);
                } catch (mjo ee) {
                    lastException = ee;
                    loggedIn = false;
                }
            }

            if (!loggedIn && !serverSignatureRejected)
                loggedIn = this.i(aDatabase);

            if (!loggedIn) {
                if (lastException == null)
                    lastException = new mjo("Authentication", mDn.d);
                throw lastException;
            }
        }

        /// <summary>
        /// client must already be set by m(), since EnsureConnected reads it. With a user, this
        /// costs two round trips: the nonce request, then the key. With no user, the database is
        /// recorded as logged in without sending anything.
        /// </summary>
        public bool i(string aDatabase) {
            EnsureConnected(); // pre-condition        

            bool isLoginSuccess;
            if (this.loggedInDatabases.Contains(aDatabase.ToUpper()))
                return true;

            isLoginSuccess = false;
            if (user != null) {
                mlg getNonceCmd = mDV.P(aDatabase);
                mlm getNonceResult = V(getNonceCmd, true);
                string nonce = mDV.d(getNonceResult);
                mlg t_key = mDV.k(aDatabase, user, password, nonce);

                mlm getTKeyResult = V(t_key, true);
                isLoginSuccess = mDV.Lr(getTKeyResult);
            } else {
                isLoginSuccess = true;
            }

            if (isLoginSuccess) {
                this.loggedInDatabases.Add(aDatabase.ToUpper());
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Returns false at once when no user is set, which makes d fall through to i. Otherwise it
        /// makes up to three round trips. The first sends a fresh client nonce, and its reply
        /// supplies the salt and the count i that mDV.w uses. The second carries the proof, and its
        /// reply is checked against the locally computed serverSignature. Only on a match does an
        /// empty third message confirm the login.
        /// </summary>
        public bool e(string aDatabase) {
            EnsureConnected();

            if (this.loggedInDatabases.Contains(aDatabase.ToUpper()))
                return true;

            if (user != null) {
                string gs2header = "n,,";
                string cbindInput = "n,,";
                string clientkey = "Client Key";
                string serverkey = "Server Key";

                string cinonce = mDV.Q();

                string clientFirst1 = mDV.s(gs2header, user, null, cinonce);
                mlg mr = mDV.R(aDatabase, clientFirst1);
                mlm response1 = V(mr, true);

                byte[] pwd = mDV.P(user, password);
                byte[] salt = mPo.AN(mDV.b(response1));
                int i = mDV.e(response1);
                byte[] saltedPassword = mDV.w(pwd, salt, i);
                byte[] clientKey = mDV.s(saltedPassword, clientkey);
                byte[] storedKey = mDV.g(clientKey);
                string clientFinalNoProof = mDV.s(null, null, cbindInput, mDV.n(response1));
                string authMessage = mDV.s(null, user, null, cinonce) + "," + mDV.T(response1) + "," + clientFinalNoProof;
                byte[] clientProof = mDV.s(storedKey, authMessage);
                byte[] encodedClientProof = mDV.f(clientKey, clientProof);
                byte[] respond = mDV.j(mPo.yM(mPo.yQ("{0},p=", new string[] { clientFinalNoProof }), "UTF-8"), mPo.Nz(encodedClientProof));
                byte[] serverKey = mDV.s(saltedPassword, serverkey);
                byte[] serverSignature = mDV.s(serverKey, authMessage);

                mr = mDV.d(aDatabase, mDV.f(response1), respond);
                mlm response2 = V(mr, true);

                // A mismatch leaves serverSignatureRejected true, which stops d from trying i
                // afterwards.
                serverSignatureRejected = !mDV.d(response2, serverSignature);
                if (!serverSignatureRejected) {
                    mlg jr2 = mDV.d(aDatabase, mDV.f(response2), new byte[0]);
                    mlm response3 = V(jr2, true);

                    if (mDV.Q(response3)) {
                        this.loggedInDatabases.Add(aDatabase.ToUpper());
                        return true;
                    }
                }
            }
            return false;
        }

        public int e() {
            int version = protocolVersion;
            return version;
        }

        public void y(int versionValue) {
            protocolVersion = versionValue;
        }

        // Methods
        internal mlm V(mlg OP, bool sendMessageReq) {
            mlm raw = client.u(OP, sendMessageReq);
            return raw;
        }

        private void EnsureConnected() {
            if (!client.T()) {
                throw new mPB(mDn.S);
            }
        }
    }
}
