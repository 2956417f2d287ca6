/*
 * Calls STS GetSessionToken with a signed GET request built from the editor's inputs, then writes
 * the returned credentials into the editor. It follows the same steps as the AssumeRole action:
 * region normalization, query assembly, signing with the access and secret keys, and mapping the
 * Credentials element of the XML reply.
 */
using System;
using System.Security.Policy;

using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
    class GetSessionTokenAction : IReportWriter
    {
        public String GetReport()
        {
            String report = "";
            return report;
        }

        public void WriteReport(IDocumentEditor editor)
        {
            HttpRequest request = new HttpRequest(editor.GetOptions());
            ScriptRequest body = new ScriptRequest(request);

            IDocumentNode headers = editor.CreateNode();
            StringUtil.AddDefaults(headers, StsHeaders.Names, StsHeaders.Values);
            request.SetDefaultHeaders(headers);

            String region;
            // Recognized regions are normalized; unrecognized input passes through unchanged.
            if (!StringUtil.IsNullOrEmpty(RegionHelper.FindRegion(editor.GetInput("Region"))))
                region = RegionHelper.NormalizeRegion(editor.GetInput("Region"));
            else
                region = editor.GetInput("Region");

            // Absent MFA values collapse to empty strings. Duration defaults to 3600, and a
            // supplied value is URL-escaped. For example, with no optional inputs the query is
            // Action=GetSessionToken&DurationSeconds=3600 followed by the fixed Version parameter.
            String[] parts = new String[] { 
				"https://sts." + RegionHelper.GetDomain(region) + "/", 
				"?Action=GetSessionToken", 
				"&DurationSeconds=", 
				StringUtil.IsNullOrEmpty(editor.GetInput("Duration")) ? 3600 + "" : StringUtil.EscapeUrl(editor.GetInput("Duration")), 
				!StringUtil.IsNullOrEmpty(editor.GetInput("MfaSerial")) ? "&SerialNumber=" + StringUtil.UrlEncode(editor.GetInput("MfaSerial"),true) : "", 
				!StringUtil.IsNullOrEmpty(editor.GetInput("MfaToken")) ? "&TokenCode=" + StringUtil.UrlEncode(editor.GetInput("MfaToken"),true) : "", 
				"&Version=2011-06-15"
			};

            String url = String.Concat(parts);
            
            // One timestamp feeds both x-amz-date and the signature, so they always agree.
            TimeValueBox now = TimeValueBox.Now();
            request.AddHeader("x-amz-date", now.Format(""));
            // The signature is computed over the finished URL, so the query must not change after
            // this call.
            String authorization = RegionHelper.SignRequest("sts", editor.GetInput("AccessKey"), editor.GetInput("SecretKey"), now, region, "GET", url, "", request.GetContentType());
            request.SetAuthorization(authorization);
            request.SetUrl(url);

            String response = new HttpClient2().Send(body, "GET");

            XmlResponseReader reader = new XmlResponseReader(editor);
            reader.SetIncludeRoot(false);
            reader.SetTrim(false);
            // Only the Credentials element is mapped, without its root and without trimming.
            reader.MapPath(new ConnectionContext3(), "/GetSessionTokenResponse/GetSessionTokenResult/Credentials", true);
            reader.LoadXml(response);
            reader.Read();
        }
    }
}
