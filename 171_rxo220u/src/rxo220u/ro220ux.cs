/*
 * Resolves connection settings into a cOA input for several back ends, reading properties under
 * keys such as OAuth*, AmazonS3Region, Oracle*, Azure* and AWS*, and hands the result to handler
 * objects through a cef context. SRS has one static entry point per case. Most of them pass a
 * connection value to NI only when YF holds for the input's own value, so values already in the
 * input win. SRp does the AWS work: it merges values from an optional credentials-file profile and
 * from the connection, then picks one authentication path from the scheme value and the provider
 * returned by Sdp.Jt. Temporary credentials are stored on the connection under _accesskey,
 * _secretkey, _sessiontoken and _expires, tested against _expires by BD or eM, and refreshed under
 * a static lock.
 */
using System;
using System.Threading;
using ofc9038;

namespace rxo220u {
    /// <summary>
    /// Static entry points, one per back end or step, that move values from a connection (Xl) or a
    /// context (cef) into the cOA input before or while a handler object is invoked.
    /// </summary>
    internal class SRS {
        /// <summary>
        /// Resolves the OAuth inputs. The version comes from the input's OAuthVersion when YF is
        /// false for it. Otherwise the connection's OAuthVersion may be used, under the test below.
        /// Each of the other five keys takes its connection property only when YF holds for the
        /// input key and not for the connection value.
        /// </summary>
        public static void G(cOA input, Xl connection) {
            bool flag = pO.YF(input.MH("OAuthVersion"));
            if (!flag) {
                input.NI("version", input.MH("OAuthVersion"));
            }
            else {
                // Flag stays true, and nothing is written, if the input already has a version
                // other than "disabled", or if the connection value is YF or "disabled". Example
                // with YF false for both values: input "disabled" and connection "2.0" make both
                // sides false, so version becomes "2.0"; input "1.0" makes the first side true, so
                // it is kept.
                flag = (!pO.YF(input.MH("version")) && !input.MH("version").ToLower().Equals("disabled")) || (pO.YF(connection.DJ("OAuthVersion")) || connection.DJ("OAuthVersion").ToLower().Equals("disabled"));
                if (!flag) {
                    input.NI("version", connection.DJ("OAuthVersion"));
                }
            }
            // The same test repeats for token, token_secret, client_id, client_secret and
            // launch_browser_cmd. The flag is false only when YF holds for the input key and not
            // for the connection property, and only then does NI get the connection value.
            flag = !pO.YF(input.MH("token")) || pO.YF(connection.DJ("OAuthAccessToken"));
            if (!flag) {
                input.NI("token", connection.DJ("OAuthAccessToken"));
            }
            flag = !pO.YF(input.MH("token_secret")) || pO.YF(connection.DJ("OAuthAccessTokenSecret"));
            if (!flag) {
                input.NI("token_secret", connection.DJ("OAuthAccessTokenSecret"));
            }
            flag = !pO.YF(input.MH("client_id")) || pO.YF(connection.DJ("OAuthClientId"));
            if (!flag) {
                input.NI("client_id", connection.DJ("OAuthClientId"));
            }
            flag = !pO.YF(input.MH("client_secret")) || pO.YF(connection.DJ("OAuthClientSecret"));
            if (!flag) {
                input.NI("client_secret", connection.DJ("OAuthClientSecret"));
            }
            flag = !pO.YF(input.MH("launch_browser_cmd")) || pO.YF(connection.DJ("OAuthLaunchBrowserCmd"));
            if (!flag) {
                input.NI("launch_browser_cmd", connection.DJ("OAuthLaunchBrowserCmd"));
            }
        }

        /// <summary>
        /// S3 region setup. A connection AmazonS3Region is passed as Region unless the input has
        /// its own AmazonS3Region. SRp.ev then fills the AWS settings. After that,
        /// AWSResolvedRegion, when YF is false for it, replaces Region; otherwise Region is passed
        /// through SRV.h.
        /// </summary>
        public static void O(cOA input, Xl connection)
        {
            bool flag = !pO.YF(input.MH("AmazonS3Region")) || pO.YF(connection.DJ("AmazonS3Region"));
            if (!flag)
            {
                input.NI("Region", connection.DJ("AmazonS3Region"));
            }
            // The explicit cast to tB throws InvalidCastException if the Xl instance is not a tB.
            SRp.ev(input, (tB)connection);
            flag = pO.YF(input.MH("AWSResolvedRegion"));
            if (!flag)
            {
                input.NI("Region", input.MH("AWSResolvedRegion"));
                // Returning here keeps SRV.h from being applied to a resolved region.
                return;
            }
            flag = pO.YF(input.MH("Region"));
            if (!flag)
            {
                input.NI("Region", SRV.h(input.MH("Region")));
            }
        }
        /// <summary>
        /// Region setup for services chosen by Sec. ORACLE_OCI gets a fixed default region and also
        /// takes OracleNamespace from the connection when the input lacks it. WASABI gets a
        /// different fixed default. Any other service has no default, text stays null, and the
        /// connection Region is used as it is.
        /// </summary>
        public static void O(cef context, cOA input, Xl connection, Sec service)
        {
            // Runs before the Region writes below, so the NI calls further down are the later
            // writes of Region in this method.
            SRp.ev(input, (tB)connection);
            string text = null;
            bool flag = service != Sec.ORACLE_OCI;
            if (!flag)
            {
                text = "us-ashburn-1";
                flag = !pO.YF(input.MH("OracleNamespace")) || pO.YF(connection.DJ("OracleNamespace"));
                if (!flag)
                {
                    input.NI("OracleNamespace", connection.DJ("OracleNamespace"));
                }
            }
            else
            {
                flag = service != Sec.WASABI;
                if (!flag)
                {
                    text = "us-east-1";
                }
            }
            // With a default, Region is Qf of the connection Region and that default. Without one,
            // Region is written only when YF is false for the connection Region.
            flag = text != null;
            if (!flag)
            {
                flag = pO.YF(connection.DJ("Region"));
                if (!flag)
                {
                    input.NI("Region", connection.DJ("Region"));
                }
            }
            else
            {
                input.NI("Region", pO.Qf(connection.DJ("Region"), text));
            }
            // UseVirtualHosting is written only when YF holds for the input's own value, using Qf
            // of the connection property with "true" as the second argument.
            flag = !pO.YF(input.MH("UseVirtualHosting"));
            if (!flag)
            {
                input.NI("UseVirtualHosting", pO.Qf(connection.DJ("UseVirtualHosting"), "true"));
            }
        }

