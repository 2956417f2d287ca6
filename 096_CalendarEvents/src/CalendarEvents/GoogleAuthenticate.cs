/*
 * Produces an authentication token and writes it as the "authtoken" output. When StringUtil2.LC
 * returns true for the "client_id" value, the inherited GetAuthToken supplies the token for the
 * "service" value. Otherwise a ConnectorSettings object from ConnectorSettings.gB(c) is given the
 * string "2.0", success and failure messages and a fixed token endpoint, and is handed to
 * OAuthExchange.V in an APP or a WEB form chosen by "authmode". After that exchange the token
 * comes from oGB.F(), and any refresh_token and expires_in entries from oGB.lu() are copied to the
 * outputs.
 */
using System;
using System.Windows.Forms;
using CalendarEvents;
using System.Web;
using System.Management;

namespace CalendarEvents
{
	/// <summary>
	/// Unlike the other commands here, this class derives from GoogleCalendarBase rather than
	/// GoogleCalendarApiBase.
	/// </summary>
	internal class GoogleAuthenticate : GoogleCalendarBase, ICommand
	{
        public void Execute (ContactWriter c) 
        { 
            this.n = c; 
            if ( StringUtil2.V() ) { StringUtil2.xx(c, null); }
            string sAuthToken = "";
            // The branch depends only on client_id. The code, refreshToken and redirect_uri values
            // are read only on the else side, in its WEB form.
            if ( StringUtil2.LC(c.kJ("client_id")) )
            {
                // The service argument is the caller's "service" value rather than
                // GoogleCalendarApiBase.CalendarServiceName, which the other commands pass.
                sAuthToken = GetAuthToken(c, c.kJ("service"));
            } 
            else
            {
                ConnectorSettings oGB = ConnectorSettings.gB( c );
                oGB.s("2.0");
                oGB.gU("Google OAuth Get Authorization Successful!");
                oGB.gy("Google OAuth Get Authorization Failed!");
                // The token endpoint is fixed in code. Of the OAuth inputs listed in Describe,
                // this method reads only code, refreshToken, redirect_uri and authmode by name.
                oGB.m( "https://accounts.google.com/o/oauth2/token" );

                // StringUtil2.Nl receives "Web" as its second argument, and the result is
                // upper-cased. So an input of "app" or "App" equals "APP" after ToUpper, and any
                // other value takes the else branch.
                string authmode = StringUtil2.Nl(c.kJ("authmode"), "Web").ToUpper();
                if ( authmode.Equals("APP") ) 
                {
                    // ConnectorErrors.m receives oGB and c, an empty string goes to oGB.y, and
                    // OAuthExchange.V gets 1 as its last argument. The WEB form passes 0 there
                    // instead.
                    ConnectorErrors.m(oGB, c);
                    oGB.y("");
                    OAuthExchange.V(oGB, c, true, 1);
                } 
                else 
                {
                    // The code, refreshToken and redirect_uri values are passed to oGB.E, gt and y
                    // before the exchange runs.
                    oGB.E( c.kJ("code") );
                    oGB.gt( c.kJ("refreshToken") );
                    oGB.y( c.kJ("redirect_uri") );
                    OAuthExchange.V( oGB, c, true, 0 );
                }

                // sAuthToken is read from oGB.F() only after OAuthExchange.V has run, in either
                // form.
                sAuthToken = oGB.F();

                ConnectionStringReader oOutputs = oGB.lu();
                // The null check comes first, so x() is never called on a null reference. Together
                // with x() > 0, it skips the loop when oGB.lu() gives nothing.
                if (oOutputs != null && oOutputs.x() > 0)
                {
                    KeyEnumerator s = oOutputs.d();
                    while (s.kM())
                    {
                        // Keys are lower-cased before they are compared. Only refresh_token and
                        // expires_in are copied to the outputs, and all other keys are skipped.
                        String k = ((String)s.kU()).ToLower();
                        
                        if(k.Equals("refresh_token"))
                        {
                            c.tD("refresh_token", (String)oOutputs.L(k));
                        }

                        if(k.Equals("expires_in")) {
                            c.tD("expires_in", (String) oOutputs.L(k));
                        }
                    }
                }
            }

            // authtoken is written on both paths, after any refresh_token and expires_in outputs.
            c.tD("authtoken", sAuthToken);
            c.tY("Google authentication", null);
       }
        /// <summary>
        /// Lists the inputs for both paths together. The proxy and firewall inputs are packed into
        /// two long fragments, and authmode's def='WEB' matches the "Web" value given to
        /// StringUtil2.Nl in Execute.
        /// </summary>
        public String Describe()
        {
            XmlBuilder sb = new XmlBuilder();
            sb.XG( "<rsb:info desc='Authenticate to the Google Calendar service.'>" );
            sb.XG( GoogleCalendarBase.NamespaceXml );
            sb.XG( GoogleCalendarBase.ClientLoginEmailXml );
            sb.XG( GoogleCalendarBase.ClientLoginPasswordXml );
            sb.XG( "<input name=service          desc='The service identifier to authenticate with (i.e. blogger, cl (calendar), writely (docs), wise (spreadsheets) etc.). Refer to &apos;http://code.google.com/apis/base/faq_gdata.html#clientlogin&apos; for details. ClientLogin required parameter.'/>" );
            sb.XG( "<input name='code'            desc='The authorization code returned from the initial request. OAUTH v2 only.'/>" );
            sb.XG( "<input name='refreshToken'    desc='The refresh token returned from the initial request to get the access token. OAUTH v2 only.'/>" );
            sb.XG( "<input name='client_id'       desc='The client_id obtained during application registration. OAUTH v2 only.'/>" );
            sb.XG( "<input name='client_secret'   desc='The client secret obtained during application registration. OAUTH v2 only.'/>" );
            sb.XG( "<input name='redirect_uri'    desc='The URI registered with the application. OAUTH v2 only.'/>" );
            sb.XG( "<input name='grant_type'      values='CODE,REFRESH' default='CODE' desc='Authorization grant type. OAUTH v2 only.' />" );
            sb.XG( "<input name='scope'           desc='Indicates the Google API access your application is requesting. Refer to: http://code.google.com/apis/gdata/faq.html#AuthScopes. OAUTH v2 only.'/>" );
            sb.XG( "<input name='response_type'   values='CODE,TOKEN' default='CODE' desc='Determines if the Google OAuth 2.0 endpoint returns an authorization code. OAUTH v2 only.'/>" );
            sb.XG( "<input name='state'           desc='Indicates any state which may be useful to your application upon receipt of the response. OAUTH v2 only.'/>" );
            sb.XG( "<input name='access_type'     values='ONLINE,OFFLINE' default='ONLINE' desc='Indicates if your application needs to access a Google API when the user is not present at the browser. OAUTH v2 only.'/>" );
            sb.XG( "<input name='approval_prompt' values='AUTO,FORCE' default='AUTO' desc='Indicates if the user should be re-prompted for consent. OAUTH v2 only.'/>" );
			sb.XG( "<input name='authmode'        values='APP,WEB' def='WEB' desc='The mode to get auth request. If you choose the App mode. It will launch your browser and auth your account. Only available for OAUTH v2.0.' />" );
            sb.XG( "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" );
            sb.XG( "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" );
    sb.XG( "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" );
            sb.XG( "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" );
            sb.XG( "<output name=authtoken     desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" );
            sb.XG( "<output name=refresh_token desc='A token that may be used to obtain a new access token. OAUTH v2 only.'/>" );
            sb.XG( "<output name=expires_in    desc='The remaining lifetime on the access token. OAUTH v2 only.'/>" );
            sb.XG( "</rsb:info>" );
            String result = sb.ToString();
            return result;
        }
	} // GoogleAuthenticate

} // CalendarEvents
