/*
 * Deletes one file by sending a DELETE for files/{FileID} through BoxApiRequest. The status code
 * and file id are kept in fields, and success is reported only for status 200 or 204.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Represents the entry point for the command DeleteFile.
    /// </summary>
    internal class FileDelete : IIdentified
    {

		private Int32 statusCode;

        private String fileId;

        public void Accept(RequestContext context)
        {
            this.fileId = context.La("FileID");
            BoxApiRequest request = new BoxApiRequest(context);
            request.SetMethod("DELETE");
            request.SetPath("files/" + this.fileId);
            request.SetBody("");
            // The required-column error is raised before Send, so no request goes out without a
            // FileID.
            if(StringUtil.vO(this.fileId)) {
                throw QueryErrorBuilder.CreateException("Box | DeleteResource", "Column {0} is required", new Object[] {"FileID"});
            }
            request.Send();
            this.statusCode = request.GetStatusCode();
            // For any other status code nothing is written, so the delete is not marked
            // successful.
            if (this.statusCode == 200 || this.statusCode == 204)
            {
                context.OV();
                context.hS("Success", "true");
                context.Oh();
            }
        }

        public String GetIdentifier() { return default(String); }



    }
}
