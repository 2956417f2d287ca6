/*
 * Produces the XML text that an operation works on, taken from one of three sources. If uri is
 * absent, the text input is returned as is. If uri has no host or cannot be parsed, the bytes from
 * fHd.W are decoded as UTF-8. Otherwise an HTTP request is built from the method, data,
 * contenttype and paramname/paramvalue inputs, optionally signed for OAuth 1.0 or 2.0, and its
 * result string is returned. The static strings hold markup declaring the inputs these requests
 * accept.
 */
using System;
using System.Linq; 
using System.Text; 
using rsbip150F;

namespace App.Items
{
  /// <summary>
  /// Holds FetchXmlData together with static input-declaration markup.
  /// </summary>
  internal class XmlRequestHelper
  {
    /// <summary>
    /// Provides a node for every call to xmlops..
    /// </summary>
    protected internal string FetchXmlData(fvx b)
    {
      string uri = b.PK("uri");
      string text = b.PK("text");
      string method = b.PK("method");
      string data;

      // The method is upper-cased so that get, Get and GET match the same branch below.
      if (!fHd.@if(method))
      {
        method = method.ToUpper();
      }

      string version = b.PK("version");

      // At least one of uri and text must be given; when uri is given, text is never read.
      if (fHd.@if(uri) && fHd.@if(text))
      {
        throw new fHx("The uri or text attribute must be specified.");
      }

      //
      //
      // Set Input in ByteArray
      //
      //
      bool flag = false;
      if (!fHd.@if(uri))
      {
        try
        {
          System.Uri parsedUri = new System.Uri(uri);

          string host = parsedUri.Host;
          if (host == null || "".Equals(host))
          {
            flag = true;
          }
          else
          {
            flag = false;
          }
        }
        catch (System.Exception ex)
        {
          string lowerUri = uri.ToLower();
          if (lowerUri.StartsWith("http://") || lowerUri.StartsWith("https://"))
          {
            throw new fvd("getXMLData", fHd.Wf(ex));
          }
          flag = true;
        }

        if (flag)
        {
          byte[] bytes = fHd.W(b, uri);

          try
          {
            // The bytes are decoded as UTF-8 whatever encoding the XML itself declares.
            data = System.Text.Encoding.UTF8.GetString(bytes);
          }
          catch (System.Exception)
          {
            throw new fHx("UTF-8 Encoding is not supported by the current system.");
          }
        }
        else
        {
          //
          // we have a valid URL, we pass our input off
          // so that we can do our inbound rest call....
          //
          fLP request = new fLP(b.Pg());
          // The uri is set now and set again below for GET and DELETE once query parameters have
          // been appended.
          request.G(uri);

          string contentType = b.PK("contenttype");

          data = b.PK("data");

          fcW sm = new fcW();
          if (fHd.@if(data))
          {
            // Pairs are built only when data passes the fHd.@if check, and the paramname and
            // paramvalue counts must match. Pairs are joined as name=value with &, e.g. names a,b
            // with values 1,2 give a=1&b=2. Values go through fsL.D under OAuth 1.0 or 2.0 and
            // through fHd.iV otherwise.
            if (b.PM("paramname") > 0)
            {
              int paramCount = b.PM("paramname");
              int valueCount = b.PM("paramvalue");
              if (paramCount != valueCount)
              {
                throw new fHx("Mismatch between paramname and paramvalue parameters.");
              }

              for (int i = 0; i < paramCount; i++)
              {
                string paramName = b.Ad("paramname", i);
                string paramValue = b.Ad("paramvalue", i);

                if (i > 0)
                {
                  sm.Er("&");
                }

                sm.Er(paramName);
                sm.Er("=");

                if (!fHd.@if(version) &&
                  (version.Equals("1.0") || version.Equals("2.0")))
                {
                  sm.Er(fsL.D(paramValue));
                }
                else
                {
                  sm.Er(fHd.iV(paramValue));
                }
              }
            }
          }

          if (method.Equals("GET") ||
            method.Equals("DELETE"))
          {
            if (sm.m() > 0)
            {
              if (uri.IndexOf('?') > 0)
              {
                uri = uri + "&" + sm.ToString();
              }
              else
              {
                uri = uri + "?" + sm.ToString();
              }
            }

            request.G(uri);
          }
          else if (method.Equals("POST") || method.Equals("PUT"))
          {
            // POST and PUT default the content type to form encoding. Only form-encoded data goes
            // through the same encoders as parameter values; other content types are sent as
            // given, and the joined string becomes the body.
            if (fHd.@if(contentType))
            {
              contentType = "application/x-www-form-urlencoded";
            }

            if (!fHd.@if(data))
            {
              if (contentType.Equals("application/x-www-form-urlencoded"))
              {
                if (!fHd.@if(version) &&
                  (version.Equals("1.0") || version.Equals("2.0")))
                {
                  sm.Er(fsL.D(data));
                }
                else
                {
                  sm.Er(fHd.iV(data));
                }
              }
              else
              {
                sm.Er(data);
              }
            }

            request.J(sm.ToString());
          }

          request.W(contentType);

          try
          {
            // With OAuth 1.0 or 2.0, fsL.F computes an Authorization header from the fsn object
            // built from the inputs, the method and request.J(). request.W() is handed to oauth.cc
            // only when sm.m() is positive.
            if (!fHd.@if(version) &&
              (version.Equals("1.0") || version.Equals("2.0")))
            {
              fsn oauth = fsn.cQ(b);
              oauth.co(contentType);

              if (sm.m() > 0)
              {
                oauth.cc(request.W());
              }
              
              request.J("Authorization", fsL.F(oauth, method, request.J()));
            }

            request.U(method);
          }
          catch (System.Exception ex)
          {
            // if a valid HTTP error has occurred w/
            // the connection, raise it as an exception..
            if (request.S() != null && !request.S().Equals(""))
            {
              // A non-empty request.S() is preferred over the original exception as the message of
              // the fHx that is thrown.
              throw new fHx(request.S());
            }

            throw new fHx(ex);
          }

          // A null request.S() after a call that did not throw is also an error; otherwise that
          // string is the result.
          if (request.S() == null)
          {
            throw new fHx("Unable to do a " + method + " on " + b.PK("uri"));
          }

          data = request.S();
        }
      }
      else
      {
        data = text;
      }

      return data;
    }

