/*
 * Resolves AWS connection settings from a source LIA, or an nX wrapped in ggI, into a target OWV.
 * v copies named properties, taking values from a credentials-file profile found by F before the
 * source. It then follows one authentication path chosen by scheme value and provider kind:
 * instance or web-identity roles, SAML-style providers, Cognito, or plain keys. Fetched temporary
 * credentials are cached in the source under _accesskey, _secretkey, _sessiontoken and _expires,
 * and are reused until IsExpired reports them near expiry. m fetches role credentials for a result
 * row, and o gives a yes/no answer from scheme, provider kind, role ARN and MFA settings.
 */
using dds240O;

namespace dds240O
{
    internal class Oss
    {
        /// <summary>
        /// Each of these is copied under the same key. The profile value is used when it is not
        /// blank (jd.tP); otherwise the source value is used.
        /// </summary>
        private static string[] passThroughProperties = new string[]
        {
            "MfaSerialNumber",
            "MfaToken",
            "TemporaryTokenDuration",
            "AwsExternalId",
            "AWSWebIdentityToken",
            "PageSize",
            "Timeout",
            "Location",
            "hidingrequest",
            "hidingresponse"
        };

        /// <summary>
        /// Each name is first copied from the source's AWS-prefixed key, ignoring the profile. Only
        /// if the target is still blank is the plain key tried, profile first. For Region, this
        /// means AWSRegion wins over a profile or source Region.
        /// </summary>
        private static string[] connectionProperties = new string[]
        {
            "AccessKey",
            "SecretKey",
            "Region",
            "RoleARN",
            "PrincipalARN",
            "UseVirtualHosting"
        };

        /// <summary>
        /// One static lock is shared by every caller, so instance-role and Cognito refreshes on
        /// different threads run one at a time.
        /// </summary>
        private static object credentialsLock = new object();

        /// <summary>
        /// Q and l wrap the nX source in ggI. Q, like k, runs sL.C on b.jt() before copying, while
        /// l goes straight to v.
        /// </summary>
        public static void Q(OWV a, nX b)
        {
            Oss.k(a, new ggI(b));
        }

        public static void k(OWV a, LIA b)
        {
            sL.C(a, b.jt());
            Oss.v(a, b);
        }

        public static void l(OWV a, nX b)
        {
            Oss.v(a, new ggI(b));
        }

