/*
 * Jira-specific REST request built on niV. It adds authentication choices, multipart uploads,
 * Accept-Language handling, rate-limit tracking and the mapping of HTTP failures to connector
 * errors. All settings are read from the operation request y. When an error follows a request sent
 * with a non-English Accept-Language, Ar stores the first error under OrigMessage and throws an
 * error whose message says it is retrying. On the next pass wT sees OrigMessage and adds no
 * language headers, and Ar falls back to the stored error if handling the new one fails.
 */
using System;

namespace JiraConnector
{
    internal class JiraRestRequest : niV
    {
        /// <summary>
        /// Set in sd from the useStrictFiltering input; when true, IsMissingKeyError never reports
        /// a missing key.
        /// </summary>
        private bool useStrictFiltering;
        /// <summary>
        /// Rate-limit delay: the X-Ratelimit-Reset time minus the current reading, plus 100. It
        /// stays -1 until that header arrives and is passed to ExceptionFactory.uD in HandleError.
        /// </summary>
        private int rateLimitDelay = -1;
        public JiraRestRequest() { }
        public JiraRestRequest(OperationRequest request) : base(request) { }

        public JiraRestRequest(OperationRequest request, niy reader) : base(request, reader) { }

        /// <summary>
        /// Reads GetAllRepeatElementTags (fallback true) and useStrictFiltering before base setup.
        /// The first is applied to the reader only when the reader is an nrx.
        /// </summary>
        public override void sd(string body, string url)
        {
            bool getAllTags = ConnectionStringParser.tA(y.NT("GetAllRepeatElementTags"), true);
            useStrictFiltering = ConnectionStringParser.tA(y.NT("useStrictFiltering"), false);
            bool flag = t is nrx;
            if (flag)
            {
                ((nrx)t).N.e(getAllTags);
            }
            base.sd(body, url);
        }

        /// <summary>
        /// Builds the OAuth 1.0 signature from the certificate store, type, password and subject
        /// inputs plus the token, then passes the values taken from e to OAuthFlow.G.
        /// </summary>
        private string CreateOAuthSignature(OperationRequest request)
        {
            IAssertionSettings settings = IAssertionSettings.VZ(request);
            settings.tc(1);
            settings.Wt(request.NT("CertificateStore"));
            settings.WV(request.NT("CertificateStoreType"));
            settings.WW(request.NT("CertificatePassword"));
            settings.WM(request.NT("CertificateSubject"));
            settings.L(request.NT("token"));
            return OAuthFlow.G(settings, ((nrk)e).G(), e.Xu());
        }

        /// <summary>
        /// Anonymous and SSO connections return without adding credentials here. OAuth 1.0 adds a
        /// signature only when the token passes Kp and never reaches base.ww. Every other scheme
        /// uses the base behaviour.
        /// </summary>
        public override void ww()
        {
            string authScheme = y.NT("");
            if (ConnectionStringParser.tQ(authScheme, "Anonymous"))
            {
                return;
            }
            bool useSso = ConnectionStringParser.tn(y.NT("usesso"), false);
            if (useSso)
            {
                return;
            }
            string text = y.NT("token");
            bool flag = ConnectionStringParser.tQ(y.NT("OAuthVersion"), "1.0");
            if (flag)
            {
                if (!ConnectionStringParser.Kp(text))
                {
                    e.jW(CreateOAuthSignature(y));
                }
                return;
            }
            base.ww();

        }

        /// <summary>
        /// After base setup, a multipart request gets the X-Atlassian-Token: nocheck header and one
        /// part named file. Content comes from ContentEncoded first, then FilePath, then the
        /// stream:content object. If none is present, the call throws an error naming FilePath and
        /// ContentEncoded.
        /// </summary>
        public override void As(string method)
        {
            base.As(method);
            nV builder = new nV();
            bool multipart = ConnectionStringParser.tn(y.NT("usemultipart"), false);
            if (multipart)
            {
                e.G("X-Atlassian-Token", "nocheck");
                string text = ConnectionStringParser.tE(y.NT("filename"), "");
                if (!ConnectionStringParser.Kp(y.NT("ContentEncoded")))
                {
                    byte[] value = ConnectionStringParser.Cx(y.NT("ContentEncoded"));
                    builder.U(value).J("file", text);
                }
                else
                {
                    if (!ConnectionStringParser.Kp(y.NT("FilePath")))
                    {
                        builder.p(y.NT("FilePath")).J("file", text);
                    }
                    else
                    {
                        if (y.Nz("stream:content") != null)
                        {
                            builder.W((IStreamWrapper)y.Nz("stream:content")).J("file", text);
                        }
                        else
                        {
                            throw JiraErrors.CreateError(0, "Column '{0}' or '{1}' is required.", new object[]
                            {
                                "FilePath",
                                "ContentEncoded"
                            });
                        }
                    }
                }
                builder.Q(e);
            }
        }