        /// <summary>
        /// The short methods that follow only forward to SQp, SQl or SQd, or give a new handler
        /// object to the context through ae (input only) or Is (input and uh output).
        /// </summary>
        public static void m(cOA input, Xl connection)
        {
            SQp.R(connection, input);
        }
        public static void Y(cef context, cOA input)
        {
            SQp.x(context, input);
        }
        public static void p(cef context, cOA input)
        {
            context.ae(new SXu(), input);
        }
        public static void q(cef context, cOA input)
        {
            context.ae(new SXG(), input);
        }
        public static void E(cef context, cOA input)
        {
            context.ae(new SXZ(), input);
        }

        public static void A(cOA input, Xl connection)
        {
            SQl.l(connection, input);
        }
        public static void z(cef context, cOA input)
        {
            SQl.d(context, input);
        }
        public static void n(cef context, cOA input, uh output)
        {
            context.Is(new SnW(), input, output);
        }
        public static void m(cef context, cOA input, uh output)
        {
            context.Is(new Snc(), input, output);
        }

        /// <summary>
        /// Runs SQd.Ir with a null context, then sets IncludeTeamResources from the connection's
        /// IncludeDropboxTeamResources, with "false" as the second argument to Qf.
        /// </summary>
        public static void Gu(cOA input, Xl connection)
        {
            new SQd().Ir(null, connection, input);
            input.NI("IncludeTeamResources", pO.Qf(connection.DJ("IncludeDropboxTeamResources"), "false"));
        }
        /// <summary>
        /// Context counterpart of Gu. The connection comes from context.kX("connection") cast to
        /// Xl, which throws InvalidCastException on another type, and IncludeTeamResources is not
        /// set here.
        /// </summary>
        public static void GG(cef context, cOA input)
        {
            new SQd().Ir(context, (Xl)context.kX("connection"), input);
        }
        public static void w(cef context, cOA input, uh output)
        {
            context.Is(new Shf(), input, output);
        }

        public static void K(cef context, cOA input, uh output)
        {
            context.Is(new ShR(), input, output);
        }

        public static void j(cef context, cOA input, uh output)
        {
            context.Is(new ShG(), input, output);
        }

        /// <summary>
        /// Shared account and key setup used by GF, GL and Gs. accesskey and
        /// AzureSharedAccessSignature are each examined only while YF holds for the input value.
        /// For each, the Azure-prefixed connection property is tried first and the plain one
        /// second. AzureEnvironment is written on every call.
        /// </summary>
        private static void GJ(cOA input, Xl connection)
        {
            // Candidate order through nested Qf calls: the input's account, then
            // AzureStorageAccount, AzureAccount and finally Account from the connection.
            input.NI("account", pO.Qf(input.MH("account"), pO.Qf(connection.DJ("AzureStorageAccount"), pO.Qf(connection.DJ("AzureAccount"), connection.DJ("Account")))));
            bool flag = !pO.YF(input.MH("accesskey"));
            if (!flag)
            {
                flag = pO.YF(connection.DJ("AzureAccessKey"));
                if (!flag)
                {
                    input.NI("accesskey", connection.DJ("AzureAccessKey"));
                }
                else
                {
                    flag = pO.YF(connection.DJ("accesskey"));
                    if (!flag)
                    {
                        input.NI("accesskey", connection.DJ("accesskey"));
                    }
                }
            }
            flag = !pO.YF(input.MH("AzureSharedAccessSignature"));
            if (!flag)
            {
                flag = pO.YF(connection.DJ("AzureSharedAccessSignature"));
                if (!flag)
                {
                    input.NI("AzureSharedAccessSignature", connection.DJ("AzureSharedAccessSignature"));
                }
                else
                {
                    flag = pO.YF(connection.DJ("SharedAccessSignature"));
                    if (!flag)
                    {
                        input.NI("AzureSharedAccessSignature", connection.DJ("SharedAccessSignature"));
                    }
                }
            }
            input.NI("AzureEnvironment", pO.Qf(connection.DJ("AzureEnvironment"), "GLOBAL"));
        }
        /// <summary>
        /// StorageSourceMode is set before GJ and SQQ.Ir run. OAuthVersion and GrantType are
        /// written after Ir, so in this method they are the last writes of those keys.
        /// </summary>
        public static void GF(cef context, cOA input)
        {
            input.NI("StorageSourceMode", "true");
            SRS.GJ(input, (Xl)context.kX("connection"));
            new SQQ().Ir(null, (Xl)context.kX("connection"), input);
            input.NI("OAuthVersion", "2.0");
            // GrantType is Qf of the input's grant_type and oauthgranttype, in that argument
            // order.
            input.NI("GrantType", pO.Qf(input.MH("grant_type"), input.MH("oauthgranttype")));
        }
        public static void d(cef context, cOA input, uh output)
        {
            context.Is(new SQV(), input, output);
        }
        public static void A(cef context, cOA input, uh output)
        {
            context.Is(new SQh(), input, output);
        }
        /// <summary>
        /// GJ followed by generation and filesystem. Each is looked up only while YF holds for the
        /// input key: first under an Azure-prefixed connection property, then under the plain name.
        /// </summary>
        public static void GL(cOA input, Xl connection)
        {
            SRS.GJ(input, connection);
            bool flag = !pO.YF(input.MH("generation"));
            if (!flag)
            {
                flag = pO.YF(connection.DJ("AzureDataLakeStoreGeneration"));
                if (!flag)
                {
                    input.NI("generation", connection.DJ("AzureDataLakeStoreGeneration"));
                }
                else
                {
                    flag = pO.YF(connection.DJ("generation"));
                    if (!flag)
                    {
                        input.NI("generation", connection.DJ("generation"));
                    }
                }
            }
            flag = !pO.YF(input.MH("filesystem"));
            if (!flag)
            {
                flag = pO.YF(connection.DJ("AzureFileSystem"));
                if (!flag)
                {
                    input.NI("filesystem", connection.DJ("AzureFileSystem"));
                }
                else
                {
                    flag = pO.YF(connection.DJ("filesystem"));
                    if (!flag)
                    {
                        input.NI("filesystem", connection.DJ("filesystem"));
                    }
                }
            }
            input.NI("OAuthVersion", "2.0");
            input.NI("GrantType", pO.Qf(input.MH("grant_type"), input.MH("oauthgranttype")));
        }
        /// <summary>
        /// Builds a settings object through a new SdX's Jt, sets oauthversion, copies grant_type
        /// into granttype, and then gives settings and input to pO.KK with false. Gt has the same
        /// body.
        /// </summary>
        public static void Gc(cOA input, cef context) {
            cOA settings = new SdX().Jt(context);
            settings.NI("oauthversion", "2.0");
            settings.NI("granttype", settings.MH("grant_type"));
            pO.KK(settings, input, false);
        }
        /// <summary>
        /// Only input is passed to ae; the output parameter is not used by this method or by f.
        /// </summary>
        public static void S(cef context, cOA input, uh output) {
            context.ae(new SIu.eD(), input);
        }
        public static void f(cef context, cOA input, uh output) {
            context.ae(new SIu.eS(), input);
        }
        public static void Gt(cef context, cOA input) {
            cOA settings = new SdX().Jt(context);
            settings.NI("oauthversion", "2.0");
            settings.NI("granttype", settings.MH("grant_type"));
            pO.KK(settings, input, false);
        }