        /// <summary>
        /// Fills a from b in a fixed order: profile lookup, property copies, session name, one
        /// credential branch, ServerSideEncryption, and last the cached temporary keys. Those
        /// cached keys overwrite the AccessKey, SecretKey and SecurityToken written earlier unless
        /// UseOriginalCredentials is set.
        /// </summary>
        public static void v(OWV a, LIA b)
        {
            // text is the value b.rD returns for an empty key, and every scheme-name test below
            // compares against it with jd.We.
            string text = b.rD("");
            // f is null when no credentials-file path is found, and GetProperty and CopyProperty
            // then fall back to the source alone. A path that lacks the profile throws from F
            // instead.
            Oqm.vL f = Oss.F(b);

            foreach (string name in Oss.connectionProperties)
            {
                Oss.CopyProperty(b, null, a, "AWS" + name, name);
                if (jd.tP(a.WH(name)))
                {
                    Oss.CopyProperty(b, f, a, name, name);
                }
            }

            foreach (string name in Oss.passThroughProperties)
            {
                Oss.CopyProperty(b, f, a, name);
            }

            // _role_session_name is copied from the source only, never from the profile.
            bool hasSessionName = !jd.tP(b.rD("_role_session_name"));
            if (hasSessionName)
            {
                a.rV("_role_session_name", b.rD("_role_session_name"));
            }

            jd.Q(a, new string[0], new string[0], new string[] { "/json/__type" }, new string[] { "ExpiredTokenException" }, "CONTAINS");

            OeC h = Oem.B(b);
            // UseOriginalCredentials is read from the target a, not from b. When it is true, it
            // forces a fresh instance fetch and skips the final copy of cached keys.
            bool i = jd.Ws(a.WH("UseOriginalCredentials"), false);
            // The instance-role branch is taken for scheme AwsEC2Roles or a true UseEC2Roles flag
            // (profile first). The web-identity branch is taken for scheme AwsWebIdentity. Both
            // branches share the code below.
            bool p = jd.We(text, "AwsEC2Roles") || Oss.GetBoolProperty(b, f, "UseEC2Roles", false);
            bool r = jd.We(text, "AwsWebIdentity");

            bool flag8 = p || r;
            if (flag8)
            {
                bool s = !jd.tP(b.rD("_sessiontoken"));
                // flag is true only when a cached _sessiontoken exists and UseOriginalCredentials
                // is false. In that case nothing is fetched here, and the cached keys reach a
                // through the final block.
                bool flag = i ? false : s;
                if (!flag)
                {
                    a.rV("Ec2Credentials", "true");
                    bool t = p;
                    OqR k;
                    // Oqq serves the EC2-role case and Oed the web-identity case.
                    // FetchInstanceCredentials refreshes only when the cache is expired.
                    if (t)
                    {
                        k = new Oqq();
                    }
                    else
                    {
                        k = new Oed();
                    }
                    Oss.FetchInstanceCredentials(b, a, k);
                }
            }
            else
            {
                // These four OeC kinds are exactly the ones FetchSamlCredentials has a provider
                // for. Duration is written to a before the call, and a is passed on to that fetch.
                bool flag3 = h == OeC.C || h == OeC.B || h == OeC.t || h == OeC.n;
                if (flag3)
                {
                    bool hasDuration = !jd.tP(Oss.GetProperty(b, f, "TemporaryTokenDuration"));
                    if (hasDuration)
                    {
                        a.rV("Duration", Oss.GetProperty(b, f, "TemporaryTokenDuration"));
                    }
                    a.rV("TemporaryCredentials", "true");
                    Oss.FetchSamlCredentials(b, a);
                }
                else
                {
                    bool flag4 = jd.We(text, "AwsCognitoBasic") || jd.We(text, "AwsCognitoSrp");
                    if (flag4)
                    {
                        // FetchCognitoCredentials only refreshes the cache in the source. The keys
                        // reach a in the final block, which skips them when UseOriginalCredentials
                        // is true.
                        Oss.FetchCognitoCredentials(b);
                    }
                    else
                    {

                        // An AccessKey already in a wins. Otherwise the source user value is used,
                        // and if both are blank a connection exception is thrown. SecretKey
                        // follows the same rule with password.
                        bool flag6 = !jd.tP(a.WH("AccessKey")) || jd.tP(b.rD("user"));
                        if (!flag6)
                        {
                            a.rV("AccessKey", b.rD("user"));
                        }
                        else
                        {
                            bool flag7 = !jd.tP(a.WH("AccessKey"));
                            if (!flag7)
                            {
                                throw OqH.d("Connection Exception", "An Access Key must be specified.", new object[0]);
                            }
                        }
                        bool b2 = !jd.tP(a.WH("SecretKey")) || jd.tP(b.rD("password"));
                        if (!b2)
                        {
                            a.rV("SecretKey", b.rD("password"));
                        }
                        else
                        {
                            bool flag10 = !jd.tP(a.WH("SecretKey"));
                            if (!flag10)
                            {
                                throw OqH.d("Connection Exception", "A Secret Key must be specified.", new object[0]);
                            }
                        }
                        // A SecurityToken from profile or source, or else an AwsSessionToken,
                        // marks the credentials as temporary. The AwsSessionToken test reads the
                        // source, but the value written comes from GetProperty, so a profile value
                        // takes precedence.
                        bool flag12 = !jd.tP(Oss.GetProperty(b, f, "SecurityToken"));
                        if (flag12)
                        {
                            a.rV("SecurityToken", Oss.GetProperty(b, f, "SecurityToken"));
                            a.rV("TemporaryCredentials", "true");
                        }
                        else
                        {
                            bool flag13 = !jd.tP(b.rD("AwsSessionToken"));
                            if (flag13)
                            {
                                a.rV("SecurityToken", Oss.GetProperty(b, f, "AwsSessionToken"));
                                a.rV("TemporaryCredentials", "true");
                            }
                        }
                        // Two keys are renamed on the way: MfaSerialNumber becomes MfaSerial and
                        // TemporaryTokenDuration becomes Duration. MfaToken keeps its name.
                        bool flag15 = !jd.tP(Oss.GetProperty(b, f, "MfaSerialNumber"));
                        if (flag15)
                        {
                            a.rV("MfaSerial", Oss.GetProperty(b, f, "MfaSerialNumber"));
                        }
                        bool flag17 = !jd.tP(Oss.GetProperty(b, f, "MfaToken"));
                        if (flag17)
                        {
                            a.rV("MfaToken", Oss.GetProperty(b, f, "MfaToken"));
                        }
                        bool flag19 = !jd.tP(Oss.GetProperty(b, f, "TemporaryTokenDuration"));
                        if (flag19)
                        {
                            a.rV("Duration", Oss.GetProperty(b, f, "TemporaryTokenDuration"));
                        }
                    }
                }
            }
            // ServerSideEncryption is taken from the source only, whatever credential branch ran.
            bool s2 = !jd.tP(b.rD("ServerSideEncryption"));
            if (s2)
            {
                a.rV("ServerSideEncryption", b.rD("ServerSideEncryption"));
            }
            // Cached temporary keys win over configured ones. After any fetch above, these writes
            // replace the AccessKey, SecretKey and SecurityToken set earlier.
            bool flag21 = !i;
            if (flag21)
            {
                bool flag25 = !jd.tP(b.rD("_accesskey"));
                if (flag25)
                {
                    a.rV("AccessKey", b.rD("_accesskey"));
                }
                bool flag27 = !jd.tP(b.rD("_secretkey"));
                if (flag27)
                {
                    a.rV("SecretKey", b.rD("_secretkey"));
                }
                bool flag29 = !jd.tP(b.rD("_sessiontoken"));
                if (flag29)
                {
                    a.rV("SecurityToken", b.rD("_sessiontoken"));
                }
            }
        }

