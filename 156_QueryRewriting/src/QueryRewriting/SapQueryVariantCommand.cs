/*
 * Lists SAP query catalog entries for a user group and query name. After Initialize sets up the
 * inherited client, the workspace, user group and query are applied and the catalog query runs.
 * Each returned entry then yields one row with QueryName, UserGroup and Variant. The client is
 * disconnected whatever the outcome.
 */
using EvdeFen.Sql;
using System;

namespace QueryRewriting
{
    internal class SapQueryVariantCommand : SapTypedConnection, IKeyProvider2
    {
        public String GetKeyText()
        {
            string NoData = "";
            return (NoData);
        }

        public void ApplyKey(RequestContext context)
        {
            try
            {
                Initialize(context);
                // Both filters stay "*" when CZ holds for their request values.
                String userGroup = "*", query = "*";
                if (!StringUtil2.CZ(context.aa("UserGroup")))
                    userGroup = context.aa("UserGroup");
                if (!StringUtil2.CZ(context.aa("Query")))
                    query = context.aa("Query");

                // A Workspace for which CZ holds selects Mode1, the same as global; a value other
                // than global or local leaves the workspace untouched.
                if (StringUtil2.CZ(context.aa("Workspace")))
                {
                    client.SetWorkSpace(RemoteQueryTable.Mode1);
                }
                else
                {
                    if (context.aa("workspace").ToLower().Equals("global"))
                    {
                        client.SetWorkSpace(RemoteQueryTable.Mode1);
                    }
                    else
                    {
                        if (context.aa("workspace").ToLower().Equals("local"))
                        {
                            client.SetWorkSpace(RemoteQueryTable.Mode0);
                        }
                    }
                }

                client.SetUserGroup(userGroup);
                client.SetQueryName(query);
                client.ExecuteCatalogQuery();

                RowValues entries = client.GetConnectionSettings();
                for (int i = 0; i < entries.p(); i++)
                {
                    CatalogEntry entry = (CatalogEntry)entries.U(i);
                    context.rw("QueryName", entry.S());
                    context.rw("UserGroup", entry.c());
                    context.rw("Variant", entry.H());
                    context.ew();
                }
            }
            catch (System.Exception ex)
            {
                String message = ex.Message;

                // When hasError is set and an RFCUrl is given, the inherited errorCode and
                // errorMessage are reported as a RemoteServer error; otherwise the exception
                // message is rethrown as an EncodingException.
                if (hasError && !StringUtil2.CZ(context.aa("RFCUrl")))
                    throw SapMessages.CreateErrorWithCode(ErrorCode.RemoteServer, "ERROR: {0}. Message: {1}", new Object[] { errorCode, errorMessage });

                throw new EncodingException(message);
            }
            finally
            {
                client.Disconnect();
            }
        }
    }
}
