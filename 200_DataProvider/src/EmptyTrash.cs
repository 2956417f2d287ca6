/*
 * Empties the trash by reading each trashed item's id and type from TrashedItems and sending one
 * DELETE per item to the matching trash endpoint. When AsUserId passes the check, the query is
 * first narrowed to that user, and the user must exist in Users. DeleteTrashedItem turns a failed
 * request into false. Accept stops at the first false and raises a 500 error, so later items are
 * left in place while earlier ones stay deleted.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Represents the entry point for the command EmptyTrash.
    /// </summary>
    internal class EmptyTrash : IIdentified
    {

        public void Accept(RequestContext context) {
            String select_query = "SELECT Id, type FROM TrashedItems";
            if(!StringUtil.vO(context.La("AsUserId"))) {
                // Single quotes are doubled because the id is placed inside quoted SQL literals;
                // the same escaped value feeds both the Users lookup and the TrashedItems filter.
                String escaped_user_id = context.La("AsUserId").Replace("'", "''");
                String user_id = "SELECT Id FROM Users WHERE Id = '" + escaped_user_id + "'";

                AttributeCollection2[] rows = ConnectionHelpers.ReadAllRecords(user_id, (ConnectionContext)context.Lk("connection"));

                // An unknown user id fails here instead of quietly producing an empty trash list.
                if(rows.Length == 0) { 
                    throw QueryErrorBuilder.CreateException("Box | EmptyTrash", "User with id {0} does not exist.", new Object[] {context.La("AsUserId")});
                }
            
                select_query = select_query + " WHERE AsUserId ='" + escaped_user_id + "'";
            }
              
            AttributeCollection2[] trashedFilesOrFolders = ConnectionHelpers.ReadAllRecords(select_query, (ConnectionContext)context.Lk("connection"));
            // Starts as true so an empty TrashedItems result ends in success without any request.
            bool deleted = true;
            foreach (AttributeCollection2 trashedItem in trashedFilesOrFolders) { 
                deleted = DeleteTrashedItem(context, trashedItem.Lf("id"), trashedItem.Lf("type"));
                if(!deleted) { 
                    break;
                }
            }
            if(!deleted) {
                throw QueryErrorBuilder.CreateException("500", "Trash could not be deleted successfully", new Object[0]); 
            }
            context.hS("success", "true");
            context.Oh();
        }

        private static bool DeleteTrashedItem(RequestContext context, String id, String type) {
            // The nested conditional picks the file path, then the folder path, and every other
            // type value falls through to the web_links path.
            String format_url = StringUtil.tA(type, "file") ? "https://api.box.com/2.0/files/{0}/trash" :  StringUtil.tA(type, "folder")
            ? "https://api.box.com/2.0/folders/{0}/trash" : "https://api.box.com/2.0/web_links/{0}/trash";
            HttpRequest2 httpRequest = new HttpRequest2(context.OR(), ConnectionHelper.GetConnectionLogger(context));
            httpRequest.SetAuthorization("Bearer " + context.La("accesstoken"));
            String asUserId = context.La("AsUserId");
            if (!StringUtil.vO(asUserId))
            {
                httpRequest.SetHeader("As-User", asUserId);
            }
            httpRequest.SetUrl(StringUtil.ro(format_url, id));

            HttpRequest httpConnection = new HttpRequest(httpRequest);
            try
            {
                httpConnection.Delete();
            } catch(Exception) {
                return false;
            }
            finally {
                httpConnection.Reset();
            }
            return true;
        }

        public String GetIdentifier() { return "";}
    }

}