        /// <summary>
        /// Reader over the operation request y, configured through N, with this request registered
        /// through N.p and int.MaxValue passed to N.G.
        /// </summary>
        public override niy wA()
        {
            nrx reader = new nrx(this.y, false);
            reader.N.Y(gB.I);
            reader.N.o('_');
            reader.N.n("json");
            reader.N.p(this);
            reader.N.G(int.MaxValue);
            reader.wv();
            return reader;
        }

        /// <summary>
        /// Accept-Language and X-Force-Accept-Language are added only while no OrigMessage is
        /// stored, so the pass after a retry error goes out without them.
        /// </summary>
        public override void wT()
        {
            base.wT();
            bool flag = StateHelper.Pm(StateHelper.BL(this.y), "OrigMessage") == null;
            if (flag)
            {
                flag = !ConnectionStringParser.Kp(this.y.NT("acceptLanguage"));
                if (flag)
                {
                    this.e.G("Accept-Language", this.y.NT("AcceptLanguage"));
                    this.e.G("X-Force-Accept-Language", "true");
                }
            }
        }

        /// <summary>
        /// A null error is ignored. With OrigMessage stored, the new error is handled first; if
        /// that throws a BatchException that RethrowIfCritical lets through, the stored original is
        /// handled instead. With a non-English Accept-Language header, such a failure is saved as
        /// OrigMessage and replaced by the retry error. In every other case, including when
        /// HandleError returns without throwing, the error goes through HandleError once more at
        /// the end.
        /// </summary>
        public override void Ar(System.Exception error)
        {
            if (error == null)
            {
                return;
            }
            object original = StateHelper.Pm(StateHelper.BL(this.y), "OrigMessage");
            bool flag = original != null;
            if (flag)
            {
                try
                {
                    this.HandleError(error);
                }
                catch (BatchException ex)
                {
                    this.RethrowIfCritical(ex);
                    this.HandleError((System.Exception)original);
                }
            }
            else
            {
                flag = !ConnectionStringParser.Kp(this.e.je("Accept-Language")) && !this.IsEnglish(this.e.je("Accept-Language"));
                if (flag)
                {
                    try
                    {
                        this.HandleError(error);
                    }
                    catch (BatchException ex)
                    {
                        this.RethrowIfCritical(ex);
                        StateHelper.DD(StateHelper.BL(this.y), "OrigMessage", error);
                        throw ExceptionFactory.o(new ErrorEntry.ErrorEntryBuilder().WithSeverity(ErrorCode.Error).WithCode(0).WithResource(JiraErrors.Instance, "Retrying error as it is non english").GetEntry(), error);
                    }
                }
                this.HandleError(error);
            }

        }

