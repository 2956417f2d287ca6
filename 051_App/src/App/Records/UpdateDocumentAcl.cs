/*
 * Changes the role of one ACL entry. It fetches the ACL feed computed from aclid and finds the
 * entry whose edit link equals aclid. It keeps that entry's scope value and type, replaces the
 * role only when a valid new one is given, and sends the rebuilt payload as an update to aclid.
 * Both requests, the read and the update, use version "3.0". Output columns are written only when
 * ext_xmldoc.i() on the update response equals "entry".
 */
namespace App.Records {
    using System;

    internal class UpdateDocumentAcl : DocsCommandBase, ICommandHandler {
        /// <summary>
        /// Update the role of an existing ACL entry.
        /// </summary>
        public void Execute(ICommandContext context) {
            #region initialize
            if (StringUtil.B ())
            {
                StringUtil.EQ (context, null);
            }

            this.f = context;

            // Authorization token
            string authToken = GetAuthToken(context, DocsCommandBase.Q);
            
            // ACL entry id
            string aclId = context.mg("aclid");
            
            // aclid is required because both the feed request and the update request are derived
            // from it.
            if (StringUtil.SM(aclId))
            {
                throw DocsErrorFactory.l ("DocsACLUpdateException", "The ACL Id must be specified.");
            }
            
            // ACL feed
            string aclFeed = TextHelper.K(aclId, 0, aclId.LastIndexOf("/"));
            
            // Retrieve ACL entry
            string aclResponse = "";
            try
            {
                // The feed is read from aclFeed, computed from aclid with 0 and the index of
                // aclid's last "/". A null payload is passed for this read.
                aclResponse = SendWithVersion (GoogleServiceBase.GetMethod, null, authToken, aclFeed, "3.0");
            }
            catch (CommandException ex)
            {

                if (StringUtil.SM(aclResponse))
                {
                    throw new DocsCommandException(ex);
                }
                throw new DocsCommandException(aclResponse);
            }
            #endregion

            #region find role, email and scope
            // Original role
            // Original email
            // Original scope

            string currentRole = "";
            string scopeValue = "";
            string scopeType = "";
            
            // XML response in string
            FeedReader ext_xmldoc = new FeedReader(context, aclResponse);
            
            // Node Path
            string entryPath = "/feed/entry";
            
            // No of nodes
            int entryCount = ext_xmldoc.M(entryPath);
            
            // Entries are scanned in order using 1-based positions. The first one whose edit href
            // equals aclid exactly, case-sensitive, supplies the role, scope value and scope type,
            // and the scan stops there.
            int index = 1;
            while (index <= entryCount)
            {
                if (aclId.Equals(ext_xmldoc.X(entryPath + "[" + index
                     + "]/link[@rel='edit']", "href")))
                {
                    currentRole = ext_xmldoc.X(entryPath + "[" + index
                    + "]/gAcl:role", "value");
                    scopeValue = ext_xmldoc.X(entryPath + "[" + index
                    + "]/gAcl:scope", "value");
                    scopeType = ext_xmldoc.X(entryPath + "[" + index
                    + "]/gAcl:scope", "type");
                    break;
                }
                else
                {
                    index++;
                }
            }

            // When no entry matches, scopeType keeps its initial value, and this check reports the
            // id as not found.
            if (StringUtil.SM(scopeType))
            {
                throw DocsErrorFactory.l ("DocsACLUpdateException", "The specified Id of the ACL entry cannot be found.");
            }

            // Validate the input 

            string role = context.mg("role"); // New role

            // Without a role input the entry keeps its current role.
            if (!StringUtil.SM(role))
            {
                // The new role is compared with owner, writer and reader through StringUtil.mK.
                // Any other value ends the command before the update is sent.
                if (!StringUtil.mK(role, "owner") &&
                !StringUtil.mK(role, "writer") && !StringUtil.mK(role, "reader"))
                {
                    {
                        throw new DocsCommandException("Role should be set one of these values: owner, writer or reader");
                    }
                }
                // An accepted input replaces the role read from the feed. It is lower-cased only
                // when the payload is built.
                currentRole = role;
            }
            #endregion

            // Role and scope type are lower-cased, and the scope value is passed as read. The
            // scope identity is carried over unchanged, so only the role can differ from the
            // stored entry.
            string payload = l(currentRole.ToLower(),
                       scopeValue, scopeType.ToLower());

            #region update module specific code

            // Update entry and return the result
            string editUrl = aclId;
            
            // XML response
            string updateResponse = "";
            try
            {
                // The update goes to aclId itself, the edit link matched above, not to the feed
                // URL.
                updateResponse = SendWithVersion(GoogleServiceBase.UpdateMethod, payload, authToken, editUrl, "3.0");
            }
            catch (CommandException ex)
            {

                if (StringUtil.SM(updateResponse))
                {
                    throw new DocsCommandException(ex);
                }
                throw new DocsCommandException(updateResponse);
            }

            // ext_xmldoc now holds the update response. When the "entry" check below fails, no
            // columns, no success flag and no Su call are written, and the method returns without
            // error.
            ext_xmldoc = new FeedReader(context, updateResponse);

            // "entry" child Node or not
            if (ext_xmldoc.i().Equals("entry"))
            {
                // Output columns
                // aclid = /entry/link[@rel='edit']@href
                // updated = /entry/updated
                // title = /entry/title
                // role = /entry/gAcl:role@value
                // scope = /entry/gAcl:scope@value
                // type = /entry/gAcl:scope@type
                context.SS("aclid", ext_xmldoc.X("/entry/link[@rel='edit']", "href"));
                context.SS("updated", ext_xmldoc.X("/entry/updated", null));
                context.SS("title", ext_xmldoc.X("/entry/title", null));
                context.SS("role", ext_xmldoc.X("/entry/gAcl:role", "value"));
                context.SS("scope", ext_xmldoc.X("/entry/gAcl:scope", "value"));
                context.SS("type", ext_xmldoc.X("/entry/gAcl:scope", "type"));
                context.SS("success", "True");
                // The message uses scopeValue from the matched entry, which the update never
                // changes.
                context.Su(scopeValue + " updated success", null);
            }

            #endregion
        }

        public string Description() {
            string description = "";
            return description;
        }
    
    }
}
