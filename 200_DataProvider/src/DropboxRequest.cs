/*
 * DropboxRequest adapts QueryExecutor2 to the Dropbox API by setting headers and the content type,
 * choosing the response writer, and mapping error responses to exceptions. SetContentType reads
 * the impersonation, team-namespace and team-resource flags from the context. CreateWriter returns
 * a RawResponseWriter for link deletion, downloads and permanent deletes, and a JSON
 * TextWriteCommand for everything else. ThrowIfError inspects the response text before deferring
 * to the base class.
 */
using System;
using System.IO;

namespace DataProvider {
    class DropboxRequest : QueryExecutor2
    {
        public DropboxRequest() {}
        public DropboxRequest(RequestContext x) : base(x) {}

        public override void SetContentType()
        {
            // Impersonation headers are considered only when canImpersonate is set. In admin mode,
            // supportsAdminMode chooses Dropbox-API-Select-Admin over Dropbox-API-Select-User. In
            // user mode Select-User is always used. Every variant carries ImpersonateUserId.
            if (StringUtil.tX(Context.La("canImpersonate"), false))
            {
                if (StringUtil.tA(Context.OR().Lf("ImpersonateUserMode"), "admin"))
                {
                    if (StringUtil.tX(Context.La("supportsAdminMode"), false))
                    {
                        Settings.SetHeader("Dropbox-API-Select-Admin", Context.OR().Lf("ImpersonateUserId"));
                    }
                    else
                    {
                        Settings.SetHeader("Dropbox-API-Select-User", Context.OR().Lf("ImpersonateUserId"));
                    }
                }
                else if (StringUtil.tA(Context.OR().Lf("ImpersonateUserMode"), "user"))
                {
                    Settings.SetHeader("Dropbox-API-Select-User", Context.OR().Lf("ImpersonateUserId"));
                }
            }
            // Team namespace calls get an empty content type, and every other call is sent as
            // application/json.
            if (StringUtil.tX(Context.La("isTeamNamespaceCall"), false)) {
                Settings.SetContentType("");
            }
            else {
              Settings.SetContentType("application/json");
            }
            // The path root header is added only when supportsTeams and IncludeTeamResources are
            // both set and vO is false for TeamNamespaceID. For example, ID 12345 yields {".tag":
            // "namespace_id", "namespace_id": "12345"}.
            if (StringUtil.tX(Context.La("supportsTeams"), false) &&
                StringUtil.tX(Context.La("IncludeTeamResources"), false) &&
                !StringUtil.vO(Context.La("TeamNamespaceID"))) {
                Settings.SetHeader("Dropbox-API-Path-Root", "{\".tag\": \"namespace_id\", \"namespace_id\": \"" + Context.La("TeamNamespaceID") + "\"}");
            }
        }

       public override OutputWriter CreateWriter()
       {
            string operationName = Context.La("operationname");

            // Link deletion under the delete operation always uses the raw writer, whatever
            // the operation name.
            bool pass = StringUtil.tX(Context.La("isDeleteLinks"), false) && StringUtil.tA(Context.La("_op"), "dropboxadoDelete");
            // Apart from link deletion, the raw writer needs three things: an operation name, a
            // call that is not a team namespace call, and a name of downloadfile or
            // deletepermanently. A downloadfile call marked isTeamNamespaceCall therefore falls
            // through to the JSON writer.
            if (pass || !StringUtil.vO(operationName) && !StringUtil.tX(Context.La("isTeamNamespaceCall"), false)
                && (StringUtil.tA(operationName, "downloadfile") || StringUtil.tA(operationName, "deletepermanently")))
            {
                return new RawResponseWriter(Context);
            }
            else
            {
                // The JSON writer maps /json/cursor to rows@next and /json/has_more to hasMore. It
                // receives the array columns from BuildArrayColumns before BeginWrite is called.
                TextWriteCommand jsParse = new TextWriteCommand(Context, false);
                jsParse.ElementMap.U("/json/cursor", "rows@next");
                jsParse.ElementMap.U("/json/has_more", "hasMore");
                jsParse.Writer.m("application/json");
                jsParse.Writer.qe(BuildArrayColumns());
                jsParse.BeginWrite();
                return jsParse;
            }
       }

       /// <summary>
       /// Pairs the two link_permissions array paths with the column names used for them, and gives
       /// the result to the JSON writer.
       /// </summary>
       private CookieJar BuildArrayColumns()
       {            
            CookieJar tableCols = new CookieJar();
            tableCols.U("/json/links/link_permissions/visibility_policies", "links_link_permissions_visibility_policies");
            tableCols.U("/json/links/link_permissions/audience_options", "links_link_permissions_audience_options");
            return tableCols;
        }


		public override void ThrowIfError(Exception exception)
        {
            // The checks run only when an exception was passed. When none of them throws,
            // base.ThrowIfError receives the same exception, null included. The not_found and
            // invalid_file check comes first, so a 400 response with that text gets the message
            // naming the operation, for example "The resource you tried to getfile was not found".
            if (exception != null) {
            string message = GetResponseText();
            if (message.Contains("not_found") || message.Contains("invalid_file"))
            {
                throw new HttpStatusException("The resource you tried to " + Context.La("operationname") + " was not found");
            }

            if (message.Contains("did not match pattern"))
            {
                throw new HttpStatusException(message);
            }

			// Responses that mention Dropbox Business, and any other 400 response, go through
			// ErrorFactory4 with the status code as text, for example "400", as the error code.
			if (message.Contains("Dropbox Business"))
			{
				throw ErrorFactory4.CreateError(Sender.GetStatusCode() + "", message);
			}

			if (Sender.GetStatusCode() == 400)
			{
				throw ErrorFactory4.CreateError(Sender.GetStatusCode() + "", message);
			}
            }
            base.ThrowIfError(exception);
        }
    }
}