        /// <summary>
        /// Checks in order. A 403 status throws a Forbidden error. Four board and sprint messages
        /// return silently. The gh.epic.error.not.found. text gives the Epic Link error. A 404 or
        /// missing-key message becomes "A row with that key was not found" unless IsStoredProcedure
        /// or IsTestConnection is set, while the IssueCustomFieldOptions 400 cases get it in every
        /// case. Messages without the edit or 401 texts are rethrown, and the rest become LDAP,
        /// OAuth 401 or general authorization errors.
        /// </summary>
        public void HandleError(System.Exception error)
        {
            if (error != null)
            {
                string text = ConnectionStringParser.Cr(ConnectionStringParser.rW(error));
                if (this.u.Y() == 403)
                {
                    throw JiraErrors.CreateException(error, 262146, "[403] Forbidden error. {0}", new object[]
                    {
                        text
                    });
                }
                bool flag = text.Contains("The board does not support sprints") || text.Contains("The board doesn't support sprints") || text.Contains("This board has no columns with a mapped status") || text.Contains("The board must be ordered by Rank in order to add a sprint");
                if (flag)
                {
                    return;
                }
                if (!ConnectionStringParser.tQ(text, "gh.epic.error.not.found."))
                {
                    // Requests on the IssueCustomFieldOptions table that fail with 400 because the
                    // field has no options or no global context count as not found.
                    bool flag2 = ConnectionStringParser.tQ(this.y.NT("tablename"), "IssueCustomFieldOptions") && this.u.Y() == 400 && (ConnectionStringParser.UD(text, "does not support options.", true) || ConnectionStringParser.UD(text, "Global context does not exist for the field", true));
                    if (!(((this.u.Y() != 404 && !this.IsMissingKeyError(text)) || ConnectionStringParser.tn(this.y.NT("IsStoredProcedure"), false) || ConnectionStringParser.tn(this.y.NT("IsTestConnection"), false)) && !flag2))
                    {
                        throw ExceptionFactory.B(new ErrorEntry.ErrorEntryBuilder().WithSeverity(ErrorCode.Error).WithCode(262146).WithResource(JiraErrors.Instance, "A row with that key was not found").GetEntry());
                    }
                    if (!text.Contains("You cannot edit") && !text.Contains("Unauthorized") && !text.Contains("HTTP protocol error. 401"))
                    {
                        // Errors for which ExceptionFactory.C holds receive the rate-limit delay
                        // through uD before being rethrown.
                        if (ExceptionFactory.C(error))
                        {
                            ExceptionFactory.uD((BatchException)error, this.rateLimitDelay);
                            throw (BatchException)error;
                        }
                        throw ExceptionFactory.m(error, ErrorCode.Error);
                    }
                    // LDAP connections have their stored Cookies set to null before the 262147
                    // error is thrown.
                    if (ConnectionStringParser.tn(this.y.NT("IsLDAP"), false))
                    {
                        StateHelper.DD(StateHelper.BN(this.y), "Cookies", null);
                        throw ExceptionFactory.Q(new ErrorEntry.ErrorEntryBuilder().WithSeverity(ErrorCode.Error).WithCode(262147).WithResource(JiraErrors.Instance, text).GetEntry(), error);
                    }
                    if (!ConnectionStringParser.tn(this.y.NT("IgnorePermissionsErrors"), false) && this.u.Y() == 401 && ConnectionStringParser.tQ(this.y.NT(""), "OAuth"))
                    {
                        throw ExceptionFactory.C(new ErrorEntry.ErrorEntryBuilder().WithSeverity(ErrorCode.Error).WithCode(262147).WithResource(JiraErrors.Instance, text).GetEntry(), error);
                    }
                    throw JiraErrors.CreateError(262147, "You are not authorized for this operation.", new object[0]);
                }
                else
                {
                    throw JiraErrors.CreateException(error, 262146, "The [Epic Link] must specify the Key column of an issue of type 'Epic'", new object[0]);
                }
            }
        }
        /// <summary>
        /// Rethrows any error for which ExceptionFactory.TT, Y or C holds; for any other error it
        /// returns, so Ar can fall back or retry.
        /// </summary>
        private void RethrowIfCritical(BatchException error)
        {
            bool flag = !ExceptionFactory.TT(error) && !ExceptionFactory.Y(error) && !ExceptionFactory.C(error);
            if (!flag)
            {
                throw error;
            }
        }
        /// <summary>
        /// The header value is parsed as a date, and the delay is that time minus DateFormatter.V()
        /// plus 100; a reset 2000 ahead gives 2100. A BatchException during parsing leaves the
        /// previous delay in place.
        /// </summary>
        public override void uE(string name, string value)
        {
            if (ConnectionStringParser.tQ(name, "X-Ratelimit-Reset"))
            {
                try
                {
                    long num = DateFormatter.D(value, false, true).bt();
                    long num2 = num - DateFormatter.V().bt();
                    this.rateLimitDelay = (int)num2 + 100;
                }
                catch (BatchException)
                {
                }
            }

        }
        /// <summary>
        /// Keeps only the first diagnostic. Nothing changes when dik is already set or the code is
        /// 0; otherwise the message becomes a 262149 error.
        /// </summary>
        public override void uu(int code, string message)
        {
            bool flag = this.dik != null || code == 0;
            if (!flag)
            {
                this.dik = new DiagnosticException(new ErrorEntry.ErrorEntryBuilder().WithSeverity(ErrorCode.Error).WithMessage(message).WithCode(262149).GetEntry()).WithContext(new niV.Yr());

            }

        }
        /// <summary>
        /// Message patterns treated as a missing key, which HandleError turns into a not-found
        /// error; strict filtering disables every pattern.
        /// </summary>
        private bool IsMissingKeyError(string message)
        {
            bool result = !this.useStrictFiltering && (message.Contains("does not exist for the field") || message.Contains("for field 'key' is invalid") || message.Contains("for field 'id' is invalid") || message.Contains("does not exist for field") || message.Contains("Issue does not exist or you do not have permission to see it") || (ConnectionStringParser.UD(message, "for field ", true) && ConnectionStringParser.UD(message, "is invalid", true)));
            return result;
        }

