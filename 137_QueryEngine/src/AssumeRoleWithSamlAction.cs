/*
 * Exchanges a SAML assertion for temporary STS credentials through AssumeRoleWithSAML.
 * Authenticate reads the assertion, role ARN, principal ARN, duration and region from the
 * properties node and posts them as form fields. It then reads AccessKeyId, SecretAccessKey,
 * SessionToken and Expiration from the XML reply into fields. The getters return those fields, so
 * they stay null until Authenticate has completed.
 */
using System;
using System.Security.Policy;

using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
    class AssumeRoleWithSamlAction : SamlAssertionBase
    {
        public void Authenticate(IResultSource source, IDocumentNode properties)
        {
            String assertion = properties.Get("SamlAssertion");
            String roleArn = properties.Get("RoleARN");
            String principalArn = properties.Get("PrincipalARN");
            // A missing Duration falls back to 3600 seconds.
            String duration = StringUtil.IsNullOrEmpty(properties.Get("Duration")) ? 3600 + "" : properties.Get("Duration");

            IDocumentNode headers = ResultRowFactory.CreateNode();
            StringUtil.AddDefaults(headers, StsHeaders.Names, StsHeaders.Values);
            HttpRequest request = new HttpRequest(properties);
            request.SetAccept("application/xml");
            request.SetContentType("application/x-www-form-urlencoded; charset=utf-8");
            request.SetDefaultHeaders(headers);

            ScriptRequest body = new ScriptRequest(request);

            // The try covers every step after the body is created, so the body is closed even when
            // sending or parsing fails.
            try
            {
                body.AddField("Action", "AssumeRoleWithSAML");
                body.AddField("DurationSeconds", duration);
                body.AddField("Version", "2011-06-15");
                body.AddField("RoleArn", roleArn);
                body.AddField("PrincipalArn", principalArn);
                body.AddField("SAMLAssertion", assertion);

                // Policy comes from the result source's options, not from properties. The field is
                // sent only when it is non-empty.
                String policy = source.GetOptionString("Policy");
                if (!StringUtil.IsNullOrEmpty(policy))
                {
                    body.AddField("Policy", policy);
                }

                TimeValueBox now = TimeValueBox.Now();
                // Unlike the GET actions, no Authorization header is computed here; the request
                // carries only the date header and the default STS headers.
                request.AddHeader("x-amz-date", now.Format(""));

                String region = properties.Get("Region");
                // A recognized region is normalized; otherwise the raw property value is passed to
                // GetDomain.
                if (!StringUtil.IsNullOrEmpty(RegionHelper.FindRegion(region)))
                    region = RegionHelper.NormalizeRegion(region);

                String url = "https://sts." + RegionHelper.GetDomain(region) + "/";
                request.SetUrl(url);

                String response = new HttpClient2().Send(body, "POST");
                SamlDocument document = new SamlDocument();
                // Namespaces are ignored so the plain element paths selected below match the
                // response.
                document.SetIgnoreNamespaces(true);
                document.LoadXml(response);

                document.Select("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/AccessKeyId");
                // Each selected value is XML-decoded, so an escaped character such as &amp; in a
                // key is stored as &.
                accessKeyId = StringUtil.XmlDecode(document.GetText(), true);
                document.Select("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/SecretAccessKey");
                secretAccessKey = StringUtil.XmlDecode(document.GetText(), true);
                document.Select("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/SessionToken");
                sessionToken = StringUtil.XmlDecode(document.GetText(), true);
                document.Select("/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials/Expiration");
                expiration = StringUtil.XmlDecode(document.GetText(), true);
            }
            finally
            {
                body.Close();
            }
        }

        public String GetAccessKeyId()
        {
            return this.accessKeyId;
        }

        public String GetSecretAccessKey()
        {
            return this.secretAccessKey;
        }

        public String GetSessionToken()
        {
            return this.sessionToken;
        }

        public String GetExpiration()
        {
            return this.expiration;
        }


        /// <summary>
        /// These stay null until a full Authenticate run sets all four.
        /// </summary>
        private String accessKeyId = null;
        private String secretAccessKey = null;
        private String sessionToken = null;
        private String expiration = null;
    }
}
