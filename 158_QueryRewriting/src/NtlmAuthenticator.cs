/*
 * Drives a two-step NTLM client handshake over an NtlmEngine. The caller creates the negotiate
 * token, sends it, stores the server's challenge, then creates the response token from the stored
 * credentials. Optional Base64 encoding applies to tokens going out and coming in. A small state
 * value marks the handshake as in progress between the two steps and blocks switching to the
 * platform API meanwhile. Named options read and write the same flags through GetProperty.
 */
using System.Text;

namespace QueryRewriting
{
    internal sealed class NtlmAuthenticator : QueryRewriting.EmptyArrays
    {
        /// <summary>
        /// ClearState runs before SetUsePlatformApi, so state is 0 and the busy check in that
        /// setter cannot throw during construction. A context that is not an AuthContext is
        /// ignored.
        /// </summary>
        public NtlmAuthenticator(object context, object settings) : base(settings)
        {
            bool notContext = !(context is QueryRewriting.AuthContext);
            if (!notContext)
            {
                authContext = (QueryRewriting.AuthContext)context;
            }
            engine = new QueryRewriting.NtlmEngine(false);
            ClearState();
            encodeToken = true;
            decodeToken = true;
            usePlatformApi = false;
            SetUsePlatformApi(usePlatformApi);
        }
        public void SetUserName(string name)
        {
            user.SetText(name);
        }
        public string GetUserName()
        {
            string name = user.GetText();
            return name;
        }
        public void SetPassword(string value)
        {
            password.SetText(value);
        }
        public string GetPassword()
        {
            string value = password.GetText();
            return value;
        }
        /// <summary>
        /// Only level 1 selects NTLMv1; every other value, including 0 or negative levels, selects
        /// NTLMv2.
        /// </summary>
        public void SetCompatibility(int level)
        {
            bool notOne = !(level == 1);
            if (!notOne)
            {
                engine.SetNtlmV2(false);
            }
            else
            {
                engine.SetNtlmV2(true);
            }
        }
        /// <summary>
        /// Reads the engine flag back, so after SetCompatibility(1) this returns 1 and after any
        /// other level it returns 2.
        /// </summary>
        public int GetNtlmVersion()
        {
            int version = engine.IsNtlmV2() ? 2 : 1;
            return version;
        }
        /// <summary>
        /// With encodeToken on, the response is Base64 encoded into encodedBuffer. That buffer is
        /// shared with GetChallengeToken and GetTypeOneToken, so each of these calls overwrites
        /// what the previous one put there.
        /// </summary>
        public byte[] GetResponseToken()
        {
            byte[] token;
            bool raw = !encodeToken;
            if (!raw)
            {
                encodedBuffer.Assign(QueryRewriting.StringHelper.ToBase64(responseToken.GetBytes(), false));
                token = encodedBuffer.GetBytes();
            }
            else
            {
                token = responseToken.GetBytes();
            }
            return token;
        }
        /// <summary>
        /// The token is stored as given and then, when decodeToken is on, Base64 decoded in place.
        /// CreateChallengeResponse therefore works on raw bytes either way.
        /// </summary>
        public void SetChallengeToken(byte[] token)
        {
            challengeToken.Assign(token);
            bool raw = !decodeToken;
            if (!raw)
            {
                challengeToken.DecodeBase64();
            }
        }
        /// <summary>
        /// Uses encodeToken, not decodeToken, so a challenge stored from Base64 text is re-encoded
        /// on the way out only when output encoding is on.
        /// </summary>
        public byte[] GetChallengeToken()
        {
            byte[] token;
            bool raw = !encodeToken;
            if (!raw)
            {
                encodedBuffer.Assign(QueryRewriting.StringHelper.ToBase64(challengeToken.GetBytes(), false));
                token = encodedBuffer.GetBytes();
            }
            else
            {
                token = challengeToken.GetBytes();
            }
            return token;
        }
        public byte[] GetTypeOneToken()
        {
            byte[] token;
            bool raw = !encodeToken;
            if (!raw)
            {
                encodedBuffer.Assign(QueryRewriting.StringHelper.ToBase64(negotiateToken.GetBytes(), false));
                token = encodedBuffer.GetBytes();
            }
            else
            {
                token = negotiateToken.GetBytes();
            }
            return token;
        }
        /// <summary>
        /// Changing the value is allowed only while no handshake is in progress (state 0). Setting
        /// the current value again is always accepted, even mid-handshake. Otherwise error 101 is
        /// thrown.
        /// </summary>
        public void SetUsePlatformApi(bool value)
        {
            bool idle = state == 0 || usePlatformApi == value;
            if (!idle)
            {
                throw new QueryRewriting.As4Exception(101, "Component is busy.");
            }
            usePlatformApi = value;
            engine.SetUsePlatformApi(usePlatformApi);
        }
        public QueryRewriting.CertificateFingerprint GetWorkstation()
        {
            QueryRewriting.CertificateFingerprint cert = engine.GetCertificate();
            return cert;
        }
        /// <summary>
        /// A null certificate switches certificate use off without clearing any certificate the
        /// engine already holds.
        /// </summary>
        public void SetSigningCertificate(QueryRewriting.CertificateFingerprint cert)
        {
            bool hasCert = cert != null;
            if (!hasCert)
            {
                engine.SetUseCertificate(false);
            }
            else
            {
                engine.SetCertificate(cert);
                engine.SetUseCertificate(true);
            }
        }
        /// <summary>
        /// First step of the handshake. The empty challenge array marks this as the negotiate
        /// message. Setting state to 1 locks SetUsePlatformApi until a response is created or the
        /// component is reset.
        /// </summary>
        public void CreateNegotiateToken()
        {
            negotiateToken.Assign(engine.CreateToken("NTLM", user.GetText(), "", password.GetText(), "", QueryRewriting.EmptyArrays.EmptyBytes, null));
            state = 1;
        }
        /// <summary>
        /// Second step. It needs a non-empty challenge (error 103) and a user name or password
        /// unless the platform API is in use (error 102). Only success returns state to 0; an
        /// exception leaves the handshake marked in progress.
        /// </summary>
        public void CreateChallengeResponse()
        {
            bool ready = challengeToken.Length() > 0;
            if (!ready)
            {
                throw new QueryRewriting.As4Exception(103, "ChallengeToken must be specified.");
            }
            ready = user.Length() > 0 || password.Length() > 0 || usePlatformApi;
            if (!ready)
            {
                throw new QueryRewriting.As4Exception(102, "User and password must be specified.");
            }
            responseToken.Assign(engine.CreateToken("NTLM", user.GetText(), "", password.GetText(), "", challengeToken.GetBytes(), null));
            state = 0;
        }
        public void Reset()
        {
            ClearState();
        }
        /// <summary>
        /// Each known name is handled as a get or a set. A get returns the value as text
        /// ("True"/"False" for flags), and a set falls through to return an empty string. Unknown
        /// names go to the base class.
        /// </summary>
        protected internal override string GetProperty(QueryRewriting.ConfigReader2 option)
        {
            bool skip = !option.IsName("UsePlatformNTLMAPI");
            if (!skip)
            {
                skip = !option.IsGet();
                if (!skip)
                {
                    return usePlatformApi ? "True" : "False";
                }
                // Turning the platform API on throws 702 where it is unsupported. Turning it off
                // is always passed on to SetUsePlatformApi, which can still throw the busy error.
                skip = QueryRewriting.EmptyArrays.IsPlatformApiSupported() || !option.GetBoolValue();
                if (!skip)
                {
                    throw new QueryRewriting.As4Exception(702, "UsePlatformNTLMAPI is not supported on this operating system.");
                }
                SetUsePlatformApi(option.GetBoolValue());
            }
            else
            {
                skip = !option.IsName("Workstation");
                if (!skip)
                {
                    skip = !option.IsGet();
                    if (!skip)
                    {
                        return engine.GetWorkstation();
                    }
                    engine.SetWorkstation(option.GetValue());
                }
                else
                {
                    skip = !option.IsName("EncodeToken");
                    if (!skip)
                    {
                        skip = !option.IsGet();
                        if (!skip)
                        {
                            return encodeToken ? "True" : "False";
                        }
                        encodeToken = option.GetBoolValue();
                    }
                    else
                    {
                        skip = !option.IsName("DecodeToken");
                        if (!skip)
                        {
                            skip = !option.IsGet();
                            if (!skip)
                            {
                                return decodeToken ? "True" : "False";
                            }
                            decodeToken = option.GetBoolValue();
                        }
                        else
                        {
                            skip = !option.IsName("");
                            if (!skip)
                            {
                                skip = !option.IsGet();
                                if (!skip)
                                {
                                    return engine.GetOptionFlag() ? "True" : "False";
                                }
                                engine.SetOptionFlag(option.GetBoolValue());
                            }
                            else
                            {
                                // CurrentNTLMUser can only be read; a set request for it, like any
                                // unknown name, is passed to the base class.
                                skip = !option.IsName("CurrentNTLMUser") || !option.IsGet();
                                if (!skip)
                                {
                                    return engine == null ? "" : engine.GetCurrentUser();
                                }
                                return base.GetProperty(option);
                            }
                        }
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Clears the user name and password along with all tokens, so after Reset the credentials
        /// must be set again before the next handshake.
        /// </summary>
        private void ClearState()
        {
            user.Clear();
            password.Clear();
            negotiateToken.Clear();
            challengeToken.Clear();
            responseToken.Clear();
            encodedBuffer.Clear();
            state = 0;
        }
        private QueryRewriting.NtlmEngine engine;
        private bool encodeToken;
        private bool decodeToken;
        private bool usePlatformApi;
        private int state;
        private QueryRewriting.AuthContext authContext;
        private QueryRewriting.TextBuffer user = new QueryRewriting.TextBuffer();
        private QueryRewriting.TextBuffer password = new QueryRewriting.TextBuffer();
        private QueryRewriting.TextBuffer responseToken = new QueryRewriting.TextBuffer();
        private QueryRewriting.TextBuffer challengeToken = new QueryRewriting.TextBuffer();
        private QueryRewriting.TextBuffer negotiateToken = new QueryRewriting.TextBuffer();
        private QueryRewriting.TextBuffer encodedBuffer = new QueryRewriting.TextBuffer();
    }
}
