/*
 * Builds the request for temporary credentials from the EC2 instance metadata service.
 * PrepareRequest first probes whether metadata can be read without a session token; if not,
 * GetMetadataToken obtains one with a PUT and it is attached as a header. The same request object
 * is then used by GetRoleName to find the role name. It is finally pointed at that role's
 * credentials path and sent through PostAndRead.
 */
using System;

namespace Archiving
{
    internal class Ec2MetadataCredentials : StsCredentialsRequest
    {
        public override void PrepareRequest(EvdeFenConnection oConnection, IConfigSource m_oProperties)
        {
            ResponseSettings oCredsReq = new ResponseSettings(m_oProperties, oConnection.GetTracer());

            ApplyCommonHeaders(oCredsReq);
            
            oCredsReq.VT().Add("X-aws-ec2-metadata-token");
            
            // A token is fetched only when the tokenless probe fails; the probe's LogException is
            // logged, not thrown.
            if (!CanReadMetadataWithoutToken(oConnection, m_oProperties))
            {
                string token = GetMetadataToken(oConnection, m_oProperties);
                // The header is set on oCredsReq before GetRoleName, so the role lookup reuses it.
                oCredsReq.r("X-aws-ec2-metadata-token", StringUtil.lx(token));
            }
                        
            // GetRoleName changes the URL on oCredsReq; that URL is replaced two lines below with
            // the role's credentials path.
            String awsRole = StringUtil.Sx(GetRoleName(oCredsReq));
            oCredsReq.Pi(true);
            oCredsReq.aY("http://169.254.169.254/latest/meta-data/iam/security-credentials/" + awsRole);
            PostAndRead(oCredsReq, "GET", null, null, true);
        }

        /// <summary>
        /// Returns true when the GET succeeds and false on LogException, which is logged through
        /// the connection's tracer; other exceptions are not caught here.
        /// </summary>
        private static bool CanReadMetadataWithoutToken(EvdeFenConnection oConnection, IConfigSource m_oProperties)
        {
            ResponseSettings request = new ResponseSettings(m_oProperties, oConnection.GetTracer());
            request.aY("");
            try
            {
                new HttpRequestHandler(request).SendGetRequest();
                return true;
            }
            catch (LogException e)
            {
                String message = StringUtil.Bl(e);
                oConnection.GetTracer().dd(1, LogEntry.SourceGeneral, StringUtil.lG("Error retrieving instance metadata without a token: {0}.", (object)message));
                return false;
            }
        }

        private string GetMetadataToken(EvdeFenConnection oConnection, IConfigSource m_oProperties)
        {
            try
            {
                oConnection.GetTracer().dd(2, LogEntry.SourceGeneral, "Attempting to retrieve an IMDSv2 Metadata Token.");

                ResponseSettings request = new ResponseSettings(m_oProperties, oConnection.GetTracer());
                // The token is requested with a 300-second lifetime.
                request.r("X-aws-ec2-metadata-token-ttl-seconds", "300");
                request.Pi(true);
                request.aY("");
                String response = PostAndRead(request, "PUT", null, null, false);
                return response;
            }
            catch (LogException e)
            {
                string message = StringUtil.Bl(e);
                oConnection.GetTracer().dd(1, LogEntry.SourceGeneral, "Error getting IMDSv2 Metadata Token: " + message);
                return null;
            }
        }
        
        /// <summary>
        /// Tries the security-credentials listing first and returns its text. If that throws, it
        /// falls back to the info document, which must start with { and hold InstanceProfileArn.
        /// The role is the text after the last '/', so .../instance-profile/app-role gives
        /// app-role. Every failure on the fallback path ends in the same CredentialException.
        /// </summary>
        private String GetRoleName(ResponseSettings oHttpReq)
        {
            try
            {
                oHttpReq.aY("http://169.254.169.254/latest/meta-data/iam/security-credentials");
                return PostAndRead(oHttpReq, "GET", null, null, false);
            }
            catch (System.Exception)
            {
                String idMessage;
                try
                {
                    oHttpReq.aY("http://169.254.169.254/latest/meta-data/iam/info");
                    idMessage = PostAndRead(oHttpReq, "GET", null, null, false);
                }
                catch (System.Exception)
                {
                    throw CredentialException.Bk("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.");
                }

                if (StringUtil.lS(idMessage) || !idMessage.Trim().StartsWith("{"))
                {
                    throw CredentialException.Bk("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.");
                }

                JsonParserAdapter rsoIdMessage = new JsonParserAdapter();
                rsoIdMessage.SetValue(idMessage);
                rsoIdMessage.ResetState();

                if (rsoIdMessage.IsValidName("/json/InstanceProfileArn"))
                {
                    String instanceProfileArn = StringUtil.WR(rsoIdMessage.GetErrorText(), true);
                    return StringHelper.e(instanceProfileArn, instanceProfileArn.LastIndexOf('/') + 1);
                }
                else
                {
                    throw CredentialException.Bk("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.");
                }
            }
        }
    }
}
