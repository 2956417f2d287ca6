/*
 * Fetches role definition bindings through a RoleQueryBuilder whose results go to a
 * ResultCollector. The request URL is either taken directly from "RoleDefinitionBindingsDeferred"
 * or built from "listname", "principalId" and an optional "itemid". Errors are collected during
 * the GET and thrown afterwards. WritePermissions flattens each PermissionCollection into outputs
 * and writes one row. It uses the context stored by Execute, so Execute has to run first.
 */
using System;

namespace AmazonS3Metadata
{
    internal class RoleBindingsAction : ActionBase, IOperation
    {
        private IActionContext context;

        public void Execute(IActionContext input)
        {
            context = input;
            // The collector is given this action, so WritePermissions can be reached from the
            // collected results.
            ResultCollector collector = new ResultCollector(this, false);
            RoleQueryBuilder builder = new RoleQueryBuilder(input, collector);
            builder.Reset();
            string url = input.GetInput("RoleDefinitionBindingsDeferred");
            // A non-empty deferred URL skips all validation below and is used exactly as given.
            if (ResponseDecoder.IsNullOrEmpty(url))
            {
                string listName = input.GetInput("listname");
                string itemId = input.GetInput("itemid");
                string principalId = input.GetInput("principalId");
                // listname is checked before principalId. itemid is optional and only decides
                // which URL form is used.
                if (ResponseDecoder.IsNullOrEmpty(listName))
                {
                    throw ErrorMessages.CreateException("SharePointException", "An list name must be specified.");
                }
                if (ResponseDecoder.IsNullOrEmpty(principalId))
                {
                    throw ErrorMessages.CreateException("SharePointException", "An RoleAssignment principal id must be specified.");
                }
                if (ResponseDecoder.IsNullOrEmpty(itemId))
                {
                    // For example, "Docs" and "7" give base +
                    // "/lists/getbytitle('Docs')/roleassignments/getbyprincipalid(7)/RoleDefinitionBindings".
                    // The values are escaped first, the list title is quoted and the principal id
                    // is not.
                    string format = builder.GetBaseUrl() + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/RoleDefinitionBindings";
                    url = ResponseDecoder.Format(format, builder.EscapeValues(new string[] { listName, principalId }));
                }
                else
                {
                    string format = builder.GetBaseUrl() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/RoleDefinitionBindings";
                    url = ResponseDecoder.Format(format, builder.EscapeValues(new string[] { listName, itemId, principalId }));
                }
            }
            builder.SendRequest(input, url, "GET", null);
            // Errors are held by the collector during SendRequest and only raised here, after the
            // request returns.
            if (collector.GetError() != null)
            {
                throw collector.GetError();
            }
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }

        public void WritePermissions(PermissionCollection permissions)
        {
            // Names and Values are parallel lists, so the entry at index i of each belongs
            // together.
            for (int i = 0; i < permissions.Names.Size(); i++)
            {
                string name = (string)permissions.Names.GetAt(i);
                object value = permissions.Values.GetAt(i);
                // Names are matched ignoring case and unknown names are ignored. A value matched
                // as id, name or description must be a string, because the cast to string throws
                // otherwise.
                if (ResponseDecoder.EqualsIgnoreCase("BasePermissions", name))
                {
                    PermissionCollection basePermissions = (PermissionCollection)value;
                    for (int j = 0; j < basePermissions.Names.Size(); j++)
                    {
                        string key = (string)basePermissions.Names.GetAt(j);
                        string mask = (string)basePermissions.Values.GetAt(j);
                        // Only the High and Low masks are written. Any other key inside
                        // BasePermissions is ignored.
                        if (ResponseDecoder.EqualsIgnoreCase("High", key))
                        {
                            context.SetOutput("PermissionHigh", mask);
                        }
                        else if (ResponseDecoder.EqualsIgnoreCase("Low", key))
                        {
                            context.SetOutput("PermissionLow", mask);
                        }
                    }
                }
                else if (ResponseDecoder.EqualsIgnoreCase("id", name))
                {
                    context.SetOutput("id", (string)value);
                }
                else if (ResponseDecoder.EqualsIgnoreCase("name", name))
                {
                    context.SetOutput("name", (string)value);
                }
                else if (ResponseDecoder.EqualsIgnoreCase("description", name))
                {
                    context.SetOutput("description", (string)value);
                }
            }
            // "type" is set and one row is written on every call, even when no names matched.
            context.SetOutput("type", permissions.Type);
            context.WriteRow();
        }
    }
}