    /// <summary>
    /// The version values declared in OAuthInputDefinitions, Disabled, 1.0 and 2.0, match the
    /// checks in FetchXmlData: only 1.0 and 2.0 switch on the alternate encoding and request
    /// signing.
    /// </summary>
    public static string ProtocolName = "pxml";
    public static string NamespaceDeclaration = "<ns name=http://www.melmetro.com/ns?XmlOps/v2/>";
    public static string UriInputDefinition = "<input name=uri desc='The URI of the XML resource to retrieve and parse.'/>";
    public static string TextInputDefinition = "<input name=text desc='XML text.'/>";
	  public static string PathSeparator = "/";
    public static string ConnectionInputDefinitions = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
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
	 "<input name=header:name#            desc='The name for each custom header to pass with the request.' />" +
	 "<input name=header:value#           desc='The value for each custom header to pass with the request.' />" +
     "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
     "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"+
     "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/>" +
     "<input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>";
    public static string OAuthInputDefinitions = "<input name='version' values='Disabled,1.0,2.0' default='Disabled' desc='The OAuth version. Use OAuth to authorize requests.'/>" +
      "<input name='token' desc='The request token for OAuth.'/>" +
      "<input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/>" +
      "<input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' />" +
      "<input name='client_id' desc='The client Id. OAuth 1.0 only.'/>" +
      "<input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>" +
      "<input name='other_options' desc='Other options to control the behavior of OAuth.'/>";
  }
}
