/*
 * Changes the role of one existing ACL entry. Execute takes the entry's edit URL as aclid and
 * fetches the ACL feed it belongs to. It finds the entry whose edit link equals aclid, reads its
 * current role and scope, and replaces the role if a new one is given. The rebuilt entry is sent
 * back to aclid with protocol version 3.0, and fields of the returned entry become outputs only
 * when the response root is an entry.
 */
using System;

namespace QueryEngine
{
    internal class UpdateAclCommand : DocsCommandBase, ICommand
    {
        public void Execute(RequestContext2 callbackObject)
        {
            string accessToken;
            string aclId;
            string feedUrl;
            string result;
            int errCode;
            string scopeValue;
            string scopeType;
            string role;
            string scope;
            FeedReader aStreamReader;
            string elementPath;
            int maxDataRead;
            string newRole;
            string postData;
            if (StringUtil.IsAppEngine())
            {
                StringUtil.CheckPlatformSupport(callbackObject, null);
            }
            this.settings = callbackObject;
            accessToken = this.AuthorizeService(callbackObject, DocsCommandBase.ServiceName);
            aclId = callbackObject.GetInput("aclid");
            if (StringUtil.IsNullOrEmpty(aclId))
            {
                throw GoogleErrorMessages.CreateError("DocsACLUpdateException", "The ACL Id must be specified.", new object[0]);
            }
            feedUrl = aclId.Substring(0, aclId.LastIndexOf("/"));
            result = "";
            try
            {
                result = this.SendRequestWithVersion(GoogleServiceClient.GetVerb, null, accessToken, feedUrl, "3.0");
            }
            catch (SinkException ex)
            {
                if (!StringUtil.IsNullOrEmpty(result))
                {
                    throw new TimeParseException(result);
                }
                throw new TimeParseException(ex);
            }
            scopeValue = "";
            scope = "";
            scopeType = "";
            aStreamReader = new FeedReader(callbackObject, result);
            elementPath = "/feed/entry";
            // errCode holds the number of entries and maxDataRead is the 1-based index. The match
            // against the edit href is exact and case-sensitive, and the loop stops at the first
            // match.
            errCode = aStreamReader.Count(elementPath);
            for (maxDataRead = 1; maxDataRead <= errCode; maxDataRead++)
            {
                if (!aclId.Equals(
                    aStreamReader.GetValue(elementPath + "[" + maxDataRead + "]/link[@rel='edit']", "href")))
                {
                    continue;
                }
                // scopeValue holds the entry's current role value, which is kept when no new role
                // is given.
                scopeValue = aStreamReader.GetValue(elementPath + "[" + maxDataRead + "]/gAcl:role", "value");
                scope = aStreamReader.GetValue(elementPath + "[" + maxDataRead + "]/gAcl:scope", "value");
                scopeType = aStreamReader.GetValue(elementPath + "[" + maxDataRead + "]/gAcl:scope", "type");
                break;
            }
            // An empty scopeType means no entry matched, or the matched entry had no scope type.
            if (StringUtil.IsNullOrEmpty(scopeType))
            {
                throw GoogleErrorMessages.CreateError("DocsACLUpdateException",
                    "The specified Id of the ACL entry cannot be found.", new object[0]);
            }
            role = callbackObject.GetInput("role");
            // A new role must be owner, writer or reader in any letter case. It is lowercased when
            // the entry is built, so "Writer" is sent as writer.
            if (!StringUtil.IsNullOrEmpty(role))
            {
                if (!StringUtil.EqualsIgnoreCase(role, "owner") && !StringUtil.EqualsIgnoreCase(role, "writer")
                             && !StringUtil.EqualsIgnoreCase(role, "reader"))
                {
                    throw new TimeParseException("Role should be set one of these values: owner, writer or reader");
                }
                scopeValue = role;
            }
            // Role and scope type are lowercased, while the scope value keeps its original case.
            newRole = BuildAclEntry(scopeValue.ToLower(), scope, scopeType.ToLower());
            postData = newRole;
            feedUrl = aclId;
            result = "";
            try
            {
                result = this.SendRequestWithVersion(GoogleServiceClient.UpdateVerb, postData, accessToken, feedUrl, "3.0");
            }
            catch (SinkException ex2)
            {
                if (!StringUtil.IsNullOrEmpty(result))
                {
                    throw new TimeParseException(result);
                }
                throw new TimeParseException(ex2);
            }
            aStreamReader = new FeedReader(callbackObject, result);
            // A response whose root is not entry produces no outputs and no result, and raises no
            // error.
            if (aStreamReader.GetRootName().Equals("entry"))
            {
                callbackObject.SetOutput("aclid", aStreamReader.GetValue("/entry/link[@rel='edit']", "href"));
                callbackObject.SetOutput("updated", aStreamReader.GetValue("/entry/updated", null));
                callbackObject.SetOutput("title", aStreamReader.GetValue("/entry/title", null));
                callbackObject.SetOutput("role", aStreamReader.GetValue("/entry/gAcl:role", "value"));
                callbackObject.SetOutput("scope", aStreamReader.GetValue("/entry/gAcl:scope", "value"));
                callbackObject.SetOutput("type", aStreamReader.GetValue("/entry/gAcl:scope", "type"));
                callbackObject.SetOutput("success", "True");
                callbackObject.EmitResult(scope + " updated success", null);
            }
        }

        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string Description()
        {
            string description;
            description = "";
            return description;
        }
    }
}
