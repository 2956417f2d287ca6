/*
 * Downloads a stored file by id. It builds a GET URL from the base URL and the node's fileid
 * attribute, runs the request through the connector, base64-decodes the content field of the first
 * returned entry and writes the bytes under the node's downloadlocation. The outcome is set as a
 * Success output of true or false and then committed.
 */
namespace QueryEngine
{
    using System;
    using System.Data;
    using System.IO;
    internal class FileDownloadAction : EndpointBase, IStatementBuilder
    {
        public void SetStatement(IDocumentNode node)
        {
            base.Configure(node);
            string success = "true";
            CurrentNode = node;
            StringHelper.CopyAttributes(CurrentNode.GetAttributes(), Settings, false);
            string fileId = node.GetAttribute("fileid");
            RequestUrl = BaseUrl + "workflow/admin/files/" + fileId;
            string downloadLocation = node.GetAttribute("downloadlocation");
            Settings.Set("repeatelementxpath", "/json/");
            Settings.Set("url", RequestUrl);
            Settings.Set("requesttype", "get");
            try
            {
                IEntry entry = node.ExecuteStatement((IStatementBuilder)Connector, Settings)[0];
                byte[] content = StringHelper.Base64Decode(entry.GetValue("content"));
                // Path.GetFileName drops any directory part of the returned name, so
                // sub/report.txt becomes report.txt and the file stays inside the download
                // location; empty, . and .. are rejected before writing.
                string fileName = Path.GetFileName(entry.GetValue("name"));
                if (StringHelper.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                {
                    throw new IOException("The file name is not valid.");
                }
                StringHelper.WriteFile(node, content, StringHelper.CombinePath(downloadLocation, fileName));
            }
            catch (System.Exception)
            {
                // Any exception from the request, decoding or writing becomes Success false and
                // does not propagate.
                success = "false";
            }
            node.SetOutput("Success", success);
            node.Commit();
        }

        public string GetStatement()
        {
            string result = null;
            return result;
        }
    }
}
