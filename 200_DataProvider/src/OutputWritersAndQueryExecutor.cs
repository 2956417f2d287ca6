/*
 * Builds OAuth request properties from connection options and request attributes, and runs an
 * HTTP-backed query whose response body is streamed into an output writer chosen by format. The
 * OAuthParams methods read an IPropertyStore, either directly or through a SettingsAccessor
 * wrapping an IDatabase, and pass values to an AttributeCollection2. The versioned entry points
 * set the token and version keys and then share ApplyCommonOAuthSettings, which ends with
 * ApplyJwtSettings. OperationRunner calls its steps before and after RegisterHost, which
 * QueryExecutor2 overrides to load a QueryState, build the writer and HttpRequest, and execute.
 * Body chunks reach OnData and a ChunkDecoder, ProcessBuffer hands characters to the writer, and
 * OnStep(1) finishes it. Errors are held in LastError until ThrowIfError raises them, and it also
 * consults the writer's Cursor and the leading body bytes kept in ByteBuffer.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace DataProvider
{
    /// <summary>
    /// Maps connection OAuth settings onto OAuth request properties for OAuth 1.0 and 2.0.
    /// </summary>
    internal class OAuthParams
    {
        /// <summary>
        /// Public, static and not readonly, so any caller can replace it. The overloads that take
        /// no callback argument read it at call time and pass it on as the last callback_url
        /// fallback.
        /// </summary>
        public static string DefaultCallbackUrl = "http://localhost:33333";

        /// <summary>
        /// Applies the OAuth 1.0 properties of the given connection.
        /// </summary>
        public static void ApplyConnectionAuth(IDatabase sqlCtl, AttributeCollection2 props, string verifier, string state, string callbackUrlFromStateParam)
        {
            // Wraps the connection in a SettingsAccessor so the IPropertyStore overload can read
            // its options. The IDatabase-based OAuth 2.0 entry points wrap the connection the same
            // way.
            ApplyOAuth1Params(new SettingsAccessor(sqlCtl), props, verifier, state, callbackUrlFromStateParam);
        }

        /// <summary>
        /// Applies the OAuth 1.0 properties of the given settings.
        /// </summary>
        public static void ApplyOAuth1Params(IPropertyStore sqlCtl, AttributeCollection2 props, string verifier, string state, string callbackUrlFromStateParam)
        {
            // Nothing later on this path, including ApplyCommonOAuthSettings and ApplyJwtSettings,
            // writes the version key again.
            props.XP("version", "1.0");
            // The secret is looked up under oauthaccesstokensecret first. When StringUtil.vO holds
            // for that value, the _persist_ prefixed option is read instead and used as it comes
            // back, with no second test.
            string oAuthAccessTokenSecret = sqlCtl.GetOption("oauthaccesstokensecret");
            if (StringUtil.vO(oAuthAccessTokenSecret))
                oAuthAccessTokenSecret = sqlCtl.GetOption("_persist_oauthaccesstokensecret");

            // token_secret and token are passed to props.XP whatever the lookups produced. The
            // OAuth 2.0 path, by contrast, guards each token key before writing it.
            props.XP("token_secret", oAuthAccessTokenSecret);
            // Same two-step lookup as the secret: the plain option first, then the _persist_
            // prefixed one when StringUtil.vO holds for the first.
            string oAuthAccessToken = sqlCtl.GetOption("oauthaccesstoken");
            if (StringUtil.vO(oAuthAccessToken))
                oAuthAccessToken = sqlCtl.GetOption("_persist_oauthaccesstoken");

            props.XP("token", oAuthAccessToken);

            // The shared settings run after the version-specific keys. ApplyCommonOAuthSettings
            // later reads callback_url back from props, so it has to come after anything that sets
            // it.
            ApplyCommonOAuthSettings(sqlCtl, props, verifier, state, callbackUrlFromStateParam);
        }

        /// <summary>
        /// Applies the OAuth 2.0 properties of the given connection with the default callback URL.
        /// </summary>
        public static void ApplyOAuth2WithDefaultCallback(IDatabase sqlCtl, AttributeCollection2 props, string verifier, string state)
        {
            // DefaultCallbackUrl is only the last resort for callback_url. It is reached when
            // StringUtil.vO holds for CallbackUrl in both props and the connection options.
            ApplyOAuth2Params(new SettingsAccessor(sqlCtl), props, verifier, state, OAuthParams.DefaultCallbackUrl);
        }

        /// <summary>
        /// Applies the OAuth 2.0 properties of the given settings with the default callback URL.
        /// </summary>
        public static void ApplyOAuth1Params(IPropertyStore sqlCtl, AttributeCollection2 props, string verifier, string state)
        {
            // Forwards to ApplyOAuth2Params, so version 2.0 is written here. Only the missing
            // callback argument tells this overload apart from the five-argument one that writes
            // version 1.0.
            ApplyOAuth2Params(sqlCtl, props, verifier, state, OAuthParams.DefaultCallbackUrl);
        }

        /// <summary>
        /// Applies the OAuth 2.0 properties of the given connection.
        /// </summary>
        public static void ApplyOAuth2Connection(IDatabase sqlCtl, AttributeCollection2 props, string verifier, string state, string callbackUrlFromStateParam)
        {
            ApplyOAuth2Params(new SettingsAccessor(sqlCtl), props, verifier, state, callbackUrlFromStateParam);
        }

        /// <summary>
        /// Applies the OAuth 2.0 properties of the given settings.
        /// </summary>
        public static void ApplyOAuth2Params(IPropertyStore sqlCtl, AttributeCollection2 props, string verifier, string state, string callbackUrlFromStateParam)
        {
            // Each token key takes the value already in props under OAuthAccessToken first and the
            // connection option of the same name second. When StringUtil.vO holds for both,
            // props.XP is not called for that key.
            if (!StringUtil.vO(props.Lf("OAuthAccessToken")))
                props.XP("token", props.Lf("OAuthAccessToken"));
            else if (!StringUtil.vO(sqlCtl.GetOption("OAuthAccessToken")))
                props.XP("token", sqlCtl.GetOption("OAuthAccessToken"));
            // The refresh token follows the same order, props before connection, and likewise
            // writes nothing when both sources meet StringUtil.vO.
            if (!StringUtil.vO(props.Lf("OAuthRefreshToken")))
                props.XP("refresh_token", props.Lf("OAuthRefreshToken"));
            else if (!StringUtil.vO(sqlCtl.GetOption("OAuthRefreshToken")))
                props.XP("refresh_token", sqlCtl.GetOption("OAuthRefreshToken"));

            // Written after the token keys and before the shared settings; as on the 1.0 path, no
            // later step writes version.
            props.XP("version", "2.0");
            ApplyCommonOAuthSettings(sqlCtl, props, verifier, state, callbackUrlFromStateParam);
        }

        /// <summary>
        /// Applies the OAuth settings shared by all versions.
        /// </summary>
        public static void ApplyCommonOAuthSettings(IPropertyStore conn, AttributeCollection2 props, string verifier, string state, string callbackUrlFromStateParam)
        {
            // The connection scope is used only when props has no scope that passes the
            // StringUtil.vO test. A scope supplied with the request therefore takes precedence.
            if (StringUtil.vO(props.Lf("scope")) && !StringUtil.vO(conn.GetOption("scope")))
                props.XP("scope", conn.GetOption("scope"));

            if (!StringUtil.vO(conn.GetOption("OAuthLaunchBrowserCmd")))
                props.XP("launch_browser_cmd", conn.GetOption("OAuthLaunchBrowserCmd"));

            // callback_url is chosen in this order: props CallbackUrl, then connection
            // CallbackUrl, then callbackUrlFromStateParam. The last one is written without any
            // test. For example, with no CallbackUrl anywhere and a default-callback overload,
            // callback_url becomes DefaultCallbackUrl.
            if (!StringUtil.vO(props.Lf("CallbackUrl")))
            {
                props.XP("callback_url", props.Lf("CallbackUrl"));
            }
            else if (!StringUtil.vO(conn.GetOption("CallbackUrl")))
            {
                props.XP("callback_url", conn.GetOption("CallbackUrl"));
            }
            else
            {
                props.XP("callback_url", callbackUrlFromStateParam);
            }

            // Client credentials found on the connection are written here. The block below runs
            // only when StringUtil.vO holds for both of these options.
            if (!StringUtil.vO(conn.GetOption("oauthclientid")))
                props.XP("client_id", conn.GetOption("oauthclientid"));
            if (!StringUtil.vO(conn.GetOption("oauthclientsecret")))
                props.XP("client_secret", conn.GetOption("oauthclientsecret"));

            // This branch handles a connection where StringUtil.vO holds for both oauthclientid
            // and oauthclientsecret. Embedded credentials, computed or reused, then fill client_id
            // and client_secret, and IsEvdeFenOAuth is set.
            if (StringUtil.vO(conn.GetOption("oauthclientid")) && StringUtil.vO(conn.GetOption("oauthclientsecret")))
            {
                // The double negation reduces to one case: EvdeFenApp matches the fixed app name
                // under StringUtil.tA and UseEvdeFenCallback does not pass StringUtil.tX with
                // default false. Only that combination throws; every other one carries on.
                if (!(!StringUtil.tA(conn.GetOption("EvdeFenApp"), "CloudHub") || StringUtil.tX(props.Lf("UseEvdeFenCallback"), false)))
                    throw new DetailedException("OAuthException", "Custom OAuth credentials must be specified.");

                // The stored embedded values are read up front. That way, when StringUtil.vO does
                // not hold for _embedded_clientid, the else branch can reuse both without
                // recomputing them.
                string existingId = conn.GetOption("_embedded_clientid");
                string existingSecret = conn.GetOption("_embedded_clientsecret");

                // The fixed ASCII bytes are converted with StringUtil.xk before each Cipher.l
                // call.
                byte[] OneSalt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

                // These initial values are what reach props when StringUtil.vO holds for verifier,
                // because neither inner branch runs then.
                String idToSetOnConn = "";
                String reSecretToSetOnConn = "";
                if(!StringUtil.vO(verifier))
                {
                    if (StringUtil.vO(existingId))
                    {
                        try
                        {
                            // The id is derived from verifier and the secret from state. The
                            // secret keeps its initial value when StringUtil.vO holds for state.
                            // Both are stored on the connection, so the next call with a verifier
                            // takes the reuse branch instead of deriving them again.
                            idToSetOnConn = StringUtil.xk(Cipher.l(StringUtil.xk(OneSalt), verifier));
                            if (!StringUtil.vO(state))
                                reSecretToSetOnConn = StringUtil.xk(Cipher.l(StringUtil.xk(OneSalt), state));
                            conn.SetOption("_embedded_clientid", idToSetOnConn);
                            conn.SetOption("_embedded_clientsecret", reSecretToSetOnConn);
                        }
                        catch (Exception ex)
                        {
                            // Any failure during derivation or storage becomes a DetailedException
                            // with an empty code and the StringUtil.xB text of the original. The
                            // original is not attached as the inner exception.
                            throw new DetailedException("", StringUtil.xB(ex));
                        }
                    }
                    else
                    {
                        // Reuses the pair stored by an earlier call. The stored secret is taken as
                        // is, even if it was stored from an empty state.
                        idToSetOnConn = existingId;
                        reSecretToSetOnConn = existingSecret;
                    }
                }

                // These writes are unconditional in this branch. The earlier client_id and
                // client_secret writes did not run here, because both options met StringUtil.vO.
                props.XP("client_id", idToSetOnConn);
                props.XP("client_secret", reSecretToSetOnConn);
                props.XP("IsEvdeFenOAuth", "true");

                // With the callback flag set, the callback_url chosen above is copied into state
                // and callback_url is replaced by a fixed provider endpoint. state must be written
                // first, because it reads callback_url before that key is overwritten.
                if (StringUtil.tX(props.Lf("UseEvdeFenCallback"), false))
                {
                    props.XP("state", props.Lf("callback_url"));
                    props.XP("callback_url", "https://oauth.provider.example/oauth/");
                }
            }
            else if (StringUtil.tA(conn.GetOption("EvdeFenApp"), "CloudHub"))
            {
                props.XP("IsEvdeFenOAuth", "true");
                props.XP("state", props.Lf("callback_url"));
                props.XP("callback_url", "https://oauth.provider.example/oauth/");
            }

            // The auth scheme option is read through the key held in just._oauth_schema.
            // ApplyJwtSettings reads the same option again below.
            if (!StringUtil.vO(conn.GetOption(just._oauth_schema)))
                props.XP("authscheme", conn.GetOption(just._oauth_schema));

            // JWT settings come last, so the flags set there override any earlier oauth_use_jwt
            // value.
            OAuthParams.ApplyJwtSettings(conn, props);
        }

        /// <summary>
        /// Copies each JWT option from the connection only when it passes the StringUtil.vO test.
        /// It then sets the cert-store flags from the auth scheme option and whether a certificate
        /// is configured.
        /// </summary>
        public static void ApplyJwtSettings(IPropertyStore conn, AttributeCollection2 props)
        {
            if (!StringUtil.vO(conn.GetOption("oauthusejwt")))
                props.XP("oauth_use_jwt", conn.GetOption("oauthusejwt"));
            if (!StringUtil.vO(conn.GetOption("OAuthJWTIssuer")))
                props.XP("jwt_issuer", conn.GetOption("OAuthJWTIssuer"));
            if (!StringUtil.vO(conn.GetOption("OAuthJWTSubject")))
                props.XP("jwt_subject", conn.GetOption("OAuthJWTSubject"));
            if (!StringUtil.vO(conn.GetOption("OAuthJWTValidityTime")))
                props.XP("jwt_validity_time", conn.GetOption("OAuthJWTValidityTime"));
            if (!StringUtil.vO(conn.GetOption("OAuthJWTCertType")))
                props.XP("jwt_cert_store_type", conn.GetOption("OAuthJWTCertType"));

            string oauthJWTCert = conn.GetOption("OAuthJWTCert");
            if (!StringUtil.vO(oauthJWTCert))
                props.XP("jwt_cert_store", oauthJWTCert);

            string oauthType = conn.GetOption(just._oauth_schema);
            // Scheme OAuthJWT, or auto with a certificate, turns on both JWT flags and overrides
            // any oauth_use_jwt copied from oauthusejwt above. Of the Azure service principal
            // schemes, the cert variant always enables only the cert store, and the plain one does
            // so only when a certificate is set.
            if (StringUtil.tA(oauthType, "OAuthJWT") || (StringUtil.tA(oauthType, "auto") && !StringUtil.vO(oauthJWTCert)))
            {
                props.XP("oauth_use_jwt", "true");
                props.XP("oauth_use_jwt_cert_store", "true");
            }
            else if (StringUtil.tA(oauthType, "AzureServicePrincipalCert") || (StringUtil.tA(oauthType, "AzureServicePrincipal") && !StringUtil.vO(oauthJWTCert)))
            {
                props.XP("oauth_use_jwt_cert_store", "true");
            }
            // Password and subject are copied after the scheme flags and do not affect which flags
            // were set.
            if (!StringUtil.vO(conn.GetOption("OAuthJWTCertPassword")))
                props.XP("jwt_cert_store_password", conn.GetOption("OAuthJWTCertPassword"));
            if (!StringUtil.vO(conn.GetOption("OAuthJWTCertSubject")))
                props.XP("jwt_cert_subject", conn.GetOption("OAuthJWTCertSubject"));
        }

        /// <summary>
        /// Each older lower-case key is copied to its current name, and props.Nu is then called
        /// with the ggl: prefixed form of that key. The four pairs are handled independently, so a
        /// record that holds only some of the older keys migrates only those.
        /// </summary>
        public static void MigrateLegacyTokens(AttributeCollection2 props)
        {
            if (!StringUtil.vO(props.Lf("authtoken")))
            {
                props.XP("OAuthAccessToken", props.Lf("authtoken"));
                props.Nu("ggl:authtoken");
            }
            if (!StringUtil.vO(props.Lf("refresh_token")))
            {
                props.XP("OAuthRefreshToken", props.Lf("refresh_token"));
                props.Nu("ggl:refresh_token");
            }
            if (!StringUtil.vO(props.Lf("expires_in")))
            {
                props.XP("ExpiresIn", props.Lf("expires_in"));
                props.Nu("ggl:expires_in");
            }
            if (!StringUtil.vO(props.Lf("url")))
            {
                props.XP("URL", props.Lf("url"));
                props.Nu("ggl:url");
            }
        }

        /// <summary>
        /// Maps request attributes to authorization parameter keys. AuthMode, Prompt, ResponseType
        /// and AccessType are upper-cased with ToUpper, which uses the current culture.
        /// </summary>
        public static void MapAuthorizationParams(AttributeCollection2 props)
        {
            if (!StringUtil.vO(props.Lf("AuthMode")))
                props.XP("authmode", props.Lf("AuthMode").ToUpper());

            if (!StringUtil.vO(props.Lf("Scope")))
                props.XP("scope", props.Lf("Scope"));

            // redirect_uri prefers callback_url over CallbackURL. Neither is written when
            // StringUtil.vO holds for both.
            if (!StringUtil.vO(props.Lf("callback_url")))
                props.XP("redirect_uri", props.Lf("callback_url"));
            else if (!StringUtil.vO(props.Lf("CallbackURL")))
                props.XP("redirect_uri", props.Lf("CallbackURL"));

            if (!StringUtil.vO(props.Lf("Prompt")))
                props.XP("prompt", props.Lf("Prompt").ToUpper());

            if (!StringUtil.vO(props.Lf("ResponseType")))
                props.XP("response_type", props.Lf("ResponseType").ToUpper());

            if (!StringUtil.vO(props.Lf("AccessType")))
                props.XP("access_type", props.Lf("AccessType").ToUpper());

            // authmode is read back after it may have been set from AuthMode above, so these
            // blocks depend on running in this order. When StringSlicer.I returns true for
            // authmode and APP, access_type becomes OFFLINE, replacing any AccessType value
            // written just before.
            if (!StringUtil.vO(props.Lf("authmode")))
            {
                string authMode = props.Lf("authmode");
                if (StringSlicer.I(authMode, "APP"))
                    props.XP("access_type", "OFFLINE");
            }

            // refreshToken prefers refresh_token over OAuthRefreshToken, mirroring the
            // redirect_uri choice.
            if (!StringUtil.vO(props.Lf("refresh_token")))
                props.XP("refreshToken", props.Lf("refresh_token"));
			else if (!StringUtil.vO(props.Lf("OAuthRefreshToken")))
                props.XP("refreshToken", props.Lf("OAuthRefreshToken"));

			// Verifier is passed on under the code key.
			if (!StringUtil.vO(props.Lf("Verifier")))
                props.XP("code", props.Lf("Verifier"));
        }
    }
    /// <summary>
    /// Abstract superclass for output writers. Holds the common mappings of
    /// aggregates, elements and delimited values read from the context.
    /// </summary>
    internal abstract class OutputWriter
    {
        /// <summary>
        /// Assigned in the two-argument constructor before Initialize runs, so subclass Initialize
        /// code may read it.
        /// </summary>
        public RequestContext Context;
        /// <summary>
        /// Stays null until CreateCursor is called. QueryExecutor2.ThrowIfError asks it for an
        /// error only when it is set.
        /// </summary>
        public ErrorResponseRules Cursor;
        /// <summary>
        /// ThrowIfError parses the buffered body for an error text only when this is 0 or 1 and
        /// Cursor is null. Nothing in this class assigns it, so it stays 0 unless a subclass sets
        /// it.
        /// </summary>
        protected internal int State;
        /// <summary>
        /// Path-to-name maps, filled either from a stored QueryState by LoadSettings or from
        /// context attributes by ReadMappings.
        /// </summary>
        public CookieJar AggregateMap = new CookieJar();
        public CookieJar ElementMap = new CookieJar();
        public CookieJar DelimitedMap = new CookieJar();
        public RecordList2<string> RepeatElementPaths = new RecordList2<string>();
        public RecordList2<string> SubRepeatElementPaths = new RecordList2<string>();

        public OutputWriter()
        {
        }

        /// <summary>
        /// Defaults setAttributes to true, so BeginWrite runs right after Initialize.
        /// </summary>
        public OutputWriter(RequestContext sqlCtl) : this(sqlCtl, true)
        {
        }

        /// <summary>
        /// Both Initialize and BeginWrite run inside this base constructor, before any subclass
        /// constructor body. CsvWriter depends on this, because its constructor uses the parser
        /// that Initialize has just created.
        /// </summary>
        public OutputWriter(RequestContext sqlCtl, bool setAttributes)
        {
            this.Context = sqlCtl;
            this.Initialize(sqlCtl);
            if (setAttributes)
                this.BeginWrite();
        }

        /// <summary>
        /// Creates the cursor for the error response rules.
        /// </summary>
        public virtual void CreateCursor()
        {
            this.Cursor = new ErrorResponseRules(this.Context);
        }

        /// <summary>
        /// The is-tests run in order and the first match decides the format, so a class deriving
        /// from one listed earlier reports that earlier format. A writer that matches none of them
        /// reports Raw.
        /// </summary>
        public OutputFormat GetFormat()
        {
            OutputFormat type;
            if (this is TextWriteCommand)
                type = OutputFormat.JsonText;
            else if (this is TableWriteCommand)
                type = OutputFormat.JsonTable;
            else if (this is ReplicaCommandWriter)
                type = OutputFormat.JsonReplica;
            else if (this is CommandWriter)
                type = OutputFormat.JsonXml;
            else if (this is DocumentWriteCommand)
                type = OutputFormat.XmlDocument;
            else if (this is BufferedWriteCommand)
                type = OutputFormat.XmlBuffered;
            else if (this is BinaryWriteCommand)
                type = OutputFormat.XmlBinary;
            else if (this is ValueWriteCommand)
                type = OutputFormat.XmlValue;
            else if (this is ChunkWriteCommand)
                type = OutputFormat.XmlChunk;
            else if (this is FileWriter)
                type = OutputFormat.File;
            else if (this is CsvWriter)
                type = OutputFormat.Csv;
            else
                type = OutputFormat.Raw;
            return type;
        }

        /// <summary>
        /// Loads the mappings from the stored settings, or else from the context.
        /// </summary>
        public void LoadSettings(RequestContext ss)
        {
            // A QueryState stored under OpSettings takes precedence; ReadMappings is used only
            // when none is stored. If an object of another type is stored there, the cast throws
            // InvalidCastException.
            QueryState settings = (QueryState)ss.Lk("OpSettings");
            if (settings != null)
            {
                // The getters are paired with targets as shown: aggregates from
                // GetInternalConfigLines, repeat paths from GetConnectionPoolKey, and delimited
                // names from HasManagedSecurityApi.
                AggregateMap.C(settings.GetInternalConfigLines());
                this.ElementMap.C(settings.GetElementNames());
                this.RepeatElementPaths.AddAll(settings.GetConnectionPoolKey());
                SubRepeatElementPaths.AddAll(settings.GetSubRepeatElements());
                DelimitedMap.C(settings.HasManagedSecurityApi());
            }
            else
            {
                this.ReadMappings(ss);
            }
        }

        /// <summary>
        /// Creates a new writer for the given output format.
        /// </summary>
        public static OutputWriter CreateWriter(OutputFormat rnsType, RequestContext sqlContext)
        {
            // Formats without a branch here, such as XmlChunk, XmlBinary, XmlValue and JsonData,
            // get a RawResponseWriter. A CsvWriter is created with a null hook, so its output
            // target can only come later through AttachTarget. The File branch reads filepath and
            // passes append through StringUtil.tX with true as the second argument.
            OutputWriter result;
            if (rnsType == OutputFormat.JsonText)
                result = new TextWriteCommand(sqlContext);
            else if (rnsType == OutputFormat.JsonXml)
                result = new CommandWriter(sqlContext);
            else if (rnsType == OutputFormat.JsonTable)
                result = new TableWriteCommand(sqlContext);
            else if (rnsType == OutputFormat.JsonReplica)
                result = new ReplicaCommandWriter(sqlContext);
            else if (rnsType == OutputFormat.JsonStream)
                result = new LocalCommandWriter(sqlContext);
            else if (rnsType == OutputFormat.XmlDocument)
                result = new DocumentWriteCommand(sqlContext);
            else if (rnsType == OutputFormat.XmlBuffered)
                result = new BufferedWriteCommand(sqlContext);
            else if (rnsType == OutputFormat.File)
                result = new FileWriter(sqlContext, sqlContext.La("filepath"), StringUtil.tX(sqlContext.La("append"), true));
            else if (rnsType == OutputFormat.Csv)
                result = new CsvWriter(sqlContext, null);
            else
                result = new RawResponseWriter(sqlContext);
            return result;
        }

        /// <summary>
        /// Reads the mapping attributes of the context into the current writer.
        /// </summary>
        public void ReadMappings(RequestContext sqlCtl)
        {
            // Each loop is bounded by sqlCtl.LX for the name attribute and reads the path and name
            // at the same index with hf. For example, two aggregatename entries give two
            // AggregateMap.U calls, pairing aggregatepath[0] with aggregatename[0] and
            // aggregatepath[1] with aggregatename[1].
            int i = 0;
            while (i < sqlCtl.LX("aggregatename"))
            {
                this.AggregateMap.U(sqlCtl.hf("aggregatepath", i), sqlCtl.hf("aggregatename", i));
                i++;
            }
            i = 0;
            while (i < sqlCtl.LX("elementname"))
            {
                this.ElementMap.U(sqlCtl.hf("elementpath", i), sqlCtl.hf("elementname", i));
                i++;
            }
            i = 0;
            while (i < sqlCtl.LX("repeatelementxpath"))
            {
                this.RepeatElementPaths.Add(sqlCtl.hf("repeatelementxpath", i));
                i++;
            }
            i = 0;
            while (i < sqlCtl.LX("subrepeatelement"))
            {
                SubRepeatElementPaths.Add(sqlCtl.hf("subrepeatelement", i));
                i++;
            }
            i = 0;
            while (i < sqlCtl.LX("delimitedname"))
            {
                this.DelimitedMap.U(sqlCtl.hf("delimitedpath", i), sqlCtl.hf("delimitedname", i));
                i++;
            }
        }

        /// <summary>
        /// Returns the output name; none at this level.
        /// </summary>
        public virtual string GetOutputName()
        {
            string result = null;
            return result;
        }

        /// <summary>
        /// Subclasses implement these. Initialize and BeginWrite are called from the base
        /// constructor, so they must not depend on fields that the subclass constructor body sets.
        /// </summary>
        public abstract void OnContentType(string p0);
        public abstract void Initialize(RequestContext p0);
        public abstract void AttachTarget(object p0);
        public abstract void BeginWrite();

        public abstract void WriteChars(char[] c, int s, int l);

        public abstract void Finish();
    }
    /// <summary>
    /// An output writer that parses delimited (CSV) data.
    /// </summary>
    internal class CsvWriter : OutputWriter
    {
        /// <summary>
        /// Created by Initialize during the base constructor. Initialize builds it only while it is
        /// null, so later calls keep the same parser.
        /// </summary>
        private CsvParser parser;

        public CsvWriter(RequestContext sqlCtl, IDisposalHook outWriter) : base(sqlCtl)
        {
            // Runs after Initialize, so the parser already exists. CreateWriter passes null here,
            // which leaves it to AttachTarget to hand the parser a hook.
            if (outWriter != null)
            {
                this.parser.B(outWriter);
            }
        }

        /// <summary>
        /// Empty implementation
        /// </summary>
        public override void OnContentType(string s)
        {
        }

        /// <summary>
        /// Initializes the parser with the settings of the context.
        /// </summary>
        public override void Initialize(RequestContext sqlCtl)
        {
            // Each option is read with StringUtil.tQ or StringUtil.tX together with a literal
            // second argument. RowDelimiter is passed to the parser exactly as read.
            string delimiter = StringUtil.tQ(sqlCtl.La("Delimiter"), ",");
            bool trim = StringUtil.tX(sqlCtl.La("TrimSpaces"), false);
            string rowDelim = sqlCtl.La("RowDelimiter");
            string quoteChar = StringUtil.tQ(sqlCtl.La("QuoteChar"), "\"");
            string escapeChar = StringUtil.tQ(sqlCtl.La("QuoteEscapeChar"), "\0");
            bool ignoreCommentsAtStartOfFile = StringUtil.tX(sqlCtl.La("IgnoreCommentsAtStartOfFile"), true);
            // A QuoteChar of NONE, compared with StringUtil.tA, becomes the NUL character, so
            // quoteChar[0] below yields '\0'.
            if (StringUtil.tA(StringUtil.tQ(sqlCtl.La("QuoteChar"), "\""), "NONE"))
                quoteChar = "\0";

            // Without this guard, a second Initialize call would replace the parser and drop any
            // hook already attached through B.
            if (this.parser == null)
            {
                this.parser = new CsvParser(new RequestRecordSource(sqlCtl), delimiter, trim, rowDelim);
                this.parser.E(ignoreCommentsAtStartOfFile);
                // Only the first character of the quote and escape strings is used, so each must
                // hold at least one character when this runs.
                this.parser.l(quoteChar[0]);
                this.parser.s(escapeChar[0]);
            }
        }

        /// <summary>
        /// Attaches the output target.
        /// </summary>
        public override void AttachTarget(object output)
        {
            // Targets that are not an IDisposalHook are ignored, and the parser keeps whatever
            // hook it had.
            if (output is IDisposalHook)
            {
                this.parser.B((IDisposalHook)output);
            }
        }

        public override void BeginWrite()
        {
        }

        public override void WriteChars(char[] c, int s, int l)
        {
            this.parser.be(c, s, l);
        }

        /// <summary>
        /// Flushes output.
        /// </summary>
        public override void Finish()
        {
            try
            {
                // Any parser failure becomes a DetailedException with code 300, with the original
                // attached. QueryExecutor2.FinishWriter catches only DetailedException, so this
                // wrapping is what lets it keep the error in LastError.
                this.parser.bu();
            }
            catch (System.Exception val)
            {
                throw new DetailedException("300", StringUtil.xB(val), val);
            }
        }
    }
    /// <summary>
    /// Base class for operations that run registered steps around the execution.
    /// </summary>
    internal partial class OperationRunner : IIdentified, IEventSink
    {
        /// <summary>
        /// Assigned in Accept before PrepareSteps, which reads from it.
        /// </summary>
        protected internal RequestContext Context;
        /// <summary>
        /// Registered with the context by RegisterHost. When it is null, RegisterHost throws, so
        /// runners built without results must override that method.
        /// </summary>
        private IIdentified results;
        /// <summary>
        /// stepTypes and stepKinds are both keyed by the ids in stepIds. RegisterKind writes all
        /// three together, so they stay aligned.
        /// </summary>
        private KeyValueMap<int, System.Type> stepTypes = new KeyValueMap<int, System.Type>();
        private KeyValueMap<int, OperationRunner.OperationKind> stepKinds = new KeyValueMap<int, OperationRunner.OperationKind>();
        private ItemList<int> stepIds = new ItemList<int>();
        /// <summary>
        /// Remains None until SetOperationFromName assigns it. PrepareSteps derives it from the _op
        /// attribute only while it is still None.
        /// </summary>
        private OperationRunner.OperationKind operationKind = OperationRunner.OperationKind.None;
        private RecordList2<IOperationStep> steps = new RecordList2<IOperationStep>();
        /// <summary>
        /// Read from the copyitemtooutputitem attribute in PrepareSteps; Track copies each record
        /// to the output only when it is true.
        /// </summary>
        private bool copyItemToOutput = false;

        public OperationRunner()
        {
        }

        public OperationRunner(IIdentified results)
        {
            this.results = results;
        }

        /// <summary>
        /// Adds the steps in the order given and passes the runner and props to context.Xu.
        /// callbacks must not be a null array, since the loop reads its Length.
        /// </summary>
        public static void Run(RequestContext context, AttributeCollection2 props, IIdentified results, params IOperationStep[] callbacks)
        {
            OperationRunner rns = new OperationRunner(results);
            IOperationStep callback;
            IOperationStep[] array = callbacks;
            int num = 0;
            while (num < array.Length)
            {
                callback = array[num];
                rns.AddStep(callback);
                num++;
            }
            context.Xu(rns, props);
        }

        /// <summary>
        /// Runs the steps before and after registering with the context. Override as needed.
        /// </summary>
        /// <param name="context"></param>
        public virtual void Accept(RequestContext context)
        {
            // Context must be set before PrepareSteps, which reads _op and copyitemtooutputitem
            // from it.
            Context = context;
            PrepareSteps();
            
            // First pass: each step's ia is called in list order before RegisterHost, including
            // any steps PrepareSteps has just added.
            IOperationStep callback;
            ItemEnumerator<IOperationStep> enumerator = steps.CreateEnumerator();        
            try
            {
                while (enumerator.MoveNext())
                {
                    callback = enumerator.get_Current();
                    callback.ia(Context);
                }
            }
            finally
            {
                if (enumerator != null)
                    enumerator.Dispose();
            }

            // Registration sits between the two passes. An exception here skips the second pass,
            // though the first-pass enumerator has already been disposed.
            RegisterHost();

            // Second pass: each step's it is called after registration, in the same order.
            enumerator = steps.CreateEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    callback = enumerator.get_Current();
                    callback.it(context);
                }
            }
            finally
            {
                if (enumerator != null)
                    enumerator.Dispose();
            }
        }

        /// <summary>
        /// Registers the results with the context.
        /// Subclasses without results must override this method.
        /// </summary>
        public virtual void RegisterHost()
        {
            if (results == null)
            {
                throw ErrorFactory2.CreateFormattedError("You must override this method.", new object[0]);
            }
            // Passes the results, the context's Context.OR() value and this runner to Context.Rf.
            Context.Rf(results, Context.OR(), this);
        }

        /// <summary>
        /// Passes the record to the steps, or copies it to the output if no step handles it.
        /// </summary>
        public void Track(AttributeCollection2 props)
        {
            // iy is called on every step reached, but iG, PP and Pi are consulted only when PO
            // returns true. PP on any step sets hasCustomPageInfo, and Pi stops the loop early.
            // For example, with step A where PO is false, and step B where PO is true, PP is false
            // and Pi is true, both get iy and only B gets iG. Because no PP was true, the default
            // handling below still runs.
            bool hasCustomPageInfo = false;
            IOperationStep callback;
            ItemEnumerator<IOperationStep> enumerator = steps.CreateEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    callback = enumerator.get_Current();
                    callback.iy(props);    
                    if (callback.PO())
                    {
                        callback.iG(props);
                        if (callback.PP())
                            hasCustomPageInfo = true;
                        if (callback.Pi())
                            break;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                    enumerator.Dispose();
            }
            // The default handling runs only when no step reported PP: an optional copy of props
            // into Context.OV(), then Context.Oh.
            if (!hasCustomPageInfo)
            {
                if (copyItemToOutput)
                    ConnectionHelpers.CopyRecord(props, Context.OV());
                Context.Oh();
            }
        }

        /// <summary>
        /// Registers a step type for the given operation kind.
        /// </summary>
        public void RegisterKind(System.Type dataType, OperationRunner.OperationKind colType)
        {
            // The id comes from stepIds.d() before the new id is appended. The same id keys the
            // type and the kind.
            int num = stepIds.d();
            this.stepTypes.I(num, dataType);
            stepKinds.I(num, colType);
            stepIds.Add(num);
        }

        /// <summary>
        /// Adds a step.
        /// </summary>
        /// <param name="callback"></param>
        public void AddStep(IOperationStep callback)
        {
            steps.Add(callback);
        }

        public void PrepareSteps()
        {
            // The kind is derived from _op only when none is set yet, so a kind set earlier
            // through SetOperationFromName is kept.
            if (operationKind == OperationRunner.OperationKind.None)
            {
                this.SetOperationFromName(this.Context.OR().Lf("_op"));
            }
            foreach (int num in stepIds)
            {
                // A registered type is instantiated only when its kind equals the current one,
                // IsKindEnabled allows it, and ConnectionHelpers.ContainsType returns false for
                // the current steps. While the kind is None, only types registered with None can
                // match.
                if (stepKinds.j(num).Equals(operationKind) && IsKindEnabled(operationKind) && !ConnectionHelpers.ContainsType(steps.ToArray(), this.stepTypes.j(num)))
                {
                    steps.Add((IOperationStep)ConnectionHelpers.CreateInstance(this.stepTypes.j(num)));
                }
            }
            copyItemToOutput = StringUtil.tX(Context.La("copyitemtooutputitem"), false);
        }

        /// <summary>
        /// Select steps are enabled only when ConnectionHelper.IsReadOnlyStatement returns false
        /// for the context; every other kind is always enabled.
        /// </summary>
        private bool IsKindEnabled(OperationRunner.OperationKind colType)
        {
            bool result;
            if (colType.Equals(OperationRunner.OperationKind.Select))
            {
                result = !ConnectionHelper.IsReadOnlyStatement(Context);
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Sets the operation kind from the operation name.
        /// </summary>
        /// <param name="query"></param>
        public void SetOperationFromName(string query)
        {
            // Names are tested in a fixed order with StringUtil.tC and a true flag, and the first
            // match sets the kind. A name that matches none of them resets the kind to None.
            if (StringUtil.tC(query, "select", true))
            {
                operationKind = OperationRunner.OperationKind.Select;
            } else if (StringUtil.tC(query, "insert", true))
            {
                operationKind = OperationRunner.OperationKind.Insert;
            } else if (StringUtil.tC(query, "update", true))
            {
                operationKind = OperationRunner.OperationKind.Update;
            } else if (StringUtil.tC(query, "listviews", true))
            {
                operationKind = OperationRunner.OperationKind.ListViews;
            } else if (StringUtil.tC(query, "listtables", true))
            {
                operationKind = OperationRunner.OperationKind.ListTables;
            } else if (StringUtil.tC(query, "listcolumns", true))
            {
                operationKind = OperationRunner.OperationKind.ListColumns;
            } else
            {
                operationKind = OperationRunner.OperationKind.None;
            }
        }

        public string GetIdentifier()
        {
            string result = "";
            return result;
        }
    }
    /// <summary>
    /// The main operation class. Sends the request and passes the response
    /// through the decoder to the output writer.
    /// </summary>
    internal partial class QueryExecutor2 : OperationRunner, IResponseListener, IEventWriter, ICharWriter, IPageLoader, IRowSink, IOutputSink
    {
        /// <summary>
        /// Replaced by each CreateRequest call; ExecuteRequest, ExecuteAsText and ExecuteAsBytes
        /// all reset it when they finish.
        /// </summary>
        public HttpRequest Sender;
        /// <summary>
        /// Declared as HttpRequest2 but cast to QueryState throughout the class, so those casts
        /// succeed only while it holds a QueryState.
        /// </summary>
        public HttpRequest2 Settings;
        public OutputWriter Writer;
        /// <summary>
        /// Rebuilt by InitDecoder and by OnStatusUpdate when the response declares a charset;
        /// OnData feeds body bytes to it.
        /// </summary>
        private ChunkDecoder decoder;
        private readonly string sourceName;
        /// <summary>
        /// OnData stops processing once this is set. ExecuteRequest, ExecuteAsText and
        /// ExecuteAsBytes raise it through ThrowIfError after cleanup.
        /// </summary>
        protected internal System.Exception LastError = null;
        /// <summary>
        /// Holds leading bytes of the response body so that ThrowIfError can parse an error text
        /// from them.
        /// </summary>
        protected internal ByteBuilder ByteBuffer = new ByteBuilder();
        /// <summary>
        /// Appending stops once the buffer length reaches this value, but each chunk is appended
        /// whole. For example, 1000 buffered bytes plus a 4096-byte chunk gives 5096.
        /// </summary>
        private int bufferSize = 1024;

        public QueryExecutor2()
        {
            // With no Context, InitDecoder falls back to utf-8.
            sourceName = null;
            InitDecoder();
        }

        public QueryExecutor2(RequestContext sqlCtl)
        {
            // Context is assigned before CreateWriter and InitDecoder read it.
            Context = sqlCtl;
            this.Writer = CreateWriter();
            sourceName = null;
            InitDecoder();
        }

        /// <summary>
        /// Reuses a stored QueryState or creates one, loads it from Context.OR() and stores it back
        /// under OpSettings. It then rebuilds the writer, so CreateWriter sees the loaded format,
        /// and records the format the new writer reports. SetFormat has to run before
        /// InitializeRequest, because SetContentType reads that format.
        /// </summary>
        public override void RegisterHost()
        {
            if (Context.Lk("OpSettings") != null)
            {
                Settings = (QueryState)Context.Lk("OpSettings");
            }
            else
            {
                this.Settings = new QueryState();
            }
            try
            {
                ((QueryState)this.Settings).LoadFromRecord(Context.OR());
                Context.XD("OpSettings", Settings);
            }
            catch (System.Exception ex)
            {
                // A load failure is not thrown here but kept in LastError. The request still runs,
                // with OnData ignoring the body, and ThrowIfError raises the error at the end
                // unless Execute throws a DetailedException that replaces it.
                this.LastError = ex;
            }
            this.Writer = CreateWriter();
            ((QueryState)this.Settings).SetFormat(this.Writer.GetFormat());
            InitializeRequest(((QueryState)this.Settings).GetContentEncoding(), Settings.GetUrl());
            if (((QueryState)this.Settings).GetAuthorization() && this.Writer != null)
            {
                this.Writer.AttachTarget(this);
            }
            // The decoder is rebuilt after the writer, so a newly created FileWriter gets the
            // charset through SetEncoding.
            InitDecoder();
            this.ExecuteRequest(((QueryState)this.Settings).GetResponseHeaders());
        }

        /// <summary>
        /// Prepares the settings and the request sender for execution.
        /// </summary>
        public virtual void InitializeRequest(string query, string schema)
        {
            // Settings must be configured first, because CreateRequest hands them to the new
            // HttpRequest.
            ConfigureSettings(schema);
            CreateRequest(query);
        }

        /// <summary>
        /// Executes the request; the response is passed to the writer.
        /// </summary>
        public virtual void ExecuteRequest(string request)
        {
            try
            {
                Sender.Execute(request);
            }
            catch (DetailedException val)
            {
                LastError = val;
                // An AbortException is treated as no error at all: LastError is cleared, and
                // ThrowIfError goes on to its other checks.
                if (LastError is QueryExecutor2.AbortException)
                {
                    LastError = null;
                }
            }
            finally
            {
                // Runs whether or not Execute succeeded: Context.XD is given null for OpSettings
                // and the sender is reset before any error is raised.
                Context.XD("OpSettings", null);
                Sender.Reset();
            }
            // With no stored error, ThrowIfError still checks the writer's Cursor and the buffered
            // body.
            ThrowIfError(LastError);
        }

        /// <summary>
        /// Sends the input and returns the reply as a UTF-8 string.
        /// </summary>
        /// <returns> the request result as a string
        /// </returns>
        public string ExecuteAsUtf8(string input)
        {
            string result = this.ExecuteAsText(input, "utf-8");
            return result;
        }

        /// <summary>
        /// Sends the input and returns the reply as a string.
        /// </summary>
        /// <returns> the execution result as a string
        /// </returns>
        public string ExecuteAsText(string input, string encoding)
        {
            string jSONString = null;
            try
            {
                // A new RecordingListener runs the exchange, so this executor's OnData and
                // ByteBuffer are not involved. A DetailedException is raised at once through
                // ThrowIfError, after the finally block has reset the sender.
                jSONString = new RecordingListener().W(Sender, input, encoding);
            }
            catch (DetailedException val)
            {
                ThrowIfError(val);
            }
            finally
            {
                Sender.Reset();
            }
            ThrowIfError(LastError);
            return jSONString;
        }

        /// <summary>
        /// Sends the input and returns the reply as a byte array.
        /// </summary>
        /// <returns> the execution result as a byte array
        /// </returns>
        public byte[] ExecuteAsBytes(string input)
        {
            byte[] result = null;
            try
            {
                // Same flow as ExecuteAsText, except that RecordingListener.l produces bytes
                // instead of a string.
                result = new RecordingListener().l(Sender, input);
            }
            catch (DetailedException val)
            {
                ThrowIfError(val);
            }
            finally
            {
                Sender.Reset();
            }
            ThrowIfError(LastError);
            return result;
        }

        /// <summary>
        /// Prepares the request settings for use.
        /// </summary>
        /// <param name="schema">is the URL of the request.
        /// </param>
        public virtual void ConfigureSettings(string schema)
        {
            // A QueryState is created only when none exists, so settings that RegisterHost has
            // already loaded are kept. SetContentType and ApplyAuthorization run last, after
            // Settings.r and SetUrl.
            if (Settings == null)
            {
                this.Settings = new QueryState();
            }
            this.Settings.r(Context.OR(), ConnectionHelper.GetConnectionLogger(Context));
            Settings.SetUrl(schema);
            this.Settings.SetEncodeSensitivePostData(true);
            this.SetContentType();
            ApplyAuthorization();
        }

        /// <summary>
        /// Creates the request sender with the given body.
        /// </summary>
        public virtual void CreateRequest(string statement)
        {
            // Each call builds a new HttpRequest from the current Settings and registers this
            // executor as its handler.
            Sender = new HttpRequest(this.Settings);
            this.Sender.SetHandler(this);
            this.Sender.SetBody(statement);
        }

        /// <summary>
        /// Creates the request sender with the given body.
        /// </summary>
        public virtual void CreateRequest(byte[] input)
        {
            Sender = new HttpRequest(this.Settings);
            this.Sender.SetHandler(this);
            this.Sender.SetBodyBytes(input);
        }

        /// <summary>
        /// Finishes the writer, keeping any error for later.
        /// </summary>
        public virtual void FinishWriter()
        {
            try
            {
                // Only DetailedException is kept; anything else thrown by Finish propagates.
                // CsvWriter wraps every exception and FileWriter wraps IOException, so their
                // failures are normally kept here.
                this.Writer.Finish();
            }
            catch (DetailedException val)
            {
                this.LastError = val;
            }
        }

        public virtual void SetContentType()
        {
            // JSON formats, and Raw, set both Content-Type and Accept to application/json, and XML
            // formats set both to application/xml. Csv sets only Accept to text/csv, while File
            // and any other format leave both unset.
            OutputFormat rnsType = ((QueryState)Settings).GetFormat();
            if (rnsType == OutputFormat.JsonText || rnsType == OutputFormat.JsonXml || rnsType == OutputFormat.JsonTable || rnsType == OutputFormat.JsonStream || rnsType == OutputFormat.JsonReplica || rnsType == OutputFormat.JsonData || rnsType == OutputFormat.Raw)
            {
                Settings.SetContentType("application/json");
                Settings.SetAccept("application/json");
            }
            else if (rnsType == OutputFormat.XmlDocument || rnsType == OutputFormat.XmlChunk || rnsType == OutputFormat.XmlBuffered || rnsType == OutputFormat.XmlBinary || rnsType == OutputFormat.XmlValue)
            {
                Settings.SetContentType("application/xml");
                Settings.SetAccept("application/xml");
            }
            else if (rnsType == OutputFormat.Csv)
            {
                Settings.SetAccept("text/csv");
            }
        }

        public virtual OutputWriter CreateWriter()
        {
            OutputWriter svOper = OutputWriter.CreateWriter(((QueryState)Settings).GetFormat(), this.Context);
            OutputWriter result;
            // When authorization is set, the executor is attached as the writer's target;
            // otherwise the writer is returned as created.
            if (((QueryState)Settings).GetAuthorization())
            {
                svOper.AttachTarget(this);
                result = svOper;
            }
            else
            {
                result = svOper;
            }
            return result;
        }

        /// <summary>
        /// With an exception given, it is rethrown: ParseErrorDetails and DetailedException keep
        /// their type, and others are wrapped with code ExecuteRequest. Without one, a set Cursor
        /// may supply an error. With no Cursor and writer State 0 or 1, the buffered bytes are
        /// parsed by ResponseBuilder and any error text is raised with code 500.
        /// </summary>
        public virtual void ThrowIfError(System.Exception th)
        {
            if (th != null)
            {
                // ParseErrorDetails is tested first, so it is rethrown with its own type rather
                // than through the DetailedException branch.
                if (th is ParseErrorDetails)
                {
                    throw (ParseErrorDetails)th;
                }
                if (th is DetailedException)
                {
                    throw (DetailedException)th;
                }
                throw new DetailedException("ExecuteRequest", StringUtil.xB(th));
            }
            else if (this.Writer.Cursor != null)
            {
                System.Exception thrown = this.Writer.Cursor.BuildError();
                if(thrown != null) { 
                    throw new DetailedException("ExecuteRequest", StringUtil.xB(thrown));
                }
            }
            else if (this.Writer.State == 0 || this.Writer.State == 1)
            {
                ResponseBuilder svOutputHttpResponse = new ResponseBuilder(Sender, Settings);
                svOutputHttpResponse.SetAlternateNames(true);
                svOutputHttpResponse.ParseBytes(ByteBuffer.ToArray());
                // ByteBuffer is cleared only when StringUtil.vO is false for the context attribute
                // named by just.eIUt. Otherwise the bytes stay available to GetResponseText.
                if (!StringUtil.vO(Context.La(just.eIUt)))
                    ByteBuffer.Reset();
                if (!StringUtil.vO(svOutputHttpResponse.GetErrorText()))
                    throw new DetailedException("500", svOutputHttpResponse.GetErrorText());
            }
        }

        /// <summary>
        /// Sets the authorization of the request.
        /// </summary>
        public virtual void ApplyAuthorization()
        {
            // Order of precedence: a token, from token or else authtoken, gives Bearer. Failing
            // that, the basic scheme with a user or password gives Basic via StringUtil.IO of
            // user:password. Any other scheme except none throws. For example, scheme basic with
            // user "a" and a null password builds "a:", because C# concatenation turns null into
            // an empty string.
            string tok = Context.La("token");
            if (StringUtil.vO(tok))
                tok = Context.La("authtoken");
            string user = Context.La("user");
            string password = Context.La("password");
            bool isBasic = StringUtil.tA(Context.La(just.tyOEud), "basic");

            if (!StringUtil.vO(tok))
            {
                this.Settings.SetAuthorization("Bearer " + tok);
            }
            else if (isBasic && (user != null || password != null))
            {
                this.Settings.SetAuthorization("Basic " + StringUtil.IO(user + ":" + password));
            }
            else if (!StringUtil.tA(Context.La(just.tyOEud), "none"))
            {
                if (isBasic)
                {
                    throw ErrorFactory2.CreateError("500", "Username and Password must be specified.");
                }
                else
                {
                    throw ErrorFactory2.CreateError("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
                }
            }
        }

        /// <summary>
        /// Return the size in bytes of the buffered response
        /// </summary>
        /// <returns> size in bytes
        /// </returns>
        public int GetBufferSize()
        {
            // Returns the append cap in bufferSize, not the current length of ByteBuffer.
            int result = this.bufferSize;
            return result;
        }

        /// <summary>
        /// Return the buffered response text.
        /// </summary>
        /// <returns> the response text
        /// </returns>
        public string GetResponseText()
        {
            string result = this.ByteBuffer.TakeCompleteUtf8Tail();
            return result;
        }
        /// <summary>
        /// Creates the decoder with the configured character set.
        /// </summary>
        private void InitDecoder()
        {
            // Falls back to utf-8 when there is no context, when StringUtil.vO holds for the
            // charset attribute, or when reading it throws a DetailedException.
            string encoding = "utf-8";
            if (Context != null)
            {
                try
                {
                    string value = Context.La("charset");
                    if (!StringUtil.vO(value))
                    {
                        encoding = value;
                    }
                }
                catch (DetailedException)
                {
                }
            }
            this.decoder = new ChunkDecoder(4096, encoding, this.sourceName, this);
            // A FileWriter gets the same charset the decoder uses.
            if (this.Writer is FileWriter)
            {
                ((FileWriter)this.Writer).SetEncoding(encoding);
            }
        }

        public virtual void WriteNumbered(int page, string content_type) {}

        public virtual void WriteText(string did, int bufferSize, string conversion_id) {}

        public virtual void SendHeader(int operationsTime, string ssntUrl) {}

        /// <summary>
        /// Step 1 triggers FinishWriter; every other step value is ignored.
        /// </summary>
        public virtual void OnStep(int step)
        {
            if (step == 1)
            {
                this.FinishWriter();
            }
        }

        public virtual void RecordMessage(int http_status, string response_message) {}

        /// <summary>
        /// For the Content-Type header, the writer is given the full value first, and then any
        /// charset parameter rebuilds the decoder. In "text/csv; charset=utf-8", charset starts at
        /// index 10, so 18 is passed to StringSlicer.j, which skips the eight characters of
        /// "charset=". Any later parameter is cut at the next ';'.
        /// </summary>
        public virtual void OnStatusUpdate(string headerField, string headerValue)
        {
            if (StringUtil.tA(headerField, "Content-Type"))
            {
                this.Writer.OnContentType(headerValue);

                if (headerValue.ToLower().Contains("charset"))
                {
                    string value = StringSlicer.j(headerValue, headerValue.ToLower().IndexOf("charset") + 8);
                    if (value.Contains(";"))
                        value = StringSlicer.g(value, 0, value.IndexOf(";"));

                    // windows-31j is replaced with shift_jis before the name goes through
                    // StringUtil.xd and into the new decoder.
                    if (StringUtil.tA(value, "windows-31j"))
                        value = "shift_jis";

                    value = StringUtil.xd(value);
                    try
                    {
                        // recreate the decoder with the response character set
                        this.decoder = new ChunkDecoder(4096, value, this.sourceName, this);
                        if (this.Writer is FileWriter)
                        {
                            ((FileWriter)this.Writer).SetEncoding(value);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        try
                        {
                            IDatabase connection = (IDatabase)Context.Lk("connection");

                            Logger log = connection.GetEventLog();

                            log.bV(3, LogEntry.HttpLog, ex);
                        }
                        catch (DetailedException)
                        {
                        }
                        this.InitDecoder();
                    }
                }
            }
        }

        public virtual void WriteTriple(int percentComplete, string content_type, string name) {}

        public virtual void SetFlags(string url, bool[] cancel) {}

        public virtual void WriteHeader(string file, string name, string url, string num_pages, string excludeHeaders, bool appendFile) {}

        public virtual void HandleSslData(byte[] image_data, string file_name, string url, string image_count, bool[] cancel) {}

        public virtual void LogConnectionMessage(string items) {}

        /// <summary>
        /// Every progress report clears ByteBuffer, so ThrowIfError only ever sees bytes that
        /// arrived after the most recent one.
        /// </summary>
        public virtual void OnProgress(int bytes_xfered)
        {
            this.ByteBuffer.Reset();
        }

        public virtual void WriteEncoded(string type, int num_bytes, string value) {}

        /// <summary>
        /// Only type 1 data is handled, and nothing at all once LastError is set, so the rest of
        /// the body is skipped after the first failure. Exceptions from buffering or decoding are
        /// stored rather than thrown, and ThrowIfError raises them after the request.
        /// </summary>
        public virtual void OnData(int type, long size, int len, byte[] data)
        {
            if (type == 1 && LastError == null)
            {
                try
                {
                    if (this.ByteBuffer.Length() < bufferSize)
                    {
                        this.ByteBuffer.Append(data);
                    }

                    decoder.Decode(data, 0, data.Length);
                }
                catch (System.Exception th)
                {
                    LastError = th;
                }
            }
        }

        public virtual void ProcessBuffer(char[] c, int start, int length)
        {
            this.Writer.WriteChars(c, start, length);
        }

        /// <summary>
        /// Passes the context's OV() record to Track, which lets the steps handle it.
        /// </summary>
        public virtual void Initialize(RequestContext context)
        {
            Track(context.OV());
        }

        public virtual void ConfigureSink(RecordList2<AttributeCollection2> metaOutput) {}
    }
    /// <summary>
    /// An output writer that writes the output to a file.
    /// </summary>
    internal class FileWriter : OutputWriter
    {
        private TextFileWriter writer;
        private System.IO.FileStream stream;
        /// <summary>
        /// In C#, field initializers run before the base constructor, so this is utf-8 when the
        /// constructor builds the TextFileWriter. SetEncoding later updates only this field.
        /// </summary>
        private string encoding = "utf-8";
        public FileWriter(RequestContext sqlCtx, string filepath, bool append) : base(sqlCtx)
        {
            try
            {
                // FileMode.Append opens or creates the file and positions at its end, while
                // FileMode.Create truncates any existing file. Only IOException is wrapped;
                // UnauthorizedAccessException, for example, is not an IOException and propagates.
                if (append)
                {
                    this.stream = new System.IO.FileStream(filepath, System.IO.FileMode.Append);
                }
                else
                {
                    this.stream = new System.IO.FileStream(filepath, System.IO.FileMode.Create);
                }

                this.writer = new TextFileWriter(this.stream, this.encoding);
            }
            catch (System.IO.IOException th)
            {
                throw new ParseException(th);
            }
        }

        public void SetEncoding(string encoding)
        {
            this.encoding = encoding;
        }

        /// <summary>
        /// Empty implementation
        /// </summary>
        public override void OnContentType(string s)
        {
        }

        /// <summary>
        /// Empty implementation
        /// </summary>
        public override void Initialize(RequestContext sqlCtl)
        {
        }

        /// <summary>
        /// Empty implementation
        /// </summary>
        public override void AttachTarget(object output)
        {
        }

        public override void BeginWrite()
        {
        }

        public override void WriteChars(char[] c, int s, int l)
        {
            this.writer.p(c, s, l);
        }

        /// <summary>
        /// Flushes output.
        /// </summary>
        public override void Finish()
        {
            try
            {
                // writer.r is called before the stream is closed. An IOException becomes a
                // DetailedException with code 500, which FinishWriter then keeps.
                this.writer.r();
                this.stream.Close();
            }
            catch (System.IO.IOException val)
            {
                throw new DetailedException("500", StringUtil.xB(val), val);
            }
        }
    }
    /// <summary>
    /// Creates connector errors with translated messages.
    /// </summary>
    internal class ErrorFactory2 : SettingsBase
    {
        /// <summary>
        /// Created by the static constructor before any static member is first used; the factory
        /// methods pass it to Messages.CreateException.
        /// </summary>
        public static ErrorFactory2 Instance;
        static ErrorFactory2() {
            Instance = new ErrorFactory2();
        }

        private KeyValueMap<string, string> messages = null;

        protected internal ErrorFactory2() 
        {
            // The map starts empty, and this class adds no entries to it.
            messages = new KeyValueMap<string, string>();
        }

        public static DetailedException CreateError(string sqlState, string key)
        {
            // Delegates with an empty argument array; CreateFormattedError fixes the code at 500
            // instead.
            DetailedException result = CreateErrorWithArgs(sqlState, key, new object[0]);
            return result;
        }

        public static DetailedException CreateErrorWithArgs(string sqlState, string key, object[] parameters)
        {
            DetailedException result = Messages.CreateException(Instance, sqlState, key, parameters);
            return result;
        }

        public static DetailedException CreateFormattedError(string key, params object[] parameters)
        {
            DetailedException result = Messages.CreateException(Instance, "500", key, parameters);
            return result;
        }

        /// <summary>
        /// Locally translates messages that have been customized with key
        /// value dictionaries.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultMessage"></param>
        /// <returns> the translated message, or default if none were found
        /// </returns>
        public string LookupMessage(string key, string defaultMessage)
        {
            string result = defaultMessage;
            // Translation is attempted only when key equals Messages.SupportedLanguage. The local
            // map is looked up by the default message text, not by the key, and the default is
            // kept when StringUtil.vO holds for the looked-up value.
            if (key.Equals(Messages.SupportedLanguage))
            {
                string localMessage = messages.j(defaultMessage);
                if (!StringUtil.vO(localMessage))
                {
                    result = localMessage;
                }
            }
            return result;
        }
    }
}