        /// <summary>
        /// Returns a profile section of a credentials file, or null when no path is found. An
        /// explicit AWSCredentialsFile path is used as given. A default path is derived only when
        /// none is given and the scheme value matches AWSCredentialsFile. The profile name falls
        /// back to default, and a file without that profile throws kR.
        /// </summary>
        public static Oqm.vL F(LIA a)
        {
            string text = a.rD("AWSCredentialsFile");
            string text2 = a.rD("");

            bool i = !jd.tP(text) || !jd.We(text2, "AWSCredentialsFile");
            if (!i)
            {
                text = System.IO.Directory.GetParent(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)).FullName;
                bool p = System.Environment.OSVersion.Version.Major < 6;
                if (!p)
                {
                    text = System.IO.Directory.GetParent(text).ToString();
                }
                bool r = jd.tP(text);
                if (!r)
                {
                    // Any "/" in the path selects forward slashes; otherwise backslashes are used.
                    // A separator is added only when the path does not already end with one.
                    bool s = text.IndexOf("/") > -1;
                    if (s)
                    {
                        text = text + (text.EndsWith("/") ? "" : "/") + ".aws/credentials";
                    }
                    else
                    {
                        text = text + (text.EndsWith("\\") ? "" : "\\") + ".aws\\credentials";
                    }
                }
            }
            bool flag = jd.tP(text);
            Oqm.vL result;
            if (flag)
            {
                result = null;
            }
            else
            {
                string text3 = jd.WL(a.rD("AWSCredentialsFileProfile"), "default");
                Oqm oqm = new Oqm(text);
                bool j = !oqm.l().ContainsKey(text3);
                if (!j)
                {
                    result = oqm.l().T(text3);
                }
                else
                {
                    throw new kR("AmazonadoUtilsV2", "Couldn't find any configurations for profile [" + text3 + "].");
                }
            }
            return result;
        }

        /// <summary>
        /// The profile wins whenever its value is not null, even if blank, whereas CopyProperty
        /// skips blank profile values.
        /// </summary>
        private static string GetProperty(LIA a, Oqm.vL b, string c)
        {
            bool flag = b != null && b.w(c) != null;
            string result;
            if (flag)
            {
                result = b.w(c);
            }
            else
            {
                result = a.rD(c);
            }
            return result;
        }

        /// <summary>
        /// Uses the same precedence as GetProperty. A non-null profile value is parsed with jd.Ws
        /// and default e; otherwise the source's Oz lookup with default e is used.
        /// </summary>
        private static bool GetBoolProperty(LIA a, Oqm.vL b, string c, bool e)
        {
            bool flag = b != null && b.w(c) != null;
            bool result;
            if (flag)
            {
                result = jd.Ws(b.w(c), e);
            }
            else
            {
                result = a.Oz(c, e);
            }
            return result;
        }

        private static void CopyProperty(LIA a, Oqm.vL b, OWV c, string e)
        {
            Oss.CopyProperty(a, b, c, e, e);
        }

