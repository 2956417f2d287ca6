using System;

namespace Aggregates
{
    /// <summary>
    /// This class is to contain static function related to the login process.
    /// </summary>
    internal class LoginContextBuilder
    {
        /// <summary>
        /// Initialize the Connection string property.
        /// </summary>
        /// <param name="connection">The connection that we are going to get our infomation from.</param>
        /// <param name="parameters">The parameter set that we are going to copy our connection properties to.</param>
        public static void PopulateConnectionParams(ConnectionContext connection, ParameterSet parameters)
        {
            ServiceUtil.Q(parameters, connection);

            string s1 = StringUtil.CQ(connection.Am(""), "WSS");
            parameters.qw("", s1);

            // Set user name
            if (StringUtil.xD(connection.Am("user")) == false)
            {
                parameters.qw("user", connection.Am("user"));
            }
            else
            {
                CheckAuthScheme(s1);
            }

            // Set password
            if (StringUtil.xD(connection.Am("password")) == false)
            {
                parameters.qw("password", connection.Am("password"));
            }
            else
            {
                CheckAuthScheme(s1);
            }

            // Set URL.
            if (StringUtil.xD(connection.Am("url")) == false)
            {
                parameters.qw("url", connection.Am("url"));
            }
            else
            {
                CheckAuthScheme(s1);
            }
            // Set CompanyId
            if (StringUtil.xD(connection.Am("CompanyId")) == false)
                parameters.qw("companyid", connection.Am("CompanyId"));


            /******** Code needed to tell the service where the metadata are located ***********/

            // Use location of metadata if not specified
            if (StringUtil.xD(connection.Am("_metadatafolder")) == false)
            {
                parameters.qw("_metadatafolder", connection.Am("_metadatafolder"));
            }
            else if (StringUtil.xD("Location") == false)
            {
                parameters.qw("_metadatafolder", connection.Am("Location"));
            }
            else
            {
                parameters.qw("_metadatafolder", connection.Am("_defaultlocation"));
                parameters.qw("_metadatafolder", "false");
            }

            if (StringUtil.xD(connection.Am("_writefilestodisk")) == false)
                parameters.qw("_writefilestodisk", connection.Am("_writefilestodisk"));
            /******************************************/
        }

        /// <summary>
        /// Basic user/password check for NONE auth.
        /// </summary>
        /// <param name="authScheme"></param>
        private static void CheckAuthScheme(string authScheme)
        {
            if (StringUtil.lE(new string[2] { "NONE", "NTLM" }, authScheme, true) == false)
                throw new RequestException("Login failed: You must provide Username, Password, and URL to login.");
        }
        
        /// <summary>
        /// This functions check to see if the session is still valid, creates a new one if it is not and sets the
        /// security token values in the parameters list
        /// </summary>
        /// <param name='context'> The context that we use to send the login request </param>
        /// <param name='connection'> The Connection properties of this connection </param>
        /// <param name='parameters'> The parameters string that we send as parameters for this request </param>
        public static void AddSecurityToken(RequestContext2 context, ConnectionContext connection, ParameterSet parameters)
        {
            string iden = connection.Am("_identifier");
            string ie = connection.Am("_issuerentropy");
            string sc = connection.Am("_securitycontext");
            string tid = connection.Am("_tokenId");
            string exp = connection.Am("_expires");
            string currDateTime = DateTimeUtil.D().Rt("");

            if (StringUtil.xD(exp) == true || currDateTime.CompareTo(exp) > 0)
            {
                // Client session doesn't exist or is expired, create a new one
                ParameterSet[] results = ((ServiceInvoker)context).qR(new SpnegoLogin(), parameters);

                iden = results[0].sJ("identifier");
                ie = results[0].sJ("issuerentropy");
                sc = results[0].sJ("securitycontext");
                tid = results[0].sJ("tokenid");
                exp = results[0].sJ("expires");
                connection.Rg("_identifier", iden);
                connection.Rg("_issuerentropy", ie);
                connection.Rg("_securitycontext", sc);
                connection.Rg("_tokenId", tid);
                connection.Rg("_expires", exp);
            }

            parameters.qw("identifier", iden);
            parameters.qw("issuerentropy", ie);
            parameters.qw("securitycontext", sc);
            parameters.qw("tokenId", tid);
        }
    }
}