        public static void E(cef context, cOA input, uh output) {
            context.Is(new SQt(), input, output);
        }
        public static void l(cef context, cOA input, uh output) {
            context.Is(new SQI(), input, output);
        }
        public static void GW(cef context, cOA input) {
            SQR.w(context, input);
        }
        public static void ny(cef context, cOA input, uh output)
        {
            input.NI("OAuthVersion", "2.0");
            context.Is(new Sdt(), input, output);
        }
        /// <summary>
        /// Unlike GF, GL and Gs, this puts the input's GrantType first and grant_type second in the
        /// Qf call, and passes true to the Sdn constructor.
        /// </summary>
        public static void nn(cef context, cOA input, uh output)
        {
            input.NI("OAuthVersion", "2.0");
            input.NI("GrantType", pO.Qf(input.MH("GrantType"), input.MH("grant_type")));
            context.Is(new Sdn(true), input, output);
        }
        /// <summary>
        /// Same as GL without the generation and filesystem lookups.
        /// </summary>
        public static void Gs(cOA input, Xl connection)
        {
            SRS.GJ(input, connection);
            input.NI("OAuthVersion", "2.0");
            input.NI("GrantType", pO.Qf(input.MH("grant_type"), input.MH("oauthgranttype")));
        }

        public static void nH(cef context, cOA input, uh output) {
            context.Is(new SRA(), input, output);
        }
        public static void nu(cef context, cOA input, uh output) {
            context.Is(new SRW(), input, output);
        }
        /// <summary>
        /// SQe.Ir receives context, connection and input in that order; the SQd calls above also
        /// use this order.
        /// </summary>
        public static void nX(cef context, cOA input, Xl connection) {
            new SQe().Ir(context, connection, input);
        }
        public static void nm(cef context, cOA input, uh output) {
            context.Is(new ShA(), input, output);
        }
    }
}
namespace rxo220u {
    /// <summary>
    /// Handler whose HQ takes context.JZ() as settings, gives context.JQ() and those settings to
    /// pO.KK with false, and then calls the inherited E with an SRB that holds the same settings
    /// reference.
    /// </summary>
    internal sealed class SRW : SdV {
        public override void HQ(cef context) {
            cOA settings = context.JZ();
            pO.KK(context.JQ(), settings, false);
            E(context, new SRB(settings));
        }
    }
}
namespace rxo220u {
    /// <summary>
    /// Same as SRW, except that the inherited K is called with the SRB.
    /// </summary>
    internal sealed class SRA : BravaNia {
        public override void HQ(cef context) {
            cOA settings = context.JZ();
            pO.KK(context.JQ(), settings, false);
            K(context, new SRB(settings));
        }
    }
}
namespace rxo220u {
    /// <summary>
    /// SdX subclass built around a given settings object. Jt prepares that object and returns it;
    /// cJ, cF and cc return fixed strings.
    /// </summary>
    internal sealed class SRB : SdX {
        private readonly cOA settings;
        public SRB(cOA settings) {
            this.settings = settings;
        }
        /// <summary>
        /// Each call runs base.l again on the stored settings and sets UseEvdeFenCallback again
        /// before returning the stored field.
        /// </summary>
        public override cOA Jt(cef context) {
            base.l(context, this.settings);
            this.settings.NI("UseEvdeFenCallback", "true");
            cOA result = this.settings;
            return result;
        }
        public override string cJ() {
            string text = "https://storage.azure.com/";
            return text;
        }
        public override string cF() {
            string text = "IOrOSmSkJB4JslPlW1ncyVm9mFH23NNJMcvtxAO3P+1QlTn1lHXJ51B2h6+zNgRR";
            return text;
        }
        public override string cc() {
            string text = "tgv/dR3t+pir+B5QPi8GFrz9bzSlWk8nRoAzPTnv8ny0epavnb3+/+ZXgkZ1JdQT";
            return text;
        }
    }
}
namespace rxo220u {
    /// <summary>
    /// AWS setting resolver. It merges values from a credentials-file profile and the connection,
    /// and obtains and stores temporary credentials on the connection for the EC2, SAML, Cognito
    /// and role paths.
    /// </summary>
    internal class SRp {
        /// <summary>
        /// Copied by T under the same key, with the profile value first and the connection value
        /// second.
        /// </summary>
        private static string[] directProperties;
        /// <summary>
        /// Each name is looked up twice by ev: first as an AWS-prefixed connection property, then,
        /// if YF still holds for the input key, under the bare name from the profile or the
        /// connection.
        /// </summary>
        private static string[] prefixedProperties;
        /// <summary>
        /// Shared by eu and BH, so that only one thread at a time refreshes the values under
        /// _accesskey, _secretkey, _sessiontoken and _expires.
        /// </summary>
        private static object credentialsLock;