        /// <summary>
        /// Reads key e and writes key f. The profile value wins when not blank, then the source
        /// value. When both are blank nothing is written, so any existing value in c stays.
        /// </summary>
        private static void CopyProperty(LIA a, Oqm.vL b, OWV c, string e, string f)
        {
            bool flag = b != null && !jd.tP(b.w(e));
            if (flag)
            {
                c.rV(f, b.w(e));
            }
            else
            {
                bool flag2 = !jd.tP(a.rD(e));
                if (flag2)
                {
                    c.rV(f, a.rD(e));
                }
            }
        }

        /// <summary>
        /// Uses a double-checked refresh: the expiry test runs once without the lock and again
        /// inside it. A thread that waited while another refreshed therefore finds the cache valid
        /// and does not fetch again. The fetched set is cached in a only when its session token is
        /// not blank; otherwise a 500 exception is thrown.
        /// </summary>
        private static void FetchInstanceCredentials(LIA a, OWV b, OqR c)
        {
            bool expired = Oss.J(a);
            if (expired)
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(Oss.credentialsLock, ref lockTaken);
                    expired = Oss.J(a);
                    if (expired)
                    {
                        // The value under the empty key is saved before c.jj and written back
                        // afterwards when it was not blank. usehttpkeepalive is left at false in
                        // b.
                        string text = b.WH("");
                        b.rV("usehttpkeepalive", "false");
                        c.jj(a.jt(), b);
                        bool flag5 = jd.tP(text);
                        if (!flag5)
                        {
                            b.rV("", text);
                        }
                        bool flag6 = jd.tP(c.T());
                        if (!flag6)
                        {
                            a.Lp("_accesskey", c.v());
                            a.Lp("_secretkey", c.d());
                            a.Lp("_sessiontoken", c.T());
                            a.Lp("_expires", c.F());
                        }
                        else
                        {
                            throw OqH.d("500", OqH.d("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(Oss.credentialsLock);
                    }
                }
            }
            // These copies run even when no refresh was needed, so b always receives the currently
            // cached keys.
            b.rV("AccessKey", a.rD("_accesskey"));
            b.rV("SecretKey", a.rD("_secretkey"));
            b.rV("SecurityToken", a.rD("_sessiontoken"));
        }

        public static bool B(nX a)
        {
            bool result = Oss.o(new ggI(a));
            return result;
        }

        /// <summary>
        /// Returns false for the awsokta and awsadfs schemes, which are matched after lower-casing.
        /// It also returns false when Oem.B gives any kind other than OeC.l. A kR from Oem.B or
        /// from loading the profile is ignored, and the checks continue.
        /// </summary>
        public static bool o(LIA a)
        {
            string text = jd.WL(a.rD(""), "").ToLower();
            bool flag = jd.Z(new string[]
            {
                "awsokta",
                "awsadfs"
            }, text, true);
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                try
                {
                    OeC h = Oem.B(a);
                    bool flag2 = h != OeC.l;
                    if (flag2)
                    {
                        result = false;
                        return result;
                    }
                }
                catch (kR)
                {
                }
                Oqm.vL vL = null;
                try
                {
                    vL = Oss.F(a);
                }
                catch (kR)
                {
                }
                // The role ARN is AWSRoleARN from the profile or source, else the source RoleARN.
                // With a role, false is returned for scheme awsrootkeys, or for AwsWebIdentity
                // with a web-identity token present. Without a role, false is returned for scheme
                // TemporaryCredentials.
                string text2 = jd.WL(Oss.GetProperty(a, vL, "AWSRoleARN"), a.rD("RoleARN"));
                bool flag3 = !jd.tP(text2);
                if (flag3)
                {
                    bool flag4 = !jd.We("awsrootkeys", text) && (!jd.We("AwsWebIdentity", text) || jd.tP(a.rD("AWSWebIdentityToken")));
                    if (!flag4)
                    {
                        result = false;
                        return result;
                    }
                }
                else
                {
                    bool flag5 = !jd.We("TemporaryCredentials", text);
                    if (!flag5)
                    {
                        result = false;
                        return result;
                    }
                }
                // When both MfaSerialNumber and MfaToken are set, the result is true; otherwise it
                // is whether a role ARN was found. For example, no role and no MFA gives false,
                // while a role without MFA gives true.
                bool flag6 = jd.tP(a.rD("MfaSerialNumber")) || jd.tP(a.rD("MfaToken"));
                if (!flag6)
                {
                    result = true;
                }
                else
                {
                    result = flag3;
                }
            }
            return result;
        }

