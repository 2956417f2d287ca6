/*
 * Logs in with token-based federated authentication in one of three modes. The constructor records
 * the mode and may preload a persisted token. jN runs pre-login, where Do insists that the server
 * requires federated authentication and notes its major version, and then installs the secure
 * layer. For modes other than 1, jN also sends a first login to learn the SPN and authority URL
 * and saves them in the properties. jf then loads the access token and completes the login, using
 * the version and secure layer that jN set up.
 */
#pragma warning disable 1591
using System;

namespace ruo230f
{
    internal sealed class ptU : piB
    {
        private readonly pNd settings;
        /// <summary>
        /// Mode passed in by the caller: 1 sends the token inside the login packet, while 2 and 3
        /// first ask for the SPN and authority and send the token afterwards.
        /// </summary>
        protected internal int i;
        /// <summary>
        /// Last byte of the fed-auth feature for modes 2 and 3: mode 2 gives 2 and mode 3 gives 1.
        /// It stays 0 in mode 1, which does not write it.
        /// </summary>
        protected internal int eek;
        /// <summary>
        /// Set by Do from the first byte of pre-login option 0, and used by BuildLoginPacket to
        /// pick the TDS version. It stays 0 if the option is missing or empty.
        /// </summary>
        private int serverMajorVersion;
        private YN properties;
        private String spn = "";
        private String authorityUrl = "";
        /// <summary>
        /// Starts empty so mode 1 can still size its feature data. It is replaced by the persisted
        /// token here, or by LoadAccessToken in jf.
        /// </summary>
        private byte[] accessToken = new byte[0];

        public ptU(
            pad channel,
            ptV responses,
            pNd connectionSettings,
            YN connectionProperties,
            int mode
        ) : base(
            channel,
            responses
        )
        {
            this.settings = connectionSettings;
            this.properties = connectionProperties;
            this.i = mode;
            if (mode == 2)
            {
                this.eek = 2;
            }
            else
            {
                if (mode == 3)
                {
                    this.eek = 1;
                }
            }

            String persistedToken;

            // A token saved under "_persist_oauthaccesstoken" is decoded with pYm.h and prY.x. An
            // empty or missing value leaves accessToken empty.
            persistedToken = this.properties.TY("_persist_oauthaccesstoken");
            if (!qr.Oz(persistedToken))
            {
                accessToken = pYm.h(persistedToken, prY.x);
            }
        }

        internal override void jN()
        {
            piq preLogin;
            piX secureLayer;
            pYL loginPacket;
            XYX<prc> tokens;
            poc errorToken;
            pre error;

            base.M = piG.PreLogin;
            preLogin = DT(base.k, this.settings.s);
            Do(preLogin, this.settings);
            base.M = piG.SslHandshake;
            secureLayer = new pip(
                base.k,
                this.settings
            );
            base.t(secureLayer);
            // Unlike ptN, the layer is given to n before it is installed on channel k.
            if (this.settings.s)
            {
                base.n.J(secureLayer);
            }

            base.k.t(secureLayer);

            // Mode 1 needs no preliminary round. Other modes send a login without a token to learn
            // the SPN and authority URL.
            if (this.i != 1)
            {
                base.M = piG.FederatedAuthInfo;
                loginPacket = BuildLoginPacket();
                tokens = new XYX<prc>();
                phX.M(loginPacket, tokens, this.settings.d);
                paL.s<prc>(base.k.d, (String)null, -1, tokens, 2);
                paL.R(170, tokens);
                peG<prc> tokenEnumerator = tokens.O();
                try
                {
                    // The loop stops at the first poL token and takes its SPN and authority URL
                    // from A and I. A poc token whose s is 20 becomes a pij built from its error's
                    // m, r and F fields. Other tokens are ignored.
                    while (tokenEnumerator.MoveNext())
                    {
                        prc token = tokenEnumerator.Current;
                        if (token is poL)
                        {
                            this.spn = ((poL)token).A;
                            this.authorityUrl = ((poL)token).I;
                            break;
                        }

                        if (token is poc)
                        {
                            errorToken = (poc)token;
                            if (errorToken.s == 20)
                            {
                                error = (pre)errorToken.h;
                                throw new pij(error.m, error.r, error.F);
                            }
                        }
                    }
                }
                finally
                {
                    if (tokenEnumerator != null)
                    {
                        ((IDisposable)tokenEnumerator).Dispose();
                    }
                }

                // The SPN is stored even if no poL arrived and it is still empty. AzureTenant is
                // derived from the authority URL by paL.h only when no tenant was set already.
                this.properties.Gj("_persist_spn", this.spn);
                if (qr.Oz(this.properties.TY("AzureTenant")))
                {
                    this.properties.Gj("AzureTenant", paL.h(this.authorityUrl));
                }
            }
        }

