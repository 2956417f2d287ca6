/*
 * DispatchOperation runs a stored procedure call. It settles the operation name, falling back to
 * one that StateHelper.i derives from l, and the constraint type, falling back to
 * ArchiveProcedureCatalog. It passes both to I.p, then compares the name against a fixed list and
 * hands the request and dhg to exactly one operation through request.Ij. The OAuth operations
 * choose between two implementations by UsesOAuth. A name that matches nothing returns without
 * calling Ij. GetEmptyString returns "".
 */
using JiraConnector;


namespace JiraConnector
{
    /// <summary>
    /// Routes stored procedure calls to the operations that carry them out.
    /// </summary>
    internal class OperationDispatcher : JiraTableBase, ExecutableOperation
    {

        /// <summary>
        /// Selects the operation for the requested stored procedure and runs it.
        /// </summary>
        /// <param name="request">The request.</param>
        public void DispatchOperation(OperationRequest request)
        {
            // The connection settings are applied before dhg receives any entries or the name is
            // resolved.
            ApplyConnectionSettings(request);
            dhg.Iz("IsStoredProcedure", "true");
            string operationName = request.NT("operationName");
            // The fallback applies only when the request has no name, base.l is non-null and l.t()
            // returns true; the derived name is also written to dhg.
            if ((base.l != null && base.l.t()) && ConnectionStringParser.Kp(operationName))
            {
                operationName = StateHelper.i(base.l);
                dhg.Iz("operationName", operationName);
            }
            string constraintType = request.NT("constraintType");
            if (ConnectionStringParser.Kp(constraintType))
            {
                // An explicit constraintType in the request takes precedence over the catalog
                // lookup.
                constraintType = ArchiveProcedureCatalog.GetOperation(operationName);
            }
            I.p(constraintType, operationName);
            // Each branch returns right after dispatching, so at most one operation runs per call.
            if (ConnectionStringParser.tQ(operationName, "ChangeIssueStatus"))
            {
                request.Ij(new TransitionIssue(), dhg);
                return;
            }
            if (ConnectionStringParser.tQ(operationName, "GetOAuthAccessToken"))
            {
                // UsesOAuth selects CloudOAuth2Authorizer; otherwise OAuth1Helper runs.
                if (UsesOAuth)
                {
                    request.Ij(new CloudOAuth2Authorizer(), dhg);
                    return;
                }
                request.Ij(new OAuth1Helper(), dhg);
                return;
            }
            else
            {
                if (ConnectionStringParser.tQ(operationName, "GetOAuthAuthorizationURL"))
                {
                    if (UsesOAuth)
                    {
                        // The audience entry is added only for cloud instances, while "consent" is
                        // added for every UsesOAuth request.
                        if (IsCloudInstance)
                        {
                            dhg.Iz("param:audience", "api.atlassian.com");
                        }
                        dhg.Iz("param:prompt", "consent");
                        request.Ij(new nrL(), dhg);
                        return;
                    }
                    request.Ij(new OAuth1Authorizer(), dhg);
                    return;
                }
                else
                {
                    if (ConnectionStringParser.tQ(operationName, "RefreshOAuthAccessToken"))
                    {
                        if (UsesOAuth)
                        {
                            // The token refresh uses nrc under UsesOAuth and
                            // OAuth2RefreshAuthorizer otherwise.
                            request.Ij(new nrc(), dhg);
                            return;
                        }
                        request.Ij(new OAuth2RefreshAuthorizer(), dhg);
                        return;
                    }
                    else
                    {
                        if (ConnectionStringParser.tQ(operationName, "DownloadAttachment"))
                        {
                            // Both attachment transfers pass null for "errormessageencoding"
                            // before dispatching.
                            dhg.Iz("errormessageencoding", null);
                            request.Ij(new DownloadAttachment(), dhg);
                            return;
                        }
                        if (ConnectionStringParser.tQ(operationName, "UploadAttachment"))
                        {
                            dhg.Iz("errormessageencoding", null);
                            request.Ij(new AttachmentUploadOperation(), dhg);
                            return;
                        }
                        if (ConnectionStringParser.tQ(operationName, "CreateCustomField"))
                        {
                            request.Ij(new CreateCustomField(), dhg);
                            return;
                        }
                        if (ConnectionStringParser.tQ(operationName, "SelectTimeTrackingProvider"))
                        {
                            request.Ij(new SetTimeTrackingProvider(), dhg);
                            return;
                        }
                        if (ConnectionStringParser.tQ(operationName, "SetTimeTrackingSettings"))
                        {
                            request.Ij(new SetTimeTrackingOptions(), dhg);
                            return;
                        }
                        if (ConnectionStringParser.tQ(operationName, "GetTimeTrackingSettings"))
                        {
                            request.Ij(new GetTimeTrackingOptions(), dhg);
                            return;
                        }
                        if (ConnectionStringParser.tQ(operationName, "AssignPermissionScheme"))
                        {
                            request.Ij(new SetProjectPermissionScheme(), dhg);
                            return;
                        }
                        // ArchiveIssues and UnarchiveIssues share one operation, while
                        // ArchiveIssuesJQL uses a separate one.
                        if (ConnectionStringParser.Un(new string[]
                        {
                        "UnarchiveIssues",
                        "ArchiveIssues"
                        }, operationName, true))
                        {
                            request.Ij(new IssueArchiveOperation2(), dhg);
                            return;
                        }
                        if (ConnectionStringParser.tQ(operationName, "ArchiveIssuesJQL"))
                        {
                            request.Ij(new IssueArchiveOperation(), dhg);
                            return;
                        }
                        if (ConnectionStringParser.tQ(operationName, "CreateArchivedIssuesExport"))
                        {
                            request.Ij(new ExportArchivedIssues(), dhg);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always returns a new empty string and reads no state.
        /// </summary>
        public string GetEmptyString()
        {
            string d = "";
            return d;
        }
    }
}