        public static void Y(OOg a, nX b, OWV c)
        {
            Oss.n(a, new ggI(b), c);
        }

        public static void n(OOg a, LIA b, OWV c)
        {
            Oss.m(a, b, c, true);
        }

        /// <summary>
        /// Fetches temporary credentials into a new row from a.er(), seeded from c. The role ARN
        /// from c (RoleARN, then AWSRoleARN) is preferred over the source's, and a non-blank ARN
        /// selects Oeg while a blank one selects OeW. Results are cached in b and written to
        /// a.eM(). a.ej() is called only when e is true, which n always passes.
        /// </summary>
        public static void m(OOg a, LIA b, OWV c, bool e)
        {
            OWV oWV = a.er();
            jd.EE(c, oWV, false);
            string text = jd.WL(oWV.WH("RoleARN"), oWV.WH("AWSRoleARN"));
            string text2 = jd.WL(b.rD("RoleARN"), b.rD("AWSRoleARN"));
            // STSEndpointOverride stays null unless set in b, and a non-null value goes through
            // NormalizeEndpoint with an empty prefix. The key is written to the row either way.
            string text3 = jd.WL(b.rD("STSEndpointOverride"), null);

            bool flag = text3 != null;
            if (flag)
            {
                text3 = Oss.NormalizeEndpoint(text3, "");
            }
            string text4 = jd.WL(text, text2);
            oWV.rV("RoleARN", text4);
            oWV.rV("TemporaryCredentials", "true");
            oWV.rV("STSEndpointOverride", text3);
            bool flag2 = jd.tP(text4);
            OqR oqR;
            if (!flag2)
            {
                oqR = new Oeg();
            }
            else
            {
                oqR = new OeW();
            }
            oqR.jj(b.jt(), oWV);
            string text5 = oqR.v();
            string text6 = oqR.d();
            string text7 = oqR.T();
            string text8 = oqR.F();
            // The exception fires only when all four returned values are blank. Any one being
            // present lets a partial set through to the cache.
            bool flag3 = !jd.tP(text5) || !jd.tP(text6) || !jd.tP(text7) || !jd.tP(text8);
            if (!flag3)
            {
                throw OqH.d("500", "Unable to retrieve temporary credentials with Role: [{0}].", new object[]
                {
                    text4
                });
            }
            b.Lp("_accesskey", text5);
            b.Lp("_secretkey", text6);
            b.Lp("_sessiontoken", text7);
            b.Lp("_expires", text8);
            bool flag4 = jd.tP(text8);
            if (!flag4)
            {
                // credentialsexpiresin is expiry minus now, in whatever unit PQ returns. It is
                // omitted when no expiry came back.
                long expiresAt = kU.a(text8, "").PQ();
                long now = kU.P().PQ();
                a.eM().rV("credentialsexpiresin", string.Concat(expiresAt - now));
            }
            a.eM().rV("credentialstoken", jd.Uv("_accesskey={0};_secretkey={1};_sessiontoken={2};_expires={3}", new string[]
            {
                text5,
                text6,
                text7,
                text8
            }));
            bool flag5 = e;
            if (flag5)
            {
                a.ej();
            }
        }

        /// <summary>
        /// When parsing a as a jg gives a non-blank T(), a is returned unchanged. Otherwise b is
        /// put in front, with "://" inserted when jd.P(b, "://", false) is false, and the k() form
        /// of the new jg is returned. A UriFormatException is rethrown as OOH.
        /// </summary>
        private static string NormalizeEndpoint(string a, string b)
        {
            string result;
            try
            {
                jg jg = new jg(a);
                bool flag = jd.tP(jg.T());
                if (!flag)
                {
                    result = a;
                    return result;
                }
                bool flag2 = !jd.P(b, "://", false);
                if (flag2)
                {
                    result = new jg(b + "://" + a).k();
                    return result;
                }
                result = new jg(b + a).k();
            }
            catch (System.UriFormatException ex)
            {
                throw new OOH(jd.wi(ex));
            }
            return result;
        }

