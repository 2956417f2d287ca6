/*
 * Locks a file by sending a PUT to files/{FileId} with a JSON lock object that holds the type
 * lock, an optional expiry and the download-prevention flag. Accept validates the id and builds
 * the body. SendLockUpdate is public and static: it takes the finished body, sends it with the
 * bearer token and optional As-User header, and writes the Success row.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Represents the entry point for the command LockFile.
    /// </summary>
    internal class FileLockCreate : IIdentified
    {

        public String GetIdentifier(){return default(String);}

        public void Accept(RequestContext context)
        {
            String fileId = context.La("FileId");
            if (StringUtil.vO(fileId))
            {
                throw new DetailedException("", "FileId is required.");
            }
            String data = context.La("ExpiresAt");
            bool preventDownload = StringUtil.tX(context.La("PreventDownload"), false);
            JsonBody requestObj = new JsonBody();
            requestObj.U("/json/lock/type", "lock", JsonFieldNames<JsonNode>.ags);
            if (!StringUtil.vO(data))
            {
                // ExpiresAt is reparsed and written in the yyyy-MM-dd'T'HH:mm:ssZ pattern; the
                // expires_at field is included only when the ExpiresAt guard passes.
                String lock_expires_at = DateTimeParser.q(data).bM().eJ("yyyy-MM-dd'T'HH:mm:ssZ");
                requestObj.U("/json/lock/expires_at", lock_expires_at , JsonFieldNames<JsonNode>.ags);
            }
            // The flag is lowercased so the body carries true or false, and it is written with a
            // different content kind from the two string fields above.
            requestObj.U("/json/lock/is_download_prevented", StringUtil.vI(preventDownload).ToLower(), JsonFieldNames<JsonNode>.u); 
            SendLockUpdate(requestObj.ToString(), context, fileId);          
        }

        public static void SendLockUpdate(String body, RequestContext context, String fileId)
        {
            String url = "https://api.box.com/2.0/files/" + fileId;
            HttpRequest2 httpRequest = new HttpRequest2(context.OR(), ConnectionHelper.GetConnectionLogger(context));
            httpRequest.SetAccept("application/json");
            httpRequest.SetAuthorization("Bearer " + context.La("accesstoken"));
            String asUserId = context.La("AsUserId");
            if (!StringUtil.vO(asUserId))
            {
                httpRequest.SetHeader("As-User", asUserId);
            }

            httpRequest.SetUrl(url);

            HttpRequest httpConnection = new HttpRequest(httpRequest);
            
            // Reset in finally runs even if Put throws; the Success row is written only after Put
            // returns without an exception.
            try
            {   
                httpConnection.SetBody(body);
                httpConnection.Put();
            }
            finally
            {
                httpConnection.Reset();
            }
            context.OV().Nu("*");
            context.OV().XP("Success", "true");
            context.Oh();

        }
    }
}
