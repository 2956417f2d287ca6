/*
 * Signs in to a Cognito user pool and exchanges the result for identity-pool credentials. The
 * constructor copies connection properties into connectionItem, checks the pool id, and
 * precomputes the formatted pool id and, when a client secret exists, SecretHashBase64Encoded. v
 * logs in with either the SRP challenge flow or USER_PASSWORD_AUTH; a calls v and then GetId and
 * GetCredentialsForIdentity; K refreshes tokens from a persisted refresh token. All three store
 * their results in fields read by the getters, and connectionItem carries challenge values from
 * ParseChallenge to SrpAuth and ComputeKey.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    class JCr
    {
        /// <summary>
        /// Holds the configuration plus every derived or challenge value (SaltHex, SecretBlock,
        /// SRP_B, UserIdForSrp, Username) as attributes, so each later step relies on earlier steps
        /// having written them.
        /// </summary>
        private readonly RSBItem connectionItem;
        private readonly gOZ connProps;
        /// <summary>
        /// A fixed modulus parsed from base-16 text and shared by all instances; it is used by the
        /// zero checks on A and B and by ComputeKey, and g below is built from 2.
        /// </summary>
        private static JEB N = new JEB("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF", 16);
        private static JEB g = JEB.Q(2L);

        /// <summary>
        /// Token and credential fields stay null until a v, a or K call sets them.
        /// </summary>
        private string accessToken;
        private string expiresIn;
        private string idToken;
        private string refreshToken;
        private string accessKeyId;
        private string secretKey;
        private string sessionToken;
        private string expiration;

        public JCr(fk conn) : this(new DDE(conn))
        {
        }

        /// <summary>
        /// Throws RSBException when the pool id gives fewer than two parts on "_". For
        /// "us-east-1_abc", parts[1], "abc", becomes UserPoolIdWithoutRegion.
        /// </summary>
        public JCr(gOZ connectionProps)
        {
            connProps = connectionProps;
            connectionItem = gqf.Q();
            IO.a(connectionItem, connectionProps.LV());
            var tmp = JCu.m(connectionProps.EA("AwsCognitoRegion"));
            connectionItem.SetAttr("AwsUserPoolId", connectionProps.EA("AwsUserPoolId"));
            connectionItem.SetAttr("AwsUserPoolClientAppId", connectionProps.EA("AwsUserPoolClientAppId"));
            connectionItem.SetAttr("AwsUserPoolClientAppSecret", connectionProps.EA("AwsUserPoolClientAppSecret"));
            connectionItem.SetAttr("AwsIdentityPoolId", connectionProps.EA("AwsIdentityPoolId"));
            connectionItem.SetAttr("user", connectionProps.EA("user"));
            connectionItem.SetAttr("password", connectionProps.EA("password"));
            connectionItem.SetAttr("CognitoResolvedRegion", tmp);
            connectionItem.SetAttr("authscheme", connectionProps.EA(""));
            var poolid = connectionItem.GetAttr("AwsUserPoolId");
            var parts = LA.oj(poolid, true, "_");
            if (parts.Length < 2) throw new RSBException("Connection", "User Pool Id must match the following format region_id, for example us-east-1_00000000");
            connectionItem.SetAttr("UserPoolIdWithoutRegion", parts[1]);
            connectionItem.SetAttr("FormattedUserPoolId", LA.EV("cognito" + "-" + "idp" + "." + "{0}" + "/" + "{1}", (new string[] { JCu.c(tmp), poolid }) ));
            var secretstr = connectionItem.GetAttr("AwsUserPoolClientAppSecret");
            // Computed only when a secret is configured: the "HmacSHA256" result with the secret
            // as the first byte argument over user followed by the client app id, passed through
            // LA.sx. Later requests check for the secret before sending the hash.
            if (!LA.Gh(secretstr))
            {
                connectionItem.SetAttr("SecretHashBase64Encoded", LA.sx(IO.vU("HmacSHA256", LA.EQ(secretstr, "utf-8"), LA.EQ(connectionItem.GetAttr("user") + connectionItem.GetAttr("AwsUserPoolClientAppId"), "utf-8"))));
            }
        }

        public void v()
        {
            // Login
            var password = connectionItem.GetAttr("password");
            // Passing null as previousRefreshToken means refreshToken is set only if the login
            // response carries one.
            var response = LA.NL(connectionItem.GetAttr("authscheme"), "AwsCognitoSrp") ? SrpAuth() : InitiateAuth("USER_PASSWORD_AUTH", password);
            ProcessAuthResult(null, response);
        }

        /// <summary>
        /// Needs the idToken from v, which GetIdentityId and the Logins map both use. GetIdentityId
        /// runs while the body string is built, so GetId is sent before GetCredentialsForIdentity.
        /// OhT while reading the reply becomes a "500" error.
        /// </summary>
        public void a()
        {
            v();
            // GetCreds
            var creds = CreateCommand("AWSCognitoIdentityService.GetCredentialsForIdentity");
            creds.c("{" + "\"IdentityId\": \"" + GetIdentityId() + "\",\"Logins\":{\"" + connectionItem.GetAttr("FormattedUserPoolId") + "\":\"" + idToken + "\"}}");
            var resp = new Vg().gu(creds);
            try
            {
                Dr json = ParseJson(resp);
                json.C("/json/Credentials/AccessKeyId");
                accessKeyId = json.T();
                json.C("/json/Credentials/SecretKey");
                secretKey = json.T();
                json.C("/json/Credentials/SessionToken");
                sessionToken = json.T();
                json.C("/json/Credentials/Expiration");
                expiration = json.T();
            }
            catch (OhT ex)
            {
                throw JCE.x("500", LA.hx(ex), new object[] { });
            }
        }

        /// <summary>
        /// Sends the persisted token, even when it is empty, and passes it to ProcessAuthResult, so
        /// the old refresh token is kept if the reply omits RefreshToken.
        /// </summary>
        public void K()
        {
            var token = GetRefreshToken();
            OD resp = new OD();
            resp.v("/json/AuthFlow", "REFRESH_TOKEN_AUTH", WB.O);
            resp.v("/json/AuthParameters/REFRESH_TOKEN", token, WB.O);
            if (!LA.Gh(connectionItem.GetAttr("AwsUserPoolClientAppSecret")))
            {
                resp.v("/json/AuthParameters/SECRET_HASH", connectionItem.GetAttr("SecretHashBase64Encoded"), WB.O);
            }
            resp.v("/json/ClientId", connectionItem.GetAttr("AwsUserPoolClientAppId"), WB.O);
            Ju command = CreateCommand("AWSCognitoIdentityProviderService.InitiateAuth");
            command.c(resp.ToString());
            ProcessAuthResult(token, new Vg().gu(command));
        }

        /// <summary>
        /// AccessToken, ExpiresIn and IdToken are read unconditionally. RefreshToken is read only
        /// when present; otherwise previousRefreshToken is used unless LA.Gh rejects it, and
        /// failing that the field keeps its current value.
        /// </summary>
        private void ProcessAuthResult(string previousRefreshToken, string t)
        {
            try
            {
                Dr response = ParseJson(t);
                response.C("/json/AuthenticationResult/AccessToken");
                accessToken = response.T();
                response.C("/json/AuthenticationResult/ExpiresIn");
                expiresIn = response.T();
                response.C("/json/AuthenticationResult/IdToken");
                idToken = response.T();
                if (response.T("/json/AuthenticationResult/RefreshToken"))
                {
                    response.C("/json/AuthenticationResult/RefreshToken");
                    refreshToken = response.T();
                }
                else if (!LA.Gh(previousRefreshToken))
                {
                    refreshToken = previousRefreshToken;
                }
            }
            catch (OhT ex)
            {
                throw JCE.x("500", LA.hx(ex), new object[] { });
            }
        }

        /// <summary>
        /// authParams is the password for USER_PASSWORD_AUTH and the SRP_A value for USER_SRP_AUTH.
        /// Any other flow sends only USERNAME, the optional SECRET_HASH and ClientId.
        /// </summary>
        private string InitiateAuth(string authFlow, string authParams)
        {
            OD request = new OD();
            request.v("/json/AuthFlow", authFlow, WB.O);
            request.v("/json/AuthParameters/USERNAME", connectionItem.GetAttr("user"), WB.O);
            if (LA.NL(authFlow, "USER_PASSWORD_AUTH"))
            {
                request.v("/json/AuthParameters/PASSWORD", authParams, WB.O);
            }
            else if (LA.NL(authFlow, "USER_SRP_AUTH"))
            {
                request.v("/json/AuthParameters/SRP_A", authParams, WB.O);
            }
            if (!LA.Gh(connectionItem.GetAttr("AwsUserPoolClientAppSecret")))
            {
                request.v("/json/AuthParameters/SECRET_HASH", connectionItem.GetAttr("SecretHashBase64Encoded"), WB.O);
            }
            request.v("/json/ClientId", connectionItem.GetAttr("AwsUserPoolClientAppId"), WB.O);
            Ju command = CreateCommand("AWSCognitoIdentityProviderService.InitiateAuth");
            command.c(request.ToString());
            Vg vg = new Vg();
            string response = vg.gu(command);
            return response;
        }

        /// <summary>
        /// The steps must run in this order. A is sent first; ParseChallenge then stores the salt,
        /// secret block, B and user ids; only after that can ComputeKey and the signature be built.
        /// One timeStamp string is both signed and sent as TIMESTAMP, so the two always agree.
        /// </summary>
        private string SrpAuth()
        {
            int size = 128;
            // The private value comes from IO.Qt(128) combined with N, and A from g, a_num and N.
            // The check follows the error text: A % N must not be zero.
            var a_num = new JEB(1, IO.Qt(size)).y(N);
            var A = g.l(a_num, N);
            if (A.y(N).Equals(JEB.L)) throw new RSBException("500", "A % N cannot be zero");

            var response = InitiateAuth("USER_SRP_AUTH", A.XT(16));
            ParseChallenge(response);
            string timeStamp = Af.gI().DI("ddd" + " " + "MMM" + " " + "d" + " " + "HH" + ":" + "mm" + ":" + "ss" + " " + "UTC" + " " + "yyyy");
            string secretBlock = connectionItem.GetAttr("SecretBlock");
            byte[] K = ComputeKey(a_num, A);
            // The signature covers, in this order, the pool id without region, UserIdForSrp, the
            // secret block bytes from LA.sT and the timestamp. Changing the order changes the
            // signature.
            byte[] hmac = IO.vU("HmacSHA256", K, LA.js(new byte[][] {
                        LA.EQ(connectionItem.GetAttr("UserPoolIdWithoutRegion"), "utf-8"),
                        LA.EQ(connectionItem.GetAttr("UserIdForSrp"), "utf-8"),
                        LA.sT(secretBlock),
                        LA.EQ(timeStamp, "utf-8") }));
            OD request = new OD();
            request.v("/json/ClientId", connectionItem.GetAttr("AwsUserPoolClientAppId"), WB.O);
            request.v("/json/ChallengeName", "PASSWORD_VERIFIER", WB.O);
            request.v("/json/ChallengeResponses/PASSWORD_CLAIM_SECRET_BLOCK", secretBlock, WB.O);
            request.v("/json/ChallengeResponses/PASSWORD_CLAIM_SIGNATURE", LA.sx(hmac), WB.O);
            request.v("/json/ChallengeResponses/TIMESTAMP", timeStamp, WB.O);
            // USERNAME here is the challenge's USERNAME stored by ParseChallenge, not the
            // configured user.
            request.v("/json/ChallengeResponses/USERNAME", connectionItem.GetAttr("Username"), WB.O);
            if (!LA.Gh(connectionItem.GetAttr("SecretHashBase64Encoded")))
                request.v("/json/ChallengeResponses/SECRET_HASH", connectionItem.GetAttr("SecretHashBase64Encoded"), WB.O);
            Ju command = CreateCommand("AWSCognitoIdentityProviderService.RespondToAuthChallenge");
            command.c(request.ToString());

            string res = new Vg().gu(command);
            return res;
        }

        /// <summary>
        /// Any OhT while reading these paths becomes a "500" error. A B that is zero modulo N is
        /// rejected before it is stored for later use.
        /// </summary>
        private void ParseChallenge(string response)
        {
            try
            {
                Dr responseData = ParseJson(response);
                responseData.C("/json/ChallengeParameters/SALT");
                connectionItem.SetAttr("SaltHex", responseData.T());
                responseData.C("/json/ChallengeParameters/SECRET_BLOCK");
                connectionItem.SetAttr("SecretBlock", responseData.T());
                responseData.C("/json/ChallengeParameters/SRP_B");
                connectionItem.SetAttr("SRP_B", responseData.T());
                JEB receivedBNum = new JEB(connectionItem.GetAttr("SRP_B"), 16);
                if (receivedBNum.y(N).Equals(JEB.L)) throw new RSBException("500", "SRP error, B % N cannot be zero");
                responseData.C("/json/ChallengeParameters/USER_ID_FOR_SRP");
                connectionItem.SetAttr("UserIdForSrp", responseData.T());
                responseData.C("/json/ChallengeParameters/USERNAME");
                connectionItem.SetAttr("Username", responseData.T());
            }
            catch (OhT ex)
            {
                throw JCE.x("500", LA.hx(ex), new object[] { });
            }
        }

        private string GetIdentityId()
        {
            try
            {
                Ju command = CreateCommand("AWSCognitoIdentityService.GetId");
                command.c("{" + "\"IdentityPoolId\": \"" + connectionItem.GetAttr("AwsIdentityPoolId") + "\",\"Logins\":"
                                + "{\"" + connectionItem.GetAttr("FormattedUserPoolId") + "\":\"" + idToken + "\"}}");
                string response = new Vg().gu(command);
                Dr responseData = ParseJson(response);
                responseData.C("/json/IdentityId");
                string identityID = responseData.T();
                return identityID;
            }
            catch (Exception ex)
            {
                throw JCE.x("500", LA.hx(ex), new object[] { });
            }
        }

        /// <summary>
        /// A and B are hashed with "SHA256" into u, which must not be zero. x comes from "SHA256"
        /// over the salt bytes and then the hash of pool id without region, UserIdForSrp, ":" and
        /// password. k_num comes from "SHA256" over N and g. These feed S_num, and DeriveKey turns
        /// the bytes of u and S_num into the key.
        /// </summary>
        private byte[] ComputeKey(JEB a_value, JEB A)
        {
            JEB B_num = new JEB(connectionItem.GetAttr("SRP_B"), 16);
            byte[] digest = IO.aY("SHA256", LA.js(new byte[][] { A.U(), B_num.U() }));
            JEB u = new JEB(1, digest);
            if (u.Equals(JEB.L)) throw new RSBException("500", "Hash of A and B cannot be zero");
            byte[] credentialHash = IO.aY("SHA256", LA.EQ(connectionItem.GetAttr("UserPoolIdWithoutRegion") + connectionItem.GetAttr("UserIdForSrp") + ":" + connectionItem.GetAttr("password"), "utf-8"));
            JEB salt_num = new JEB(connectionItem.GetAttr("SaltHex"), 16);
            byte[] saltedCredentialHash = IO.aY("SHA256", LA.js(new byte[][] { salt_num.U(), credentialHash }));
            JEB x = new JEB(1, saltedCredentialHash);
            byte[] nGHash = IO.aY("SHA256", LA.js(new byte[][] { N.U(), g.U() }));
            JEB k_num = new JEB(1, nGHash);
            JEB g_mod_pow_x = g.l(x, N);
            JEB k_num_g_mod_pow_x = k_num.c(g_mod_pow_x);
            JEB base_value = B_num.a(k_num_g_mod_pow_x);
            JEB exp_value = a_value.S(u.c(x));
            JEB S_num = base_value.l(exp_value, N).y(N);
            byte[] hkdf = DeriveKey(u.U(), S_num.U());
            return hkdf;
        }

        /// <summary>
        /// Expands a key from salt and keyMaterial into 16 bytes. Each round runs "HmacSHA256"
        /// under prk over the previous block, the label bytes and a one-byte counter that starts at
        /// 1. Because HmacSHA256 yields 32 bytes, the first round fills all 16 bytes and the loop
        /// runs once.
        /// </summary>
        private byte[] DeriveKey(byte[] salt, byte[] keyMaterial)
        {
            int length = 16;
            byte[] prk = IO.vU("HmacSHA256", salt, keyMaterial);
            byte[] result = new byte[length];
            byte[] block = new byte[0];
            int written = 0;
            byte counter = 1;
            while (written < length)
            {
                block = IO.vU("HmacSHA256", prk, LA.js(new byte[][] { block, LA.EQ("Caldera Derived Key", "utf-8"), new byte[] { counter } }));
                for (int index = 0; index < block.Length && written < length; index++, written++)
                {
                    result[written] = block[index];
                }
                counter++;
            }
            return result;
        }

        private Dr ParseJson(string text)
        {
            Dr json = new Dr();
            json.f(true);
            json.j("StringProcessingOptions=3");
            json.p(text);
            json.gs();
            return json;
        }

        /// <summary>
        /// Scans the persisted "key=value;" list: "_accessToken=x;_refreshToken=y" yields "y".
        /// Returns "" when no key matches or the string is empty.
        /// </summary>
        private string GetRefreshToken()
        {
            string _tokenMD = connProps.EA("_persist_credentialstoken");
            if (_tokenMD.Length > 0)
            {
                var atts = LA.oq(_tokenMD, true, ';');
                foreach (var att in atts)
                {
                    string key = JqD.Q(att, 0, att.IndexOf('='));
                    string value = JqD.H(att, att.IndexOf('=') + 1);
                    if (LA.NL(key, "_refreshToken"))
                    {
                        return value;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// GetId and GetCredentialsForIdentity go to the cognito-identity host after ctx.Q(null);
        /// every other target goes to cognito-idp. Both hosts take their region part from JCu.c of
        /// CognitoResolvedRegion.
        /// </summary>
        private Ju CreateCommand(string amzTarget)
        {
            VJ ctx = new VJ(connectionItem, connProps.LV().WO());
            ctx.Wv("application/x-amz-json-1.1");
            string resolvedRegion = connectionItem.GetAttr("CognitoResolvedRegion");
            if (LA.NL(amzTarget, "AWSCognitoIdentityService.GetId") || LA.NL(amzTarget, "AWSCognitoIdentityService.GetCredentialsForIdentity"))
            {
                ctx.Q(null);
                ctx.jQ(LA.EV("https://cognito-identity" + "." + "{0}" + "/",
                        (new string[] { JCu.c(resolvedRegion) })));
            }
            else
            {
                ctx.jQ(LA.EV("https://cognito-idp" + "." + "{0}" + "/",
                    (new string[] { JCu.c(resolvedRegion) })));
            }
            if (!LA.Gh(amzTarget)) ctx.G("x-amz-target", amzTarget);
            Ju command = new Ju(ctx);
            return command;
        }

        /// <summary>
        /// w, c, b and S return the credentials set by a; d, j, H and y return the tokens set by v
        /// or K.
        /// </summary>
        public string w()
        {
            string value = accessKeyId;
            return value;
        }

        public string c()
        {
            string value = secretKey;
            return value;
        }

        public string b()
        {
            string value = sessionToken;
            return value;
        }

        public string S()
        {
            string value = expiration;
            return value;
        }

        public string d()
        {
            string value = accessToken;
            return value;
        }

        public string j()
        {
            string value = expiresIn;
            return value;
        }

        public string H()
        {
            string value = idToken;
            return value;
        }

        public string y()
        {
            string value = refreshToken;
            return value;
        }
    }
}