        static SRp() {
            SRp.directProperties = new string[] { "MfaSerialNumber", "MfaToken", "TemporaryTokenDuration", "AwsExternalId", "PageSize", "Timeout", "Location", "hidingrequest", "hidingreponse" };
            SRp.prefixedProperties = new string[] { "AccessKey", "SecretKey", "Region", "RoleARN", "PrincipalARN", "UseVirtualHosting" };
            SRp.credentialsLock = new object();
        }

        /// <summary>
        /// Runs IV.f before ev on the same input and connection.
        /// </summary>
        public static void er(cOA input, tB connection) {
            IV.f(input, connection);
            SRp.ev(input, connection);
        }
        /// <summary>
        /// Works in a fixed order: prefixed properties, the Region override, direct properties, an
        /// error rule, then exactly one authentication branch, and finally encryption, role session
        /// name and the stored credential values. Later steps can overwrite keys written by earlier
        /// ones.
        /// </summary>
        public static void ev(cOA input, tB connection) {
            string authScheme = connection.DJ("");
            // Bs throws Af when a credentials file is selected but has no section for the
            // requested profile, so a wrong profile name stops ev here.
            SRR.SA profile = SRp.Bs(connection);
            string[] text = prefixedProperties;
            for (int i = 0; i < text.Length; i++) {
                string text2 = text[i];
                // i is given a null profile here, so the AWS-prefixed name is read only from the
                // connection. Example for Region: connection AWSRegion is written as Region. If YF
                // still holds for Region in input, the profile's Region, or else the connection
                // Region, is tried next.
                SRp.i(connection, null, input, ("AWS" + text2), text2);
                bool flag = !pO.YF(input.MH(text2));
                if (!flag) {
                    SRp.i(connection, profile, input, text2, text2);
                }
            }
            // flag1 is false only when YF is false for AWSRegion, QN matches it against
            // "NORTHERNVIRGINIA", and YF is false for the connection Region. Only in that case
            // does the connection Region replace the value written by the loop.
            bool flag1 = pO.YF(connection.DJ("AWSRegion")) || !pO.QN(connection.DJ("AWSRegion"), "NORTHERNVIRGINIA") || pO.YF(connection.DJ("Region"));
            if (!flag1) {
                input.NI("Region", connection.DJ("Region"));
            }
            text = directProperties;
            for (int j = 0; j < text.Length; j++) {
                string str = text[j];
                SRp.T(connection, profile, input, str);
            }
            string[] strArrays = new string[] { "/json/__type" };
            string[] strArrays1 = new string[] { "ExpiredTokenException" };
            // pO.K gets one path, /json/__type, one value, ExpiredTokenException, two empty arrays
            // and the mode "CONTAINS".
            pO.K(input, new string[0], new string[0], strArrays, strArrays1, "CONTAINS");
            SdJ provider = Sdp.Jt(connection);
            // UseOriginalCredentials defaults to false through QH. When true, it forces an EC2
            // fetch and skips the final block that copies stored values.
            bool flag2 = pO.QH(input.MH("UseOriginalCredentials"), false);
            // The EC2 branch is taken when QN matches authScheme to "AwsEC2Roles", or when
            // UseEC2Roles is true in the profile or the connection.
            flag1 = !pO.QN(authScheme, "AwsEC2Roles") && !SRp.G(connection, profile, "UseEC2Roles", false);
            if (!flag1) {
                flag1 = !pO.YF(connection.DJ("_sessiontoken"));
                // flag3 is false, so eu runs, when UseOriginalCredentials is true or when YF holds
                // for the stored _sessiontoken. Otherwise stored values reach input through the
                // block at the end of ev.
                bool flag3 = (flag2 ? false : flag1);
                if (!flag3) {
                    input.NI("Ec2Credentials", "true");
                    SRp.eu(connection, input);
                }
            } else {
                // The SAML-style branch is taken only for the OKTA, ADFS, AZUREAD and PINGFEDERATE
                // providers.
                bool flag4 = provider != SdJ.OKTA && provider != SdJ.ADFS && provider != SdJ.AZUREAD && provider != SdJ.PINGFEDERATE;
                if (!flag4) {
                    flag1 = pO.YF(SRp.G(connection, profile, "TemporaryTokenDuration"));
                    if (!flag1) {
                        input.NI("Duration", SRp.G(connection, profile, "TemporaryTokenDuration"));
                    }
                    // RoleArn, with this casing, is filled from the RoleARN key that the
                    // prefixed-property loop may have set.
                    input.NI("RoleArn", input.MH("RoleARN"));
                    input.NI("TemporaryCredentials", "true");
                    SRp.ek(connection, input);
                } else {
                    // The Cognito branch runs when QN matches authScheme to either AwsCognitoBasic
                    // or AwsCognitoSrp. BH writes only to the connection, so its values reach
                    // input only through the final block, which is skipped when
                    // UseOriginalCredentials is true.
                    bool flag5 = !pO.QN(authScheme, "AwsCognitoBasic") && !pO.QN(authScheme, "AwsCognitoSrp");
                    if (!flag5) {
                        SRp.BH(connection);
                    } else {
                        // AccessKey falls back to the connection's user property, and SecretKey
                        // below falls back to password. When YF holds for both the input value and
                        // the fallback, SRl.m builds the exception that is thrown.
                        flag1 = !pO.YF(input.MH("AccessKey")) || pO.YF(connection.DJ("user"));
                        if (!flag1) {
                            input.NI("AccessKey", connection.DJ("user"));
                        }
                        else {
                            flag1 = !pO.YF(input.MH("AccessKey"));
                            if (!flag1) {
                                throw SRl.m("Connection Exception", "An Access Key must be specified.", new object[0]);
                            }
                        }
                        flag1 = !pO.YF(input.MH("SecretKey")) || pO.YF(connection.DJ("password"));
                        if (!flag1) {
                            input.NI("SecretKey", connection.DJ("password"));
                        }
                        else {
                            flag1 = !pO.YF(input.MH("SecretKey"));
                            if (!flag1) {
                                throw SRl.m("Connection Exception", "A Secret Key must be specified.", new object[0]);
                            }
                        }
                        // A SecurityToken from the profile or connection, or else a connection
                        // AwsSessionToken, marks TemporaryCredentials. MFA serial, token and
                        // duration are passed only when both of these are YF.
                        flag1 = pO.YF(SRp.G(connection, profile, "SecurityToken"));
                        if (!flag1) {
                            input.NI("SecurityToken", SRp.G(connection, profile, "SecurityToken"));
                            input.NI("TemporaryCredentials", "true");
                        }
                        else {
                            flag1 = pO.YF(connection.DJ("AwsSessionToken"));
                            if (!flag1) {
                                input.NI("SecurityToken", SRp.G(connection, profile, "AwsSessionToken"));
                                input.NI("TemporaryCredentials", "true");
                            }
                            else {
                                flag1 = pO.YF(SRp.G(connection, profile, "MfaSerialNumber"));
                                if (!flag1) {
                                    input.NI("MfaSerial", SRp.G(connection, profile, "MfaSerialNumber"));
                                }
                                flag1 = pO.YF(SRp.G(connection, profile, "MfaToken"));
                                if (!flag1) {
                                    input.NI("MfaToken", SRp.G(connection, profile, "MfaToken"));
                                }
                                flag1 = pO.YF(SRp.G(connection, profile, "TemporaryTokenDuration"));
                                if (!flag1) {
                                    input.NI("Duration", SRp.G(connection, profile, "TemporaryTokenDuration"));
                                }
                            }
                        }
                    }
                }
            }
            // Runs after whichever branch was chosen above.
            flag1 = pO.YF(connection.DJ("ServerSideEncryption"));
            if (!flag1) {
                input.NI("ServerSideEncryption", connection.DJ("ServerSideEncryption"));
            }
            flag1 = pO.YF(connection.DJ("_role_session_name"));
            if (!flag1) {
                input.NI("_role_session_name", connection.DJ("_role_session_name"));
            }
            // Skipped when UseOriginalCredentials is true. Otherwise any values stored on the
            // connection by eu, ek, BH or T replace AccessKey, SecretKey and SecurityToken,
            // whatever branch ran.
            flag1 = flag2;
            if (!flag1) {
                flag1 = pO.YF(connection.DJ("_accesskey"));
                if (!flag1) {
                    input.NI("AccessKey", connection.DJ("_accesskey"));
                }
                flag1 = pO.YF(connection.DJ("_secretkey"));
                if (!flag1) {
                    input.NI("SecretKey", connection.DJ("_secretkey"));
                }
                flag1 = pO.YF(connection.DJ("_sessiontoken"));
                if (!flag1) {
                    input.NI("SecurityToken", connection.DJ("_sessiontoken"));
                }
            }
        }

