using System;
using System.Text;

namespace AttributeFormatters
{
  internal class XmlRequestBase
  {
    public static String ConnectorPrefix = "pxml";
    public static String NamespaceDeclaration = "<ns name=http://www.ops-namespace.example/ns?XmlOps/v2/>";
    public static String UriInputDefinition =
      "<input name=uri desc='The URI of the XML resource to retrieve and parse.'/>";
    public static String TextInputDefinition = "<input name=text desc='XML text.'/>";
    public static String RootPath = "/";
    /// <summary>
    /// GetXmlData.Describe concatenates this block, so the header, internalconfig and Kerberos
    /// entries appear in that operation's description. UpdateEntity writes out only the timeout,
    /// proxy and firewall part inline.
    /// </summary>
    public static String CommonOptionsDefinition =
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
      "<input name=header:name#            desc='The name for each custom header to pass with the request.' />" +
      "<input name=header:value#           desc='The value for each custom header to pass with the request.' />" +
      "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
      "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
      "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/>" +
      "<input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>";
    /// <summary>
    /// FetchSource compares version with "1.0" and "2.0" exactly. Disabled, or any other value,
    /// skips the OAuthFlowRunner and OAuthClient calls.
    /// </summary>
    public static String OAuthInputDefinition =
      "<input name='version' values='Disabled,1.0,2.0' default='Disabled' desc='The OAuth version. Use OAuth to authorize requests.'/>" +
      "<input name='token' desc='The request token for OAuth.'/>" +
      "<input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/>" +
      "<input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' />" +
      "<input name='client_id' desc='The client Id. OAuth 1.0 only.'/>" +
      "<input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>" +
      "<input name='other_options' desc='Other options to control the behavior of OAuth.'/>";