        internal override void jf()
        {
            pYL packet;
            poq loginResponse;
            // LoadAccessToken throws when "oauthaccesstoken" is empty. Its value replaces any
            // token preloaded from the persisted property.
            LoadAccessToken();
            if (this.i == 1)
            {
                base.M = piG.Login;
                // Mode 1 builds the login packet now, with the freshly loaded token inside its
                // feature data, and reads the login response directly.
                packet = BuildLoginPacket();
                loginResponse = phX.d(packet, this.settings.d);
                V(loginResponse, this.settings);
            }
            else
            {
                base.M = piG.Login;
                // Other modes follow the earlier round with a token-only message from x.
                packet = x();
                loginResponse = phX.d(packet, this.settings.d);
                V(loginResponse, this.settings);
            }

            base.M = piG.Complete;
            // Without settings.s the secure layer is removed once login completes, so later
            // traffic on k bypasses it.
            if (!this.settings.s)
            {
                base.k.t(null);
            }
        }

        /// <summary>
        /// Reads the server's pre-login options before the base checks run. Option 6 with first
        /// byte 1 marks federated authentication as required; any other first byte, or a non-byte
        /// or empty payload, clears the flag. Option 0's first byte becomes serverMajorVersion. If
        /// the flag ends up false, including when option 6 is absent, an mF is thrown and base.Do
        /// is never reached.
        /// </summary>
        protected internal override void Do(piq preLogin, pNd connectionSettings)
        {
            bool fedAuthRequired = false;
            peG<piw> optionEnumerator = preLogin.g().O();
            try
            {
                while (optionEnumerator.MoveNext())
                {
                    piw option = optionEnumerator.Current;
                    if (option.A == 6)
                    {
                        byte[] data;
                        if (option.c is byte[] && (data = (byte[])option.c).Length > 0)
                        {
                            fedAuthRequired = data[0] == 1;
                        }
                        else
                        {
                            fedAuthRequired = false;
                        }
                    }

                    if (option.A == 0)
                    {
                        byte[] data;
                        this.serverMajorVersion = (option.c is byte[] && (data = (byte[])option.c).Length > 0) ? data[0] : 0;
                    }
                }
            }
            finally
            {
                if (optionEnumerator != null)
                {
                    ((IDisposable)optionEnumerator).Dispose();
                }
            }

            if (!fedAuthRequired)
            {
                throw new mF("FedAuthLOGIN7Impl", "Federated authentication is not supported on server.");
            }

            base.Do(preLogin, connectionSettings);
        }

        /// <summary>
        /// Builds the pre-login request: a table of entries, each an id byte followed by a two-byte
        /// offset and a two-byte length, ended by 255, then the option data in the same order. Six
        /// entries of 5 bytes plus the terminator make 31 bytes, so the data starts at offset 31.
        /// </summary>
        protected internal override piq DT(pad channel, bool secure)
        {
            pYV writer;
            pYL packet;
            piq result;

            writer = new pYV();
            /* VERSION */
            writer.ab(0);

            // Each offset is the previous offset plus the previous length: 31 + 6 = 37, then 38,
            // 39, 39 + 4 = 43, and 44. Adding, removing or resizing an option means recomputing
            // every later offset.
            writer.qo(31);
            writer.qo(6);

            /* ENCRYPTION */
            writer.ab(1);

            writer.qo(37);
            writer.qo(1);

            /* INSTOPT */
            writer.ab(2);

            writer.qo(38);
            writer.qo(1);

            /* THREADID */
            writer.ab(3);

            writer.qo(39);
            writer.qo(4);

            /* MARS */
            writer.ab(4);

            writer.qo(43);
            writer.qo(1);

            /* FEDAUTHREQUIRED */
            writer.ab(6);

            writer.qo(44);
            writer.qo(1);

            /* TERMINATOR */
            writer.ab(255);

            /* VERSION */
            writer.qp(base.F);
            // Together with the four-byte base.F above, this two-byte value fills the 6 bytes
            // declared for VERSION.
            writer.qo(this.s);

            /* ENCRYPTION */
            writer.ab(1);

            /* INSTOPT */
            writer.ab(0);

            /* THREADID */
            writer.qp(1);

            /* MARS */
            writer.ab(0);

            /* FEDAUTHREQUIRED */
            writer.ab(1);

            // The buffer is sent as packet type 18, and the reply is wrapped in a piq for Do to
            // read.
            packet = channel.k(writer.mT(), 18);
            result = new piq(packet);
            return result;
        }

