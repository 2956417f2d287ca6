/*
 * Holds NTLM client configuration and token buffers around a TokenEngine, and exposes its settings
 * through string-keyed GetFeature entries. The constructor resets every buffer and sets state to 0
 * before selecting the platform API mode, so that first selection cannot hit the busy check.
 * SetUsePlatformApi refuses to switch modes while state is non-zero. WriteInput stores an incoming
 * token and decodes it when DecodeToken is on.
 */
namespace DataProvider {
    internal sealed class NtlmAuthenticator : ByteConstants {
        private TokenEngine engine;
        private bool encodeToken;
        private bool decodeToken;
        private bool usePlatformApi;
        private int state;
        private ClientContext context;

        private TextBuilder request = new TextBuilder();
        private TextBuilder response = new TextBuilder();
        private TextBuilder tokenBuffer = new TextBuilder();
        private TextBuilder inputToken = new TextBuilder();

        private TextBuilder workBuffer = new TextBuilder();
        private TextBuilder extraBuffer = new TextBuilder();

        /// <summary>
        /// Keeps c as the client context only when it is a ClientContext; anything else leaves
        /// context null without error. The base receives i.
        /// </summary>
        public NtlmAuthenticator(object c, object i)
            : base(i) {
            bool t = !(c is ClientContext);
            if (!t) {
                context = (ClientContext)c;
            }
            engine = new TokenEngine(false);
            // Reset runs before SetUsePlatformApi, because it sets state to 0 and so lets the
            // first mode choice pass the busy check.
            this.Reset();
            encodeToken = true;
            decodeToken = true;
            this.usePlatformApi = false;
            SetUsePlatformApi(this.usePlatformApi);
        }

        public void AppendRequest(string c) {
            request.Set(c);
        }

        public void AppendResponse(string c) {
            this.response.Set(c);
        }

        /// <summary>
        /// Only the value 1 turns the engine's quiet mode off; every other value, including 0,
        /// turns it on.
        /// </summary>
        public void SetDebugMode(int c) {
            bool i = !(c == 1);
            if (!i) {
                engine.SetQuietMode(false);
            }
            else {
                engine.SetQuietMode(true);
            }
        }

        /// <summary>
        /// Replaces inputToken with the given bytes and decodes them in place when decodeToken is
        /// true. The constructor sets decodeToken to true.
        /// </summary>
        public void WriteInput(byte[] c) {
            this.inputToken.SetBytes(c);
            bool i = !decodeToken;
            if (!i) {
                this.inputToken.Decode();
            }
        }

        /// <summary>
        /// Throws 101 only when state is non-zero and the mode would actually change, so re-setting
        /// the current value is allowed at any time.
        /// </summary>
        public void SetUsePlatformApi(bool c) {
            bool i = state == 0 || this.usePlatformApi == c;
            if (!i) {
                throw new ArchiveException(101, "Component is busy.");
            }
            this.usePlatformApi = c;
            engine.SetUsePlatformApi(this.usePlatformApi);
        }

        /// <summary>
        /// Bare keys read a setting and keyed values write it. Boolean reads return "True" or
        /// "False". A successful write falls through to return an empty string, and unrecognised
        /// keys go to the base class.
        /// </summary>
        protected internal override string GetFeature(ConfigEntry c) {
            bool t = !c.KeyIs("UsePlatformNTLMAPI");
            if (!t) {
                t = !c.IsBareKey();
                if (!t) {
                    return this.usePlatformApi ? "True" : "False";
                }
                // Turning the platform API on outside Windows throws 702, while turning it off is
                // accepted on every system.
                t = ByteConstants.IsWindows() || !c.GetBoolean();
                if (!t) {
                    throw new ArchiveException(702, "UsePlatformNTLMAPI is not supported on this operating system.");
                }
                SetUsePlatformApi(c.GetBoolean());
            }
            else {
                t = !c.KeyIs("Workstation");
                if (!t) {
                    t = !c.IsBareKey();
                    if (!t) {
                        return engine.GetWorkstation();
                    }
                    engine.SetWorkstation(c.GetValue());
                }
                else {
                    t = !c.KeyIs("EncodeToken");
                    if (!t) {
                        t = !c.IsBareKey();
                        if (!t) {
                            return encodeToken ? "True" : "False";
                        }
                        encodeToken = c.GetBoolean();
                    }
                    else {
                        t = !c.KeyIs("DecodeToken");
                        if (!t) {
                            t = !c.IsBareKey();
                            if (!t) {
                                return decodeToken ? "True" : "False";
                            }
                            decodeToken = c.GetBoolean();
                        }
                        else {
                            t = !c.KeyIs("");
                            if (!t) {
                                t = !c.IsBareKey();
                                if (!t) {
                                    return engine.GetOption() ? "True" : "False";
                                }
                                engine.SetOption(c.GetBoolean());
                            }
                            else {
                                // CurrentNTLMUser can only be read; a non-bare form falls to the
                                // base class.
                                t = !c.KeyIs("CurrentNTLMUser") || !c.IsBareKey();
                                if (!t) {
                                    return engine == null ? "" : engine.GetCurrentUser();
                                }
                                return base.GetFeature(c);
                            }
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Empties the request, response and token buffers and returns state to 0, the only state
        /// in which SetUsePlatformApi may change modes.
        /// </summary>
        private void Reset() {
            request.Clear();
            this.response.Clear();
            this.workBuffer.Clear();
            this.inputToken.Clear();
            tokenBuffer.Clear();
            extraBuffer.Clear();
            state = 0;
        }
    }
}
