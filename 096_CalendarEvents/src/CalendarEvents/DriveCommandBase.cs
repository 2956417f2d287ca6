/*
 * Shared base for the Drive commands. Configure builds a new HttpConnection for each run, passes
 * itself to SJ, and stores the caller's context. It picks the access token and applies the
 * timeout, proxy, firewall and internalconfig inputs. Subclasses bracket each request with
 * LogRequest and LogResponse. Both logging methods read Context, Connection and AccessToken, so
 * Configure must have run first. The IConnectionEvents methods at the end have empty bodies.
 */
using System;

namespace CalendarEvents
{
    internal class DriveCommandBase : SecureResponseHandler , IConnectionEvents
    		{
        /// <summary>
        /// Null until Configure runs, so every member that touches Connection depends on Configure
        /// being called first.
        /// </summary>
        protected internal HttpConnection Connection = null;
        /// <summary>
        /// Kept after Configure so that LogResponse can mask the token in logged headers.
        /// </summary>
        protected internal String AccessToken = "";
        protected internal String PendingToken = null;

        /// <summary>
        /// NamespaceUri is static, so it is already set when this instance initializer reads it;
        /// the namespace element therefore precedes the common inputs in every command description.
        /// </summary>
        protected internal String InputSchema = NamespaceUri  + 
           	"<input name=OAuthAccessToken desc='The OAuth access token obtained by completing the GetOAuthAccessToken stored procedure.' />" +
		"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" + 
		"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + 
		"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + 
		"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + 
		"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + 
		"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + 
		"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + 
		"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
		"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + 
		"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + 
		"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + 
		"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + 
		"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + 
		"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" + 
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. " +
                                         "Any other certificate will be rejected. " +
                                         "This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. " +
                                         "If not specified any valid certificate will be accepted.' def='TRUSTED'/>" + 
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" + 
	"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" + 
		"<input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/>";

        public static String NamespaceUri = "<ns prefix='ggd' name='http://www.connector.example/ns?GoogleDriveOps/v1/' />";