    protected internal string FetchSource(IExecutionContext context)
    {
      string uri = context.Ld("uri");
      string text = context.Ld("text");
      string method = context.Ld("method");

      // Upper-casing lets inputs such as "get" or "Post" match the exact comparisons with "GET",
      // "POST", "PUT" and "DELETE" below.
      if (!ParseHelper.ak(method))
        method = method.ToUpper();

      string version = context.Ld("version");


      // The operation fails only when both inputs pass ParseHelper.ak. Otherwise uri takes
      // precedence, and text is used only in the final else branch.
      if (ParseHelper.ak(uri) && ParseHelper.ak(text))
        throw new NEG("The uri or text attribute must be specified.");

      bool isLocalSource = false;

      // Retrieve the XML data.
      string xml;

      if (!ParseHelper.ak(uri))
      {
        try
        {
          // A file URI with no host name has an empty Host and is treated as local. An http or
          // https URI that has a host name takes the HttpRequest path.
          Uri parsedUri = new Uri(uri);
          string host = parsedUri.Host;
          if (host == null || "".Equals(host))
          {
            isLocalSource = true;
          }
          else
          {
            isLocalSource = false;
          }
        }
        catch (Exception e)
        {
          string lcuri = uri.ToLower();
          if (lcuri.StartsWith("http://") || lcuri.StartsWith("https://"))
            throw new OperationException("getXMLData", ParseHelper.kg(e));
          isLocalSource = true;
        }

        if (isLocalSource)
        {
          byte[] buf = ParseHelper.b(context, uri);

          try
          {
            xml = System.Text.Encoding.UTF8.GetString(buf);
          }
          catch (Exception)
          {
            throw new NEG("UTF-8 Encoding is not supported by the current system.");
          }
        }
        else
        {
          HttpRequest rq = new HttpRequest(context.NW());
          rq.g(uri);

          string contenttype = context.Ld("contenttype");
          string data = context.Ld("data");

          DescriptionBuilder sb = new DescriptionBuilder();

          // Parameter pairs are added to sb only when ParseHelper.ak(data) holds. When data is
          // given, paramname and paramvalue are not read at all.
          if (ParseHelper.ak(data))
          {
            //
            // Verify that paramname/paramvalue are properly balanced.
            //
            if (context.NZ("paramname") > 0)
            {
              int pnc = context.NZ("paramname");
              int pvc = context.NZ("paramvalue");

              if (pnc != pvc)
              {
                throw new NEG("Mismatch between paramname and paramvalue parameters.");
              }

              // For each pair, sb.LH receives "&" before every pair except the first, then the
              // name as given, "=", and the value. The value is first encoded by OAuthFlowRunner.a
              // for version 1.0 or 2.0, or by ParseHelper.aV otherwise.
              for (int c = 0; c < pnc; ++c)
              {
                String n = context.Rp("paramname", c);
                String v = context.Rp("paramvalue", c);

                if (c > 0)
                  sb.LH("&");

                sb.LH(n);
                sb.LH("=");

                if (!ParseHelper.ak(version) && (version.Equals("1.0") || version.Equals("2.0")))
                {
                  sb.LH(OAuthFlowRunner.a(v));
                }
                else
                {
                  sb.LH(ParseHelper.aV(v));
                }
              }
            }
          }

          // Add the arguments to the URL if one isn't specified.
          // This presumes that it is URL encoded!
          if (method.Equals("GET") || method.Equals("DELETE"))
          {
            // For GET and DELETE the builder text is appended to the uri. "&" is used when a '?'
            // appears after position 0, so a uri already carrying ?x=1 is extended, and "?" is
            // used otherwise.
            if (sb.q() > 0)
            {
              if (uri.IndexOf('?') > 0)
              {
                uri = uri + "&" + sb;
              }
              else
              {
                uri = uri + "?" + sb;
              }
            }

            rq.g(uri);
          }
          else if (method.Equals("POST") || method.Equals("PUT"))
          {
            // POST and PUT fall back to application/x-www-form-urlencoded. With that content type,
            // data is encoded like the parameter values; any other type passes data to sb.LH
            // unchanged. Methods outside these four, such as MERGE, add neither a query nor a
            // body.
            if (ParseHelper.ak(contenttype))
            {
              contenttype = "application/x-www-form-urlencoded";
            }

            if (!ParseHelper.ak(data))
            {
              if (contenttype.Equals("application/x-www-form-urlencoded"))
              {
                if (!ParseHelper.ak(version) && (version.Equals("1.0") || version.Equals("2.0")))
                {
                  sb.LH(OAuthFlowRunner.a(data));
                }
                else
                {
                  sb.LH(ParseHelper.aV(data));
                }
              }
              else
              {
                sb.LH(data);
              }
            }

            rq.w(sb.ToString());
          }

          // contenttype is only defaulted inside the POST/PUT branch. For every other method, rq.J
          // receives the input value as given.
          rq.J(contenttype);

          try
          {
            // For OAuth, the client gets the contenttype, and also gets rq.cc when sb.q is above
            // zero. The Authorization value is then computed by OAuthFlowRunner.I from the client,
            // the method and rq.cr.
            if (!ParseHelper.ak(version) && (version.Equals("1.0") || version.Equals("2.0")))
            {
              OAuthClient o = OAuthClient.cM(context);

              o.cc(contenttype);

              if (sb.q() > 0)
              {
                o.g(rq.cc());
              }

              rq.e("Authorization", OAuthFlowRunner.I(o, method, rq.cr()));
            }

            rq.M(method);
          }
          catch (Exception e)
          {
            // If the request throws, a non-empty rq.b is raised as the NEG message instead of the
            // original exception. Otherwise the exception e is wrapped in NEG.
            if (rq.b() != null && !rq.b().Equals(""))
              throw new NEG(rq.b());
            throw new NEG(e);
          }

          // Had any kind of error - return it.
          if (rq.b() == null)
          {
            // The message uses the uri input as given, not the uri with the query string appended.
            throw new NEG("Unable to do a " + method + " on " + context.Ld("uri"));
          }

          xml = rq.b();
        }
      }
      else
      {
        // The text input is returned as is, with no parsing or re-encoding.
        xml = text;
      }

      return xml;
    }
  }
}
