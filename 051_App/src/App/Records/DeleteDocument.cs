/*
 * Deletes a document or folder. It requires a name or an id, passes name and the isfolder flag to
 * o, and sends a delete request to the resulting URL with an If-Match header and version "3.0".
 * The response is never parsed, so the output columns only echo the inputs.
 */
namespace App.Records {
    internal class DeleteDocument : DocsCommandBase, ICommandHandler {
        public void Execute(ICommandContext context) {
            #region initialize
            if (StringUtil.B ())
            {
                StringUtil.EQ (context, null);
            }

            this.f = context;

            // Id of document
            string id = context.mg("id");

            // Name of document
            string name = context.mg("name");

            // The command fails only when both inputs fail the check; either one alone lets it
            // continue.
            if (StringUtil.SM(name) && StringUtil.SM(id))
            {
                throw DocsErrorFactory.l ("DocsDeleteException", "You must specify either name or Id.");
            }

            // Authorization token
            string authToken = GetAuthToken(context, DocsCommandBase.Q);

            // module name specific url to be appended
            string url = DocsCommandBase.gib;
            
            // isfolder is read through StringUtil.mQ with false as its second argument and is
            // handed to o together with name.
            bool isFolder = StringUtil.mQ(context.mg("isfolder"), false);

            // Resolve the document to delete
            string resourceId = o(context, name, isFolder);
            
            // For a resource id "x" the request URL is gib + "/x?delete=true", with the id passed
            // through StringUtil.SX first.
            url += "/" + StringUtil.SX(resourceId) + "?delete=true";

            #endregion

            #region module specific code

            string delResponse = null;

            try
            {
                RowData ext_rs = new RowData();
                // One branch sends the wildcard "*" as If-Match and the other sends the caller's
                // etag. In HTTP, "*" matches any current version of the resource.
                if(StringUtil.SM (context.mg("etag")))
                    ext_rs.M("If-Match", "*");
                else
                    ext_rs.M("If-Match", context.mg("etag"));

                delResponse = SendWithHeadersVersion (GoogleServiceBase.DeleteMethod, "", authToken, url, ext_rs, "3.0");
            }
            catch (CommandException ex)
            {

                if (StringUtil.SM(delResponse))
                {
                    throw new DocsCommandException(ex);
                }
                throw new DocsCommandException(delResponse);
            }
           
            // name and id are the caller's inputs, with null written as an empty string. They are
            // not values read back from the service.
            context.SS("name", name == null ? "" : name);
            context.SS("id", id == null ? "" : id);
            context.SS("success", "true");
            context.Su ("Document deleted", null);
            #endregion
        }
        
        public string Description () {
            string description = "";
            return description;
        }
        
    }
}