        /// <summary>
        /// Refreshes the cache when J reports it expired. The OeC kind picks how the SAML response
        /// is obtained, and for OeC.t the response is the Token or OAuthAccessToken that Ong.g
        /// leaves in b. A blank response throws a 500 naming the provider via Oem.x. Either way,
        /// the cached keys are copied into b at the end.
        /// </summary>
        private static void FetchSamlCredentials(LIA a, OWV b)
        {
            bool flag = Oss.J(a);
            kX kX = a.jt().LX();
            if (flag)
            {
                Oem.s(a, b);
                OeC h = Oem.B(a);
                string text = null;
                bool flag3 = h == OeC.C;
                if (flag3)
                {
                    text = new Oej(a).eb(null);
                }
                else
                {
                    bool flag4 = h == OeC.B;
                    if (flag4)
                    {
                        text = new Oek(a, "urn:amazon:webservices").eb(null);
                    }
                    else
                    {
                        bool flag5 = h == OeC.t;
                        if (flag5)
                        {
                            Ong.g(a, b, null, null);
                            text = jd.WL(b.WH("Token"), b.WH("OAuthAccessToken"));
                        }
                        else
                        {
                            bool flag6 = h == OeC.n;
                            if (flag6)
                            {
                                text = new OeX(a, a.rD("SSOExchangeUrl")).eb(null);
                            }
                        }
                    }
                }
                bool flag7 = !jd.tP(text);
                if (flag7)
                {
                    b.rV("", text);
                    // Role and principal ARNs are taken from the response only when either one is
                    // missing in b. The response goes through jd.rK first and must yield exactly
                    // one pair, so zero pairs and several pairs end in the same kR.
                    bool bothSet = !jd.tP(b.WH("RoleARN")) && !jd.tP(b.WH("PrincipalARN"));
                    if (!bothSet)
                    {
                        bool flag10 = kX != null;
                        if (flag10)
                        {
                            kX.j(5, FR.P, "The AWSPrincipalARN or AWSRoleARN connection property is empty. Trying to extract them from the SAML response.", new object[0]);
                        }

                        string text2 = jd.rK(text);

                        Okm<string[]> buffer = Oss.ExtractRoleArns(text2);
                        bool flag11 = buffer.F() == 1;
                        if (flag11)
                        {
                            b.rV("RoleARN", buffer.R(0)[0]);
                            b.rV("PrincipalARN", buffer.R(0)[1]);
                        }
                        else
                        {
                            bool flag13 = kX != null;
                            if (flag13)
                            {
                                kX.j(5, FR.P, "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.", new object[0]);
                            }
                            throw new kR("AmazonAdoUtilsV2", "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
                        }

                    }
                    // UseLakeFormation selects Oqe over OeO. The cache is filled only when the
                    // returned session token is not blank.
                    bool useLakeFormation = a.Oz("UseLakeFormation", false);
                    OqR oqR;
                    if (useLakeFormation)
                    {
                        oqR = new Oqe();
                    }
                    else
                    {
                        oqR = new OeO();
                    }
                    oqR.jj(a.jt(), b);
                    bool flag8 = jd.tP(oqR.T());
                    if (!flag8)
                    {
                        a.Lp("_accesskey", oqR.v());
                        a.Lp("_secretkey", oqR.d());
                        a.Lp("_sessiontoken", oqR.T());
                        a.Lp("_expires", oqR.F());
                    }
                    else
                    {
                        throw OqH.d("500", OqH.d("Unable to retrieve temporary credentials with Role: [{0}].", new object[0]), new object[]
                        {
                            b.WH("RoleARN")
                        });
                    }
                }
                else
                {
                    throw OqH.d("500", OqH.d("Unable to retrieve the SAML response from the {0} identity provider.", new object[0]), new object[]
                    {
                        Oem.x(h)
                    });
                }
            }
            b.rV("AccessKey", a.rD("_accesskey"));
            b.rV("SecretKey", a.rD("_secretkey"));
            b.rV("SecurityToken", a.rD("_sessiontoken"));
        }

        /// <summary>
        /// J parses _expires with a date-time pattern, whereas the Cognito path uses the UNIX
        /// format.
        /// </summary>
        public static bool J(LIA a)
        {
            bool result = Oss.IsExpired(a, "yyyy-MM-dd'T'HH:mm:ssZ");
            return result;
        }

        /// <summary>
        /// A missing _expires counts as expired, which forces a fetch the first time. Otherwise the
        /// cache is expired when fewer than 120 PQ units remain: a difference of 119 triggers a
        /// refresh and 120 does not.
        /// </summary>
        private static bool IsExpired(LIA a, string b)
        {
            bool result;

            bool hasExpiry = !jd.tP(a.rD("_expires"));
            if (!hasExpiry)
            {
                result = true;
            }
            else
            {
                kU expires = kU.a(a.rD("_expires"), b);
                kU now = kU.P();
                result = (expires.PQ() - now.PQ() < 120L);
            }
            return result;
        }

        /// <summary>
        /// Loads the SAML XML into an IVy reader and takes the root as samlp:Response, else
        /// saml2p:Response, throwing if neither is found. It finds the first AttributeStatement
        /// child with a Name attribute equal to the role attribute name. It then splits each of
        /// that child's values at the comma, and anything other than two parts throws.
        /// </summary>
        private static Okm<string[]> ExtractRoleArns(string a)
        {
            Okm<string[]> pairs = new Okm<string[]>();

            IVy reader = new IVy((IL)null);

            reader.E(a);
            string root = null;

            foreach (string candidate in new string[] { "/samlp:Response", "/saml2p:Response" })
            {
                if (reader.C(candidate))
                {
                    root = candidate;
                    break;
                }
            }

            if (jd.tP(root))
            {
                throw new kR("AmazonAdoUtilsV2", "Getting Arn is failed. The XPath is not found.");
            }

            reader.U(root + "/Assertion/AttributeStatement");
            int attributeCount = reader.C();
            bool found = false;
            int attributeIndex = 0;

            while (attributeIndex < attributeCount)
            {
                // Path indexes are one-based, so attributeIndex 0 addresses [1].
                reader.U(root + "/Assertion/AttributeStatement/[" + (attributeIndex + 1) + "]");
                int xmlAttributeCount = reader.d();
                for (int i = 0; i < xmlAttributeCount; i++)
                {
                    if (jd.We("Name", reader.m(i)) && jd.We("https://aws.amazon.com/SAML/Attributes/Role", reader.w(i)))
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
                attributeIndex++;
            }

            if (!found)
            {
                throw new kR("AmazonAdoUtilsV2", "Getting Arn failed. The Arn Attribute was not found.");
            }

            reader.U(root + "/Assertion/AttributeStatement/[" + (attributeIndex + 1) + "]");
            int valueCount = reader.C();

            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
            {
                reader.U(root + "/Assertion/AttributeStatement/[" + (attributeIndex + 1) + "]/[" + (valueIndex + 1) + "]");
                string arns = reader.l();
                string[] parts = jd.Is(arns, ",");
                if (parts == null || parts.Length != 2)
                {
                    throw new kR("AmazonAdoUtilsV2", "Getting Arn failed. The Arn format is incorrect. arns:" + arns);
                }
                // Each pair is stored role first, provider second. For saml-provider/P,role/R the
                // parts are swapped to role/R, saml-provider/P, and values matching neither order
                // are dropped without error.
                string[] pair = null;
                if (parts[0].Contains(":role") && parts[1].Contains(":saml-provider"))
                {
                    pair = parts;
                }
                else if (parts[1].Contains(":role") && parts[0].Contains(":saml-provider"))
                {
                    pair = new string[] { parts[1], parts[0] };
                }
                if (pair != null)
                {
                    pairs.Add(pair);
                }
            }
            return pairs;
        }

        /// <summary>
        /// Follows the same double-checked pattern as FetchInstanceCredentials, with expiry in UNIX
        /// format. It only fills the cache in a and writes no target, and a blank session token
        /// from OqU throws a 500.
        /// </summary>
        private static void FetchCognitoCredentials(LIA a)
        {
            bool expired = Oss.IsExpired(a, "UNIX");
            if (expired)
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(Oss.credentialsLock, ref lockTaken);
                    expired = Oss.IsExpired(a, "UNIX");
                    if (expired)
                    {
                        OqU q = new OqU(a);
                        q.C();
                        bool flag4 = jd.tP(q.h());
                        if (!flag4)
                        {
                            a.Lp("_accesskey", q.R());
                            a.Lp("_secretkey", q.U());
                            a.Lp("_sessiontoken", q.h());
                            a.Lp("_expires", q.v());
                        }
                        else
                        {
                            throw OqH.d("500", OqH.d("Unable to retrieve the temporary AWS credentials from AWS Cognito.", new object[0]), new object[0]);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(Oss.credentialsLock);
                    }
                }
            }
        }
    }
}
