/*
 * Fetches credentials from the instance metadata service for the role attached to the machine. EC
 * first probes whether metadata can be read without a token. If not, it gets one with a PUT and
 * sends it in the X-aws-ec2-metadata-token header. It then resolves the role name from the
 * credentials listing, or from the InstanceProfileArn in iam/info, and issues the final GET for
 * that role through the inherited U.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    class JCk : JCB
    {
        public override void EC(fk conn, RSBItem item)
        {
            VJ context = new VJ(item, conn.WO());
            i(context);
            // The token header name is added to context.QR() even when no token is fetched.
            context.QR().Add("X-aws-ec2-metadata-token");
            if (!canReadMetadataWithoutToken(conn, item))
            {
                string token = getToken(conn, item);
                context.G("X-aws-ec2-metadata-token", LA.Ge(token));
            }
            string role = LA.se(getRoleName(context));
            context.WZ(true);
            string baseUrl = "http://169.254.169.254/latest/meta-data/iam/security-credentials/" + role;
            context.jQ(baseUrl);
            U(context, "GET", null, default(gEA<string>), true);
        }

        public JCk() { }

        /// <summary>
        /// Probes with a fresh context and no token. Only RSBException counts as a failed probe and
        /// is logged at level 1; other exception types escape to EC.
        /// </summary>
        private static bool canReadMetadataWithoutToken(fk conn, RSBItem item)
        {
            CheckContext:
            VJ context = new VJ(item, conn.WO());
            context.jQ("");
            try
            {
                new Ju(context).c();
                return true;
            }
            catch (RSBException ex)
            {
                string errorText = LA.hx(ex);
                conn.WO().L(1, qC.Ty, LA.EY("Error retrieving instance metadata without a token: {0}.", errorText));
                return false;
            }
        }

        /// <summary>
        /// Asks for a token with a 300-second TTL header. On RSBException it logs and returns null
        /// instead of throwing, and EC still passes that result through LA.Ge.
        /// </summary>
        private string getToken(fk conn, RSBItem item)
        {
            try
            {
                conn.WO().L(2, qC.Ty, "Attempting to retrieve an IMDSv2 Metadata Token.");
                VJ context = new VJ(item, conn.WO());
                context.G("X-aws-ec2-metadata-token-ttl-seconds", "300");
                context.WZ(true);
                context.jQ("");
                var a = U(context, "PUT", null, default(gEA<string>), false);
                return a;
            }
            catch (RSBException ex)
            {
                conn.WO().L(1, qC.Ty, "Error getting IMDSv2 Metadata Token: " + LA.hx(ex));
                return null;
            }
        }

        /// <summary>
        /// Tries the security-credentials listing first and returns its body as the role name; any
        /// exception there switches to iam/info. Each failure in the fallback throws the same "500"
        /// error.
        /// </summary>
        private string getRoleName(VJ context)
        {
            string data;
            try
            {
                context.jQ("http://169.254.169.254/latest/meta-data/iam/security-credentials");
                return U(context, "GET", null, default(gEA<string>), false);
            }
            catch (System.Exception)
            {
                try
                {
                    context.jQ("http://169.254.169.254/latest/meta-data/iam/info");
                    data = U(context, "GET", null, default(gEA<string>), false);
                }
                catch (System.Exception)
                {
                    throw JCE.x("500", JCE.EC("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
                }

                // The fallback body must start with "{" after trimming before it is parsed as
                // JSON.
                if (LA.Gh(data) || !data.Trim().StartsWith("{"))
                    throw JCE.x("500", JCE.EC("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));

                Dr json = new Dr();
                json.p(data);
                json.gs();
                if (json.b("/json/InstanceProfileArn"))
                {
                    // The role is the text after the last '/':
                    // "arn:aws:iam::111:instance-profile/AppRole" gives "AppRole". With no '/',
                    // LastIndexOf returns -1 and the start index passed is 0.
                    string profile = LA.NI(json.T(), true);
                    return JqD.H(profile, profile.LastIndexOf('/') + 1);
                }
                else
                {
                    throw JCE.x("500", JCE.EC("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
                }
            }
        }
    }
}