    public void Configure(ContactWriter a) 
    {
		// A new connection on each call means no token, proxy or firewall setting carries over
		// from an earlier run.
		Connection = new HttpConnection();
		Connection.SJ(this);
		this.Context = a;

        // OAuthAccessToken wins when both inputs pass the LC check; if neither does, the exception
        // is thrown before the token or any network setting reaches the connection.
        if ( !StringUtil2.LC(a.kJ("OAuthAccessToken"))) {
            AccessToken = a.kJ("OAuthAccessToken");
        }
        else if ( !StringUtil2.LC(a.kJ("authtoken"))) {
            AccessToken = a.kJ("authtoken");
        }
        else {
	        throw DriveMessages.CreateException("Google Drive Exception", "You must supply the OAuthAccessToken.", new object[0]);
        }

		// The token is prefixed with "Bearer ", so a token abc is passed to SU as "Bearer abc".
		Connection.SU ("Bearer " + AccessToken);

		
		// Only a positive timeout is passed to aM; 0 or a negative parse result leaves aM
		// uncalled.
		int timeOut = ValueParser.ParseInt ( this.Context.kJ ("timeout") );
		if ( timeOut > 0 ) {
			Connection.aM ( timeOut );
		}
		
		// The comparison is exact, so only lowercase "true" adds the auto-detect settings; in that
		// same case the manual proxy block below is skipped.
		if (this.Context.kJ ("proxy_auto") == "true")		{
			Connection.ae ("RaiseProxyReadErrors=false");
			Connection.ae ("ProxyAutoDetect=true");
		}
		
		// ProxyPort is passed alongside ProxyServer even when proxy_port is empty.
		if (( !StringUtil2.LC ( this.Context.kJ ("proxy_server") ) ) && ( this.Context.kJ ("proxy_auto") != "true" ) )		{
			Connection.ae ("ProxyServer=" + this.Context.kJ ("proxy_server") );
			Connection.ae ("ProxyPort=" + this.Context.kJ ("proxy_port") );
			
			// Set Proxy Authentication Scheme 
			String pAuthScheme = this.Context.kJ ("proxy_authscheme");
			// Scheme codes follow the declared order: basic 0, digest 1, proprietary 2, none 3,
			// ntlm 4; an empty or unmatched scheme sets nothing.
			if ( !StringUtil2.LC ( pAuthScheme ) ) {
				if ( OptionMatcher.g ( pAuthScheme, "basic" ) ) {
					Connection.ae ( "ProxyAuthScheme=" + 0 );
				} else if ( OptionMatcher.g ( pAuthScheme, "digest" ) ) {
					Connection.ae ( "ProxyAuthScheme=" + 1 );
				} else if ( OptionMatcher.g ( pAuthScheme, "proprietary" ) ) {
					Connection.ae ( "ProxyAuthScheme=" + 2 );
				} else if ( OptionMatcher.g ( pAuthScheme, "none" ) ) {
					Connection.ae ( "ProxyAuthScheme=" + 3 );
				} else if ( OptionMatcher.g ( pAuthScheme, "ntlm" ) ) {
					Connection.ae ( "ProxyAuthScheme=" + 4 );
				}
			}
			
			if ( !StringUtil2.LC ( this.Context.kJ ("proxy_user") ) ) {
				Connection.ae ( "ProxyUser=" + this.Context.kJ ("proxy_user") );
			}

			if ( !StringUtil2.LC ( this.Context.kJ ("proxy_password") ) ) {
				Connection.ae ( "ProxyPassword=" + this.Context.kJ ("proxy_password") );
			}	

			String authToken = this.Context.kJ ("proxy_authtoken");
			if ( !StringUtil2.LC ( authToken ) ) {
				Connection.ae ( "ProxyAuthorization=" + authToken );
			}
			
			// The SSL type has no emptiness check first; auto 0, always 1, never 2, tunnel 3, and
			// anything else sets nothing.
			String pSSLType = this.Context.kJ ("proxy_ssltype");
			if ( OptionMatcher.g ( pSSLType, "auto" ) ) {
				Connection.ae ( "ProxySSLType=" + 0);
			} else if ( OptionMatcher.g ( pSSLType, "always" ) ) {
				Connection.ae ( "ProxySSLType=" + 1);
			} else if ( OptionMatcher.g ( pSSLType, "never" ) ) {
				Connection.ae ( "ProxySSLType=" + 2);
			} else if ( OptionMatcher.g ( pSSLType, "tunnel" ) ) {
				Connection.ae ( "ProxySSLType=" + 3);
			}
		}
		
		// Set Firewall 
		String firewall_server = this.Context.kJ ("firewall_server");
		// Firewall calls happen only when firewall_server is given, and u() always runs before the
		// host, port, credentials and type are passed.
		if ( !StringUtil2.LC ( firewall_server ) ) {
			Connection.u ();

			Connection.Se ( firewall_server );	 
			Connection.SN ( ValueParser.ParseInt ( this.Context.kJ ("firewall_port") ) ); 
			String firewall_user = this.Context.kJ ("firewall_user");
			// The password is passed only together with a non-empty user.
			if ( !StringUtil2.LC ( firewall_user ) ) {
				Connection.SI ( firewall_user );
				Connection.Sq ( this.Context.kJ ("firewall_password"));
			}
			
			// Firewall type codes: none 0, tunnel 1, socks4 2, socks5 3; an unmatched type sets
			// nothing.
			String fType = this.Context.kJ ("firewall_type");
			if ( OptionMatcher.g ( fType, "none" ) ) {
					Connection.SR	( 0 );
			} else if ( OptionMatcher.g ( fType, "tunnel" ) ) {
					Connection.SR ( 1 );
			} else if ( OptionMatcher.g ( fType, "socks4" ) ) {
					Connection.SR ( 2 );
			} else if ( OptionMatcher.g ( fType, "socks5" ) ) {
					Connection.SR ( 3 );	
			}
		}
		
		// Each internalconfig entry is a whole setting string such as "ProxyAutoDetect=true", in
		// the same form as the ae calls above. These entries are applied last.
		if ( ( this.Context.kf ( "internalconfig" ) ) > 0 ) {
				int i = this.Context.kh().GetAttrCount ( "internalconfig" );
					for ( int n = 0; n < i; n++ ) {
					  Connection.ae (this.Context.lz ("internalconfig", n));
			}
		}
	}
        /// <summary>
        /// Must run before the request it brackets, because it passes TransferredRequest=On to the
        /// connection; the tag in a is written at level 2 only when logfile is non-empty.
        /// </summary>
        protected internal void LogRequest ( String a )
		{
		Connection.ae ( "TransferredRequest=On" );
		
		String text = StringUtil2.Nl ( this.Context.kJ ( "logfile" ), "" );
		
		if ( !StringUtil2.LC ( text ) ) {
			FileLogger.u ( text ).g ( 2, "[Request] {0}", new String[] {a} );
		}
	}
        
	
/// <summary>
/// Called from finally blocks, so it runs after both successful and failed requests. It writes the
/// status line at level 2, then a request block and a response block at level 3.
/// </summary>
protected internal void LogResponse() 
		{
		String text = StringUtil2.Nl ( this.Context.kJ ( "logfile" ), "" );
		
		if ( !StringUtil2.LC ( text ) ) {
		
			FileLogger.u ( text ).g ( 2, "[Response] {0}", new String[] {Connection.ae( "StatusLine" )} );
			
			XmlBuilder text2 = new XmlBuilder ();
			
			text2.XG ("[Request]\r\n[HTTP Headers]\r\n");
			String sentHeaders = Connection.ae ( "SentHeaders" );
			// The empty-token check matters because String.Replace throws on an empty search
			// string. A header such as "Authorization: Bearer abc" is logged as "Authorization:
			// Bearer ****".
			if ( sentHeaders != null && !String.IsNullOrEmpty ( AccessToken ) ) {
				sentHeaders = sentHeaders.Replace ( AccessToken, "****" );
			}
			text2.XG( sentHeaders );
			text2.XG ( Connection.ae ( "TransferredRequest" ) );

			FileLogger.u( text ).m ( 3, text2.ToString() );

			text2.s ( 0 );
			
			// The same builder is reused for the response block: status line, then headers, then
			// body.
			text2.XG ("[Response]\r\n[HTTP Headers]\r\n").XG ( Connection.ae ( "StatusLine" ) ).XG ( "\r\n" );
    	 	text2.XG (Connection.ae ("TransferredHeaders"));
    	 	text2.XG (Connection.ae ("TransferredData"));
    	 	
    	 	FileLogger.u( text ).m ( 3, text2.ToString() );
    	 	
		}
	}
	
		/// <summary>
		/// These callback bodies are empty, so this class takes no action when any of them is
		/// invoked.
		/// </summary>
		public void OnFlagSet ( String a, String c, Boolean d ) 
    		{
    		}

    public void OnValueSet( String a, String b ) 
    		{
    		}

    public void OnCodeSet( int  a, String b ) 
    		{
    		}

     public void OnCodeChanged( int  a, String b ) 
    		{
    		}

    public void OnFlagChanged( String a, Boolean b ) 
    		{
    		}

    public void OnRecordStart( String a, String b, int c, int d, String e ) 
    		{		
    		}

    public void OnRecordField( String a, String b, String c, String d, int e, String f ) 
    		{
    		}

    public void OnRecordEnd( String a, String b, String c, String d, String e, Boolean f ) 
    		{		
    		}

    public void OnCountSet( String a, int b, String c ) 
    		{
    		}

    public void OnDataChunk( int  a, long b, int c, byte[] d ) 
    		{
    		}        		
    }
}