        /// <summary>
        /// Returns the profile section of an AWS credentials file, or null when no file path
        /// results. An explicit AWSCredentialsFile is used as given. A default path is built only
        /// when YF holds for it and QN matches the scheme value to "AWSCredentialsFile"; in every
        /// other case with YF true, the result is null.
        /// </summary>
        public static SRR.SA Bs(tB connection)
        {
            string text = connection.DJ("AWSCredentialsFile");
            string text2 = connection.DJ("");
            bool flag = !pO.YF(text) || !pO.QN(text2, "AWSCredentialsFile");
            if (!flag)
            {
                text = System.IO.Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
                flag = Environment.OSVersion.Version.Major < 6;
                if (!flag)
                {
                    text = System.IO.Directory.GetParent(text).ToString();
                }
                flag = pO.YF(text);
                if (!flag)
                {
                    // A path containing "/" is completed with forward slashes, any other with
                    // backslashes. A separator is added only when the path does not already end
                    // with one.
                    flag = text.IndexOf("/") > -1;
                    if (!flag)
                    {
                        object[] objArray = new object[] { text, (text.EndsWith("\\") ? "" : "\\"), ".aws\\credentials" };
                        text = string.Concat(objArray);
                    }
                    else
                    {
                        object[] objArray1 = new object[] { text, (text.EndsWith("/") ? "" : "/"), ".aws/credentials" };
                        text = string.Concat(objArray1);
                    }
                }
            }
            flag = pO.YF(text);
            if (!flag)
            {
                // With no AWSCredentialsFileProfile, the profile name is Qf of that property and
                // "default".
                string text3 = pO.Qf(connection.DJ("AWSCredentialsFileProfile"), "default");
                SRR credentialsFile = new SRR(text);
                flag = !credentialsFile.h().ContainsKey(text3);
                if (!flag)
                {
                    return credentialsFile.h().m(text3);
                }
                Af af = new Af("AmazonadoUtilsV2", string.Concat("Couldn't find any configurations for profile [", text3, "]."));
                throw af;
            }
            return null;
        }

        /// <summary>
        /// Takes the profile value when the profile exists and i returns non-null, otherwise the
        /// connection value. The test here is against null while i below uses YF, so a non-null
        /// profile value that YF holds for is returned here but skipped by i.
        /// </summary>
        private static string G(tB connection, SRR.SA profile, string name)
        {
            bool flag = profile == null || profile.i(name) == null;
            if (!flag)
            {
                return profile.i(name);
            }
            return connection.DJ(name);
        }

