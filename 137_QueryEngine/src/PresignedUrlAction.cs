/*
 * Builds a presigned URL for one S3 object that expires, and writes it both as the url output and
 * as a record. The bucket and connection settings are applied to an S3RequestBuilder, and optional
 * response-header overrides are passed as config entries. The Expires input is converted to an int
 * and handed to GetPresignedUrl together with the object name.
 */
using System;
using System.Security.Policy;

using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
    /// <summary>
    /// Helper class for the GetExpiringObjectURL operation.
    /// </summary>
    class PresignedUrlAction : IReportWriter
    {
        public String GetReport()
        {
            String report = "";
            return report;
        }

        public void WriteReport(IDocumentEditor editor)
        {
            String bucket = editor.GetInput("Bucket");
            String objectName = editor.GetInput("Object");
            String expires = editor.GetInput("Expires");

            S3RequestBuilder request = new S3RequestBuilder();

            if (StringUtil.UsePlatformHttpClient())
            {
                StringUtil.InitPlatformHttpClient(editor, null);
                request.Config("UsePlatformHTTPClient=true");
            }

            request.SetBucket(bucket);
            ConnectionHelper.ApplyConnectionSettings(editor, request);

            String[] responseNames = new String[] {
				"ResponseContentType", 
				"ResponseContentLanguage",
				"ResponseExpires",		
				"ResponseCacheControl", 
				"ResponseContentDisposition", 
				"ResponseContentEncoding"};
            // Inputs are read by their lowercase name, such as responsecontenttype, while the
            // config key keeps its mixed case. A value of text/plain therefore gives
            // ResponseContentType=text/plain. Empty values add nothing.
            foreach (String name in responseNames)
            {
                String value = editor.GetInput(name.ToLower());
                if (!StringUtil.IsNullOrEmpty(value))
                    request.Config(name + "=" + value);
            }
            String disposition = editor.GetInput("responsecontentdisposition");
            if (!StringUtil.IsNullOrEmpty(disposition))
                request.Config("ResponseContentDisposition=" + disposition);

            // ConvertUtil.ToInt turns the Expires text into the lifetime passed with the object
            // name.
            String url = request.GetPresignedUrl(objectName, ConvertUtil.ToInt(expires));
            editor.SetOutput("url", url);
            // The URL itself serves as the record name, and the record has no description.
            editor.WriteRecord(url, null);
        }
    }
}
