/*
 * Copies OAuth and related properties from the _connection object held by the language service
 * into the connection passed in, renaming each key on the way, e.g. oauthclientid becomes
 * client_id. A key is copied only when StringHelper2.wU is false for its value, so unset
 * properties leave the target as it was. UseHTTPKeepAlive is always set to true, and
 * StringHelper2.NN is called with both objects last.
 */
using System.Data.Common;
using System.Windows.Forms;
using System.Security;

namespace DataAccess
{
  internal class OAuthSettingsWriter
  {
    internal static byte[] SharedBytes;

    /// <summary>
    /// ScriptBase.Initialize calls this with its Connection, after StringHelper2.cg has run.
    /// </summary>
    public static void ApplyOAuthSettings( ExecutionContext request, ColumnDefinition _connection )
    {
      ScriptingService gls = (ScriptingService) request.vl( "language.service" );
      ColumnDefinition connProps = (ColumnDefinition) gls.vv( "_connection" );

      #region

      if( !StringHelper2.wU( connProps.CB( "oauthclientid" ) ) )
      {
        _connection.kz( "client_id", connProps.CB( "oauthclientid" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "oauthclientsecret" ) ) )
      {
        _connection.kz( "client_secret", connProps.CB( "oauthclientsecret" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "oauthaccesstoken" ) ) )
      {
        _connection.kz( "oauthaccesstoken", connProps.CB( "oauthaccesstoken" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "OAuthLaunchBrowserCmd" ) ) )
      {
        _connection.kz( "launch_browser_cmd", connProps.CB( "OAuthLaunchBrowserCmd" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "oauthusejwt" ) ) )
      {
        _connection.kz( "oauth_use_jwt", connProps.CB( "oauthusejwt" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "OAuthJWTIssuer" ) ) )
      {
        _connection.kz( "jwt_issuer", connProps.CB( "OAuthJWTIssuer" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "OAuthJWTSubject" ) ) )
      {
        _connection.kz( "jwt_subject", connProps.CB( "OAuthJWTSubject" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "OAuthJWTValidityTime" ) ) )
      {
        _connection.kz( "jwt_validity_time", connProps.CB( "OAuthJWTValidityTime" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "OAuthJWTCertType" ) ) )
      {
        _connection.kz( "jwt_cert_store_type", connProps.CB( "OAuthJWTCertType" ) );
      }

      // A certificate also forces oauth_use_jwt to true; because this block runs after the
      // oauthusejwt copy, it overrides an explicit false.
      if( !StringHelper2.wU( connProps.CB( "OAuthJWTCert" ) ) )
      {
        _connection.kz( "jwt_cert_store", connProps.CB( "OAuthJWTCert" ) );

        _connection.kz("oauth_use_jwt", "true");
      }

      if( !StringHelper2.wU( connProps.CB( "OAuthJWTCertPassword" ) ) )
      {
        _connection.kz( "jwt_cert_store_password", connProps.CB( "OAuthJWTCertPassword" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "OAuthJWTCertSubject" ) ) )
      {
        _connection.kz( "jwt_cert_subject", connProps.CB( "OAuthJWTCertSubject" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "InternalConfig" ) ) )
      {
        _connection.kz( "internalconfig", connProps.CB( "InternalConfig" ) );
      }

      if( !StringHelper2.wU( connProps.CB( "RecordToFile" ) ) )
      {
        _connection.kz( "recordtofile", connProps.CB( "RecordToFile" ) );
      }

      // Set whatever the source properties hold.
      _connection.kz("UseHTTPKeepAlive", "true");
      #endregion

      StringHelper2.NN( _connection, connProps );
    }
  }
}