        /// <summary>
        /// Boolean form. A profile value is parsed by QH with defaultValue; without one, the
        /// connection's Ws supplies the value with the same default.
        /// </summary>
        private static bool G(tB connection, SRR.SA profile, string name, bool defaultValue)
        {
            bool flag = profile == null || profile.i(name) == null;
            if (!flag)
            {
                return pO.QH(profile.i(name), defaultValue);
            }
            return connection.Ws(name, defaultValue);
        }

        /// <summary>
        /// Copies one property under its own name, using i with identical source and target names.
        /// </summary>
        private static void T(Xl connection, SRR.SA profile, cOA input, string name)
        {
            SRp.i(connection, profile, input, name, name);
        }

        /// <summary>
        /// Writes the profile value and returns when YF is false for it. Otherwise it falls back to
        /// the connection value, and writes nothing when YF holds for both.
        /// </summary>
        private static void i(Xl connection, SRR.SA profile, cOA input, string sourceName, string targetName)
        {
            bool flag = profile == null || pO.YF(profile.i(sourceName));
            if (!flag)
            {
                input.NI(targetName, profile.i(sourceName));
                return;
            }
            flag = pO.YF(connection.DJ(sourceName));
            if (!flag)
            {
                input.NI(targetName, connection.DJ(sourceName));
            }
        }
        /// <summary>
        /// EC2 role credentials. BD is checked before and again inside the lock, so a thread that
        /// waited reuses the values another thread has just stored instead of fetching again.
        /// </summary>
        private static void eu(tB connection, cOA input) {
            bool flag = SRp.BD(connection);
            if (!flag) {
                bool flag1 = false;
                try {
                    // The ref overload sets flag1 only once the lock is held, so the finally block
                    // calls Exit only after a successful Enter.
                    Monitor.Enter(SRp.credentialsLock, ref flag1);
                    flag = SRp.BD(connection);
                    if (!flag) {
                        // The input value under the empty key is read before SRX.d runs and passed
                        // back to NI afterwards when YF is false for it. usehttpkeepalive is set
                        // to false and not restored.
                        string mH = input.MH("");
                        input.NI("usehttpkeepalive", "false");
                        SRX sRX = new SRX(connection);
                        sRX.d(input);
                        flag = pO.YF(mH);
                        if (!flag) {
                            input.NI("", mH);
                        }
                        // Stores all four values only when YF is false for i(). When YF holds for
                        // it, SRl.m builds the exception that is thrown, and the previous stored
                        // values are left as they were.
                        flag = pO.YF(sRX.i());
                        if (!flag) {
                            connection.sX("_accesskey", sRX.Y());
                            connection.sX("_secretkey", sRX.j());
                            connection.sX("_sessiontoken", sRX.i());
                            connection.sX("_expires", sRX.h());
                        }
                        else {
                            object[] objArray = new object[0];
                            throw SRl.m("500", SRl.G("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", objArray), new object[0]);
                        }
                    }
                }
                finally {
                    bool flag2 = !flag1;
                    if (!flag2) {
                        Monitor.Exit(SRp.credentialsLock);
                    }
                }
            }
            // Runs whether or not a refresh happened, copying whatever is stored on the connection
            // into input.
            input.NI("AccessKey", connection.DJ("_accesskey"));
            input.NI("SecretKey", connection.DJ("_secretkey"));
            input.NI("SecurityToken", connection.DJ("_sessiontoken"));
        }