        /// <summary>
        /// Account header checks run at stage 1, after base processing. Their errors are stored in
        /// dik instead of being thrown here.
        /// </summary>
        public override void h(int stage)
        {
            base.h(stage);
            try
            {
                bool flag = stage == 1;
                if (flag)
                {
                    this.VerifyAccountHeaders();
                }
            }
            catch (BatchException ex)
            {
                this.dik = ex;
            }
        }
        /// <summary>
        /// Applies only to the PAT, Basic and APIToken schemes. It is skipped by
        /// __SkipAccountHeader, whose fallback is true when an HTTPTestFile is used without
        /// GenerateHTTPTestFile. An x-seraph-loginreason header with a value other than the three
        /// failure values ends the check. After that, PAT throws when x-ausername reports anonymous
        /// together with the reason and session conditions, and the other two schemes throw when
        /// x-aaccountid is absent.
        /// </summary>
        private void VerifyAccountHeaders()
        {
            bool usesTestFile = !ConnectionStringParser.Kp(this.y.NT("HTTPTestFile")) && ConnectionStringParser.Kp(this.y.NT("GenerateHTTPTestFile"));
            bool skip = ConnectionStringParser.tn(this.y.NT("__SkipAccountHeader"), usesTestFile);
            string authScheme = y.NT("");
            bool flag3 = ConnectionStringParser.tQ(authScheme, "PAT");
            bool flag = ConnectionStringParser.tQ(authScheme, "Basic");
            bool flag2 = ConnectionStringParser.tQ(authScheme, "APIToken");
            if ((!flag2 && !flag && !flag3) || skip)
            {
                return;
            }
            UserInputStore headers = this.u.C();
            string text = (string)headers.G("x-seraph-loginreason");
            if (text != null && !ConnectionStringParser.tQ(text, "AUTHENTICATION_DENIED") && !ConnectionStringParser.tQ(text, "AUTHENTICATED_FAILED") && !ConnectionStringParser.tQ(text, "AUTHORISATION_FAILED"))
            {
                return;
            }
            if (flag3)
            {
                string text2 = (string)headers.G("x-ausername");
                string text3 = (string)headers.G("x-asessionid");
                if (ConnectionStringParser.tQ(text2, "anonymous") && (!ConnectionStringParser.tQ(text, "OK") || text3 == null))
                {
                    throw JiraErrors.CreateError(0, "Current credentials might not be valid anymore but the current operation can be executed anonymously. Switch to AuthScheme=Anonymous or recheck the given credentials.", new object[0]);
                }
            }
            else
            {
                string text4 = (string)headers.G("x-aaccountid");
                bool flag4 = text4 == null;
                if (flag4)
                {
                    throw JiraErrors.CreateError(0, "Current credentials might not be valid anymore but the current operation can be executed anonymously. Switch to AuthScheme=Anonymous or recheck the given credentials.", new object[0]);
                }
            }
        }
        /// <summary>
        /// Exact Accept-Language values treated as English; Ar takes the retry path only for values
        /// outside this list.
        /// </summary>
        private bool IsEnglish(string language)
        {
            string[] array = new string[]
            {
                "en",
                "en-US",
                "en-GB",
                "en-CA",
                "en-AU",
                "en-NZ",
                "en-IE",
                "en-IN",
                "en-SG",
                "en-ZA"
            };
            return ConnectionStringParser.Un(array, language, true);
        }
    }
}