        /// <summary>
        /// Builds the login packet. For modes 2 and 3 the feature data holds one fed-auth feature:
        /// id 2, length 2, an options byte of 4 | 1 = 5, then eek. For mode 1 the options byte is 2
        /// | 1 = 3, and the length counts the options byte, a four-byte token length and the token,
        /// so a 100-byte token gives 105. Mode 1 then adds features with ids 4, 9, 10 and 11.
        /// </summary>
        private pYL BuildLoginPacket()
        {
            byte optionFlags1 = 224;
            byte optionFlags2 = 3;
            // typeFlags is 32 only when settings.vi matches "ReadOnly".
            byte typeFlags = (byte)(qr.cj("ReadOnly", this.settings.vi) ? 32 : 0);
            byte optionFlags3 = 16;
            String hostName = "";
            String appName = this.settings.B;
            // The server name comes from settings.l, falling back to settings.i when l is empty.
            String serverName = qr.Oz(this.settings.l) ? this.settings.i : this.settings.l;
            String libraryName = this.settings.B;
            String database = this.settings.H;

            int clientVersion = 100663296;
            Byte[] clientId = new Byte[6];
            pYV featureExtension = new pYV();
            int featureLength = 0;
            byte fedAuthOptions = 0;
            long tdsVersion;
            pYV login;
            byte[] loginBytes;
            pYL packet;

            if (this.i == 2 || this.i == 3)
            {
                fedAuthOptions = (byte)(fedAuthOptions | 4);
                featureLength = featureLength + 2;
                fedAuthOptions = (byte)(fedAuthOptions | 1);
                featureExtension.ab(2);
                featureExtension.az(featureLength);
                featureExtension.ab(fedAuthOptions);
                featureExtension.ab(this.eek);
            }
            else
            {
                if (this.i == 1)
                {
                    fedAuthOptions = (byte)(fedAuthOptions | 2);
                    featureLength = featureLength + 5 + this.accessToken.Length;
                    fedAuthOptions = (byte)(fedAuthOptions | 1);
                    featureExtension.ab(2);
                    featureExtension.az(featureLength);
                    featureExtension.ab(fedAuthOptions);
                    featureExtension.az(this.accessToken.Length);
                    featureExtension.qS(this.accessToken);
                    featureExtension.ab(4);
                    featureExtension.az(1);
                    featureExtension.ab(1);
                    featureExtension.ab(9);
                    featureExtension.az(1);
                    featureExtension.ab(2);
                    featureExtension.ab(10);
                    featureExtension.az(0);
                    featureExtension.ab(11);
                    featureExtension.az(0);
                }
            }

            // A major version of 11 or more selects TdsVersion74, and 10 selects TdsVersion73B.
            // Anything lower, including 0 when pre-login gave no version, selects TdsVersion72.
            if (this.serverMajorVersion >= 11)
            {
                tdsVersion = TdsVersion74;
            }
            else
            {
                if (this.serverMajorVersion >= 10)
                {
                    tdsVersion = TdsVersion73B;
                }
                else
                {
                    tdsVersion = TdsVersion72;
                }
            }

            login = new pYV();
            // phX.L lays out the login record from these values, and the result is sent as packet
            // type 16.
            phX.L(login, tdsVersion, this.settings.g, clientVersion, optionFlags1, optionFlags2, typeFlags, optionFlags3, hostName, appName, serverName, libraryName, database, clientId, featureExtension.mT());

            loginBytes = login.mT();
            packet = base.k.k(loginBytes, 16);
            return packet;
        }

        /// <summary>
        /// Builds the token-only message for modes other than 1: a four-byte total of token length
        /// plus 4, then the token length, then the token, sent as packet type 8. A 100-byte token
        /// gives 104, 100 and the 100 bytes.
        /// </summary>
        protected internal pYL x()
        {
            byte[] token = this.accessToken;
            pYV writer = new pYV();
            writer.az(token.Length + 4);
            writer.az(token.Length);
            writer.qS(token);
            pYL packet = base.k.k(writer.mT(), 8);
            return packet;
        }

        /// <summary>
        /// Reads the token every time jf runs and decodes it the same way the constructor decodes
        /// the persisted copy.
        /// </summary>
        private void LoadAccessToken()
        {
            if (qr.Oz(this.properties.TY("oauthaccesstoken")))
            {
                throw prh.M(null, "The OAuth access token is required.", new Object[0]);
            }

            this.accessToken = pYm.h(this.properties.TY("oauthaccesstoken"), prY.x);
        }

        private static long TdsVersion74 = 1946157060L;
        private static long TdsVersion73B = 1930100739L;
        private static long TdsVersion72 = 1913192450L;

    }
}