        /// <summary>
        /// Returns false for the awsrootkeys, awsokta and awsadfs schemes, compared in lower case,
        /// and for any provider other than NONE. Af from Sdp.Jt or Bs is swallowed. Otherwise it
        /// returns true when YF is false for both MFA properties, or when a role ARN is found in
        /// the profile or the connection.
        /// </summary>
        public static bool BW(tB connection) {
            string str = pO.Qf(connection.DJ(""), "").ToLower();
            if (!"awsrootkeys".Equals(str) && !"awsokta".Equals(str) && !"awsadfs".Equals(str)) {
                try {
                    SdJ provider = Sdp.Jt(connection);
                    if (provider != SdJ.NONE) {
                        return false;
                    }
                }
                catch (Af ) {
                }
                if (!pO.YF(connection.DJ("MfaSerialNumber")) && !pO.YF(connection.DJ("MfaToken"))) {
                    return true;
                }
                else {
                    try {
                        SRR.SA sA = SRp.Bs(connection);
                        bool flag = (sA == null ? true : pO.YF(sA.i("RoleARN")));
                        if (!flag) {
                            return true;
                        }
                    }
                    catch (Af ) {
                    }
                    return !pO.YF(pO.Qf(connection.DJ("AWSRoleARN"), connection.DJ("RoleARN")));
                }
            }
            else {
                return false;
            }
        }
        /// <summary>
        /// Fetches temporary role credentials through the context. The request is JZ merged with
        /// input by KK. The role comes from the request first and the connection second. SRM is
        /// used when a role is found and SRI otherwise. The first result row is stored on the
        /// connection and written to the context's Jg output before FL is called.
        /// </summary>
        public static void T(cef context, tB connection, cOA input)
        {
            cOA request = context.JZ();
            pO.KK(input, request, false);
            string text1 = pO.Qf(request.MH("RoleARN"), request.MH("AWSRoleARN"));
            string text2 = pO.Qf(connection.DJ("RoleARN"), connection.DJ("AWSRoleARN"));
            string text3 = pO.Qf(text1, text2);
            request.NI("RoleArn", text3);
            request.NI("TemporaryCredentials", "true");
            // Lists AccessKeyId, SecretAccessKey and SessionToken under
            // sensitiveresponseattributes and sets encodingsensitiveattributes for the request.
            request.NI("encodingsensitiveattributes", "true");
            request.NI("sensitiveresponseattributes", "AccessKeyId,SecretAccessKey,SessionToken");
            fV invoker = new SRI();
            bool flag = pO.YF(text3);
            if (!flag)
            {
                invoker = new SRM();
            }
            cOA[] cOAArray = context.ar(invoker, request);
            // An empty result array ends the call with the exception from SRl.m, passing the role
            // in the argument array.
            bool flag1 = cOAArray.Length > 0;
            if (!flag1)
            {
                string str = "500";
                string str1 = SRl.G("Unable to retrieve temporary credentials with Role: [{0}].", new object[0]);
                object[] objArray = new object[] { text3 };
                throw SRl.m(str, str1, objArray);
            }
            string item = cOAArray[0].MH("accesskeyid");
            string str2 = cOAArray[0].MH("secretaccesskey");
            string text4 = cOAArray[0].MH("sessiontoken");
            string item1 = cOAArray[0].MH("expiration");
            connection.sX("_accesskey", item);
            connection.sX("_secretkey", str2);
            connection.sX("_sessiontoken", text4);
            connection.sX("_expires", item1);
            flag1 = pO.YF(item1);
            if (!flag1)
            {
                // credentialsexpiresin is the difference of nf() between the parsed expiration and
                // AG.q(). It is written only when YF is false for expiration.
                long num1 = AG.R(item1, "").nf();
                long num2 = AG.q().nf();
                context.Jg().NI("credentialsexpiresin", (num1 - num2).ToString());
            }
            cOA output = context.Jg();
            string[] strArrays = new string[4];
            strArrays[0] = item;
            strArrays[1] = str2;
            strArrays[2] = text4;
            strArrays[3] = item1;
            // The four values go to pO.rr in access key, secret key, session token, expiration
            // order, which is the placeholder order of the pattern.
            output.NI("credentialstoken", pO.rr("_accesskey={0};_secretkey={1};_sessiontoken={2};_expires={3}", strArrays));
            context.FL();
        }
        /// <summary>
        /// SAML credentials for OKTA, ADFS, AZUREAD or PINGFEDERATE, used only when BD reports a
        /// refresh is due. Each provider gets its text from a different object; for AZUREAD it is
        /// taken from input Token or OAuthAccessToken after SdR.h. The text is placed under the
        /// empty key before SRt.n is called.
        /// </summary>
        private static void ek(tB connection, cOA input) {
            bool flag = SRp.BD(connection);
            if (!flag) {
                Sdp.NM(connection, input);
                SdJ provider = Sdp.Jt(connection);
                string text = null;
                flag = provider != SdJ.OKTA;
                if (!flag) {
                    text = (new Sdc(connection)).JB(null);
                }
                else {
                    flag = provider != SdJ.ADFS;
                    if (!flag) {
                        text = (new SpZ(connection, "urn:amazon:webservices")).JB(null);
                    }
                    else {
                        flag = provider != SdJ.AZUREAD;
                        if (!flag) {
                            SdR.h(connection, input, null, null);
                            text = pO.Qf(input.MH("Token"), input.MH("OAuthAccessToken"));
                        }
                        else {
                            flag = provider != SdJ.PINGFEDERATE;
                            if (!flag) {
                                text = (new SdW(connection, connection.DJ("SSOExchangeUrl"))).JB(null);
                            }
                        }
                    }
                }
                flag = pO.YF(text);
                if (!flag) {
                    input.NI("", text);
                    // flag is false, so extraction from the SAML response runs, when YF holds for
                    // RoleARN or for PrincipalARN.
                    flag = (pO.YF(input.MH("RoleARN")) ? false : !pO.YF(input.MH("PrincipalARN")));
                    if (!flag) {
                        flag = connection.IH() == null;
                        if (!flag) {
                            connection.IH().Wo(5, "", "The AWSPrincipalARN or AWSRoleARN connection property is empty. Trying to extract them from the SAML response.");
                        }
                        string str = pO.FO(text);
                        cud<string[]> arn = SRp.BI(str);
                        // Extraction continues only when BI returns exactly one pair; any other
                        // count, zero included, logs through IH when it is set and throws Af.
                        flag = arn.w() != 1;
                        if (flag) {
                            flag = connection.IH() == null;
                            if (!flag) {
                                connection.IH().Wo(5, "", "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
                            }
                            throw new Af("AmazonAdoUtilsV2", "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
                        }
                        else {
                            // Each pair from BI holds the role at index 0 and the provider at
                            // index 1.
                            input.NI("RoleARN", arn.A(0)[0]);
                            input.NI("PrincipalARN", arn.A(0)[1]);
                        }
                    }
                    SRt sRT = new SRt();
                    sRT.n(connection, input);
                    // Stores all four values only when YF is false for G(). Otherwise the
                    // exception names the RoleARN, and nothing is stored.
                    flag = pO.YF(sRT.G());
                    if (!flag) {
                        connection.sX("_accesskey", sRT.f());
                        connection.sX("_secretkey", sRT.A());
                        connection.sX("_sessiontoken", sRT.G());
                        connection.sX("_expires", sRT.S());
                    }
                    else {
                        string str1 = "500";
                        string str2 = SRl.G("Unable to retrieve temporary credentials with Role: [{0}].", new object[0]);
                        object[] mH = new object[1];
                        mH[0] = input.MH("RoleARN");
                        throw SRl.m(str1, str2, mH);
                    }
                }
                else {
                    string text1 = "500";
                    // When YF holds for the provider text, the exception carries the provider name
                    // from Sdp.JP.
                    string text2 = SRl.G("Unable to retrieve the SAML response from the {0} identity provider.", new object[0]);
                    object[] jP = new object[1];
                    jP[0] = Sdp.JP(provider);
                    throw SRl.m(text1, text2, jP);
                }
            }
            input.NI("AccessKey", connection.DJ("_accesskey"));
            input.NI("SecretKey", connection.DJ("_secretkey"));
            input.NI("SecurityToken", connection.DJ("_sessiontoken"));
        }
        /// <summary>
        /// True means the stored credentials should be refreshed. It applies the ISO-style format
        /// to _expires, while BH uses "UNIX".
        /// </summary>
        public static bool BD(tB connection) {
            bool flag = SRp.eM(connection, "yyyy-MM-dd'T'HH:mm:ssZ");
            return flag;
        }
        /// <summary>
        /// True when YF holds for _expires, or when the nf() difference between the parsed expiry
        /// and AG.q() is below 120. Example: a difference of 300 gives false and keeps the stored
        /// values; 60 gives true and triggers a refresh.
        /// </summary>
        private static bool eM(tB connection, string format) {
            bool flag = !pO.YF(connection.DJ("_expires"));
            if (!flag) {
                return true;
            }
            else {
                AG aG = AG.R(connection.DJ("_expires"), format);
                AG aG1 = AG.q();
                return ((aG.nf() - aG1.nf()) < (long)120 ? true : false);
            }
        }
        /// <summary>
        /// Finds the first AttributeStatement child whose attribute list has a Name equal to the
        /// role attribute string. Each value under that child is split on commas and normalised to
        /// a role then provider pair. Parts that match neither order are skipped; a count other
        /// than two throws Af.
        /// </summary>
        private static cud<string[]> BI(string samlResponse) {
            cud<string[]> arns = new cud<string[]>();
            AIf aIf = new AIf(null);
            aIf.Ax(samlResponse);
            bool flag = aIf.AD("/samlp:Response/Assertion/AttributeStatement");
            if (!flag) {
                throw new Af("AmazonAdoUtilsV2", "Getting Arn is failed. The XPath is not found. XPath:/samlp:Response/Assertion/AttributeStatement.");
            }
            else {
                aIf.AL("/samlp:Response/Assertion/AttributeStatement");
                int num = aIf.j();
                bool flag1 = false;
                int num1 = 0;
                while (num1 < num) {
                    // Child positions in these paths are 1-based, hence num1 + 1.
                    aIf.AL(string.Concat("/samlp:Response/Assertion/AttributeStatement/[", num1 + 1, "]"));
                    int num2 = aIf.w();
                    for (int i = 0; i < num2; i++) {
                        // flag is false only when QN matches "Name" with w(i) and the role
                        // attribute string with j(i).
                        flag = (!pO.QN("Name", aIf.w(i)) ? true : !pO.QN("https://aws.amazon.com/SAML/Attributes/Role", aIf.j(i)));
                        if (!flag) {
                            flag1 = true;
                            break;
                        }
                    }
                    // Breaking here leaves num1 at the matching child, which is reused in the path
                    // built below.
                    flag = !flag1;
                    if (!flag) {
                        break;
                    }
                    else {
                        num1++;
                    }
                }
                flag = flag1;
                if (!flag) {
                    throw new Af("AmazonAdoUtilsV2", "Getting Arn failed. The Arn Attribute was not found.");
                }
                else {
                    aIf.AL(string.Concat("/samlp:Response/Assertion/AttributeStatement/[", num1 + 1, "]"));
                    int num3 = aIf.j();
                    for (int j = 0; j < num3; j++) {
                        AIf aIf1 = aIf;
                        object[] str = new object[5];
                        str[0] = "/samlp:Response/Assertion/AttributeStatement/[";
                        str[1] = num1 + 1;
                        str[2] = "]/[";
                        str[3] = j + 1;
                        str[4] = "]";
                        aIf1.AL(string.Concat(str));
                        string text1 = aIf.f();
                        string[] strArrays = pO.bE(text1, ",");
                        flag = (strArrays == null || strArrays.Length != 2);
                        if (!flag) {
                            string[] strArrays1 = null;
                            // Example: "x:saml-provider/p,x:role/r" fails the first test and
                            // passes the swapped one, giving {"x:role/r", "x:saml-provider/p"}.
                            flag = !strArrays[0].Contains(":role") || !strArrays[1].Contains(":saml-provider");
                            if (!flag) {
                                strArrays1 = strArrays;
                            }
                            else {
                                flag = !strArrays[1].Contains(":role") || !strArrays[0].Contains(":saml-provider");
                                if (!flag) {
                                    strArrays1 = new string[] { strArrays[1], strArrays[0] };
                                }
                            }
                            flag = strArrays1 == null;
                            if (!flag) {
                                arns.Add(strArrays1);
                            }
                        }
                        else {
                            throw new Af("AmazonAdoUtilsV2", "Getting Arn failed. The Arn format is incorrect. arns:" + text1);
                        }
                    }
                    return arns;
                }
            }
        }
        /// <summary>
        /// Cognito credentials, using the same double-checked lock as eu but the "UNIX" expiry
        /// format. Results go only to the connection, and the exception is thrown when YF holds for
        /// b().
        /// </summary>
        private static void BH(tB connection) {
            bool flag = SRp.eM(connection, "UNIX");
            if (!flag) {
                bool flag1 = false;
                try {
                    Monitor.Enter(SRp.credentialsLock, ref flag1);
                    flag = SRp.eM(connection, "UNIX");
                    if (!flag) {
                        SRh sRH = new SRh(connection);
                        sRH.S();
                        flag = pO.YF(sRH.b());
                        if (!flag) {
                            connection.sX("_accesskey", sRH.C());
                            connection.sX("_secretkey", sRH.R());
                            connection.sX("_sessiontoken", sRH.b());
                            connection.sX("_expires", sRH.p());
                        }
                        else {
                            object[] objArray = new object[0];
                            throw SRl.m("500", SRl.G("Unable to retrieve the temporary AWS credentials from AWS Cognito.", objArray), new object[0]);
                        }
                    }
                }
                finally {
                    bool flag2 = !flag1;
                    if (!flag2) {
                        Monitor.Exit(SRp.credentialsLock);
                    }
                }
            }
        }
    }
}
namespace rxo220u {
    /// <summary>
    /// Static strings: u holds the error code path, n the error message path, and G and P a
    /// namespace declaration with and without the amz prefix.
    /// </summary>
    internal class SRd {
        public static string[] u;
        public static string[] n;
        public static string G;
        public static string P;
        static SRd() {
            string[] str = new string[] { "/ErrorResponse/Error/Code" };
            SRd.u = str;
            SRd.n = new string[] { "/ErrorResponse/Error/Message" };
            SRd.G = "<ns prefix='amz' name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
            SRd.P = "<ns name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
        }
        /// <summary>
        /// The private constructor stops instances being created from outside the class.
        /// </summary>
        private SRd() {
        }
    }
}
