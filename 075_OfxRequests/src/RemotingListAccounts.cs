/*
 * Builds date strings for OFX queries, checks a server's SSL certificate against a configured
 * value, and lists accounts from one card issuer's OFX endpoint. OfxDateFilter walks the query's
 * WHERE condition tree and collects the values compared against the two date columns. It rejects
 * any other column. The static constructor of OfxModuleRegistry registers a handler factory and
 * one operation type once. CertificateAwareResponse holds the state its callbacks fill in:
 * settings, request and response lines, raw certificate bytes and the acceptance flag.
 * ListAccounts sets that state first, then either runs a request built from context inputs or
 * reads a file, and emits one output row per account.
 */
using System;
using System.Net.Sockets;
using System.Data;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;

namespace OfxRequests {
  /// <summary>
  /// Adds two date pseudo-parameters to the base set and answers for them with values taken from
  /// the WHERE condition; every other name goes to the base class.
  /// </summary>
  internal class OfxDateFilter : QueryPartBase {
    public OfxDateFilter() : base()  {
    }

    public override ItemSequence<string> GetParameterNames () 
    {
      // The base names come first, followed by the start and end date names in that order.
      ItemSequence<string> names = base.GetParameterNames();
      names.Add(StartDateField);
      names.Add(EndDateField);
      return names;
    } // GetParameterNames()

    public override string BuildWhereParameter (string name, ProviderOptions options)
    {
      string value = BuildDateCondition(name, options);
      // A null or empty result sends the name to the base class. This covers names that are not
      // date fields, which get "" below, and date fields with no matching comparison.
      if (! (value != null && value.Length > 0)) {
        value = base.BuildWhereParameter(name, options);
      }
      return value;
    }
    /// <summary>
    /// Picks "&gt;" for the start field and "&lt;" for the end field, then collects matching values
    /// from the condition reached through options.p.T().bjf. Each step of that chain is
    /// null-checked, so a query without one yields "".
    /// </summary>
    private string BuildDateCondition(string name, ProviderOptions options)
    {
      if (TextUtil.v(name, StartDateField))
      {
        // Start of the date range: conditions using ">" or ">=".
        DescriptionBuilder sb = new DescriptionBuilder();
        // If any link in the chain is null, the empty builder is returned and BuildWhereParameter
        // falls back to the base.
        if (options.p      != null         && 
            options.p.T()   != null         && 
            options.p.T().bjf != null) 
        { 
          // The root condition starts at depth 0, so the depth limit counts nesting levels below
          // it.
          AppendDateValues(options.p.T().bjf, sb, options.K, 0, ">"); 
        }
        return sb.ToString();
      }
      else if (TextUtil.v(name, EndDateField))
      {
        // End of the date range: conditions using "<" or "<=".
        DescriptionBuilder sb = new DescriptionBuilder();
        if (options.p      != null         && 
            options.p.T()   != null         && 
            options.p.T().bjf != null) 
        { 
          AppendDateValues(options.p.T().bjf, sb, options.K, 0, "<"); 
        }
        return sb.ToString();
      }
      else
      {
        // An empty string signals "not a date field" to BuildWhereParameter.
        return "";
      }      
    }
    /// <summary>
    /// Recurses through composites, visiting N before u, and appends each matching comparison's
    /// value to rb. The depth check runs on entry. For example, (a AND b) AND (c AND d) puts its
    /// comparisons at depth 2 and passes, while one more level of nesting reaches depth 3 and
    /// throws.
    /// </summary>
    static void AppendDateValues (Condition condition, DescriptionBuilder rb, ItemSequence<ParameterDefinition> parameters, int depth, string op) 
    { 
      
      if (depth > 2) {
      	throw new OfxException("OFXQueryValidation", "Complex WHERE clauses are not supported in OFX.");
      }

      if (condition is CompositeCondition)
      {
        CompositeCondition composite = (CompositeCondition)condition;
        AppendDateValues (composite.N, rb, parameters, depth+1, op);
        AppendDateValues (composite.u, rb, parameters, depth+1, op);        
      }
      else
      {
        // Anything that is not a CompositeCondition is cast here, so any other condition type
        // raises InvalidCastException.
        ComparisonCondition comparison = (ComparisonCondition)condition;
        if (CertificateFormatter.OR(comparison.H.m, "dateposted") || CertificateFormatter.OR(comparison.H.m, "dateplaced"))
        {
          // Only the requested direction counts. For the start field, "dateposted > x" and
          // "dateposted >= x" append x, while "dateposted < y" is skipped without an error.
          if (comparison.L.Equals(op) || comparison.L.Equals(op+"="))
          {
            ParameterValue value = comparison.bjp;
            // When bjp.I() holds and definitions were supplied, the definition found by bjp.m
            // replaces the value with its O text, single-quoted. If no definition is found or O is
            // null, the original value is kept.
            if (comparison.bjp.I() && parameters != null) { 
              ParameterDefinition definition = ParameterLookup.q(parameters, comparison.bjp.m);
              if (definition != null && definition.O != null)
              {
                value = new ParameterValue(definition.O.ToString(), ValueKind.SingleQuoted);
              }
            }
            // Every matching comparison appends to the same builder, and no separator is added
            // between values here.
            rb.Wh(value.m);
      		}
        }
        else if (CertificateFormatter.OR(comparison.H.m, "OFXReadFile") || CertificateFormatter.OR(comparison.H.m, "OFXWriteFile"))
        {
          // OK
        }
      	else
      	{
      		// Any other column aborts the whole query, even while the opposite date field is being
      		// built.
      		throw new OfxException("OFXQueryValidation", comparison.H.m + " is not supported within the WHERE clause for OFX.");
      	}
      }
    }

    /// <summary>
    /// These names are matched against incoming parameter names and are also added by
    /// GetParameterNames.
    /// </summary>
    private static string StartDateField = "OFXStartDate";
    private static string EndDateField = "OFXEndDate";
  }
  /// <summary>
  /// Produces OfxDelegatingSource handlers; an instance is registered by OfxModuleRegistry's static
  /// constructor.
  /// </summary>
  internal sealed class DateFilterFactory : QueryFactoryBase {
    public override DataSourceBase CreateHandler () { return new OfxDelegatingSource(); }
  }


  internal class OfxModuleRegistry {
      public static bool ApiEnabled = false;
      public static bool TraceEnabled = false;
      public static string[] ExtraArgs = null;
      public static string[] ReservedNames = null;
      /// <summary>
      /// Static field initializers run before the static constructor body, so this table exists
      /// when the constructor adds to it.
      /// </summary>
      public static MapTable<string, System.Type> TypeRegistry = new MapTable<string, System.Type>();
      public static MapTable<string, System.Type> PendingTypes = null;
      public static ServiceSettings Settings = new ServiceSettings();

      /// <summary>
      /// Runs once, on first access to any static member, so the factory and the type entry are
      /// each registered once.
      /// </summary>
      static OfxModuleRegistry()
      {
        ServiceHost.N (new DateFilterFactory());
          TypeRegistry.d ("MELMETRO.OFXADOOPS.GETOFXDATA", typeof(OfxOperation));
      }
  }

  internal class CertificateAwareResponse {

    /// <summary>
    /// Any exception is swallowed, so a logging failure never changes or interrupts a certificate
    /// decision. The write is attempted only when StringUtil.UL(logFile) is false.
    /// </summary>
    public static void LogCertificateDecision (string logFile, string expectedCert, byte[] certBytes, bool accepted)
    {
      try
      {
        if (! StringUtil.UL(logFile)) 
        {
          LogWriter log = LogWriter.o(logFile);
          if (log != null)
          {
            log.w(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", expectedCert, StringUtil.UM(certBytes), StringUtil.UX(accepted));   
          }
        }
      }
      catch (System.Exception)
      {
      }
    }
    
    /// <summary>
    /// A null context returns the caller's default without logging. Otherwise the pinned value and
    /// the log path come from the "sslcert" and "logfile" inputs.
    /// </summary>
    public static bool CheckCertificate (ProcedureContext context, byte[] certBytes, bool defaultResult)
    {
      if (context == null)
      {
        return defaultResult;
      }

      string  expectedCert = context.JK ("sslcert");
      string  logFile = context.JK ("logfile");
      return MatchCertificate (expectedCert, logFile, certBytes, defaultResult);
    }

    /// <summary>
    /// Tries the checks in a fixed order. An empty or "trusted" value gives the default, "*" gives
    /// true, then come the two CertificateInfo string matches, an RSA public key in PEM form, a
    /// certificate in PEM form, and finally loading the value itself. Any exception yields false,
    /// and each outcome is logged exactly once.
    /// </summary>
    public static bool MatchCertificate (string expectedCert, string logFile, byte[] certBytes, bool defaultResult)
    {
      bool certReceived = defaultResult;
      
      string pinned = "";
      
      try
      {
        pinned = expectedCert;
        // ToLower lets the connector's default 'TRUSTED' land here, so the caller's defaultResult
        // decides.
        if (pinned== null || pinned.Length == 0 || pinned.ToLower().Equals("trusted"))
        {
          LogCertificateDecision (logFile, pinned, certBytes, certReceived);
          return certReceived;
        }
        else if (pinned.Equals("*"))
        {
          LogCertificateDecision (logFile, pinned, certBytes, true);
          return true;
        }
        CertificateInfo cert = new CertificateInfo();
        cert.R(certBytes);
        
        if (TextUtil.v(pinned, cert.N())) {
          // Valid certificate!!
          certReceived = true;
        }
        else if (TextUtil.v(pinned, cert.q()))
        {
          // Valid certificate!!
          certReceived = true;
        } 
        else if (pinned.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
        {
          // Force Unix format.
          string normalized = pinned.Replace(" ", "\r\n");
          // Worked example: a key pasted on one line with spaces first has every space turned into
          // CRLF, giving "-----BEGIN\r\nRSA\r\nPUBLIC\r\nKEY-----". This Replace then restores
          // "-----BEGIN RSA PUBLIC KEY-----", and the END line is restored the same way.
          normalized = normalized.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
          // Take off extraneous newlines.
          if (normalized.StartsWith("\r")) {
            // A leading space in the pasted text becomes a leading CRLF; its CR and its LF are
            // checked separately.
            normalized = TextUtil.f(normalized, 1);
          }
          if (normalized.StartsWith("\n")) {
            normalized = TextUtil.f(normalized, 1);
          }            
          // A trailing CRLF is ensured, because the comparison below is an exact, case-sensitive
          // string match against cert.d().
          if (!normalized.EndsWith("\r\n")) {
            normalized += "\r\n";
          }                

          // Compare the string version of the public key.
          certReceived = false;
          if (cert.d().Equals(normalized))
          {
            certReceived = true;
          }            
        }
        else if (pinned.StartsWith("-----BEGIN CERTIFICATE-----"))
        {
          // Force Unix format.
          string normalized = pinned.Replace(" ", "\r\n");
          // Same idea for certificates: "-----BEGIN\r\nCERTIFICATE-----" becomes "-----BEGIN
          // CERTIFICATE-----" again, and likewise for the END line.
          normalized = normalized.Replace("\r\nCERTIFICATE", " CERTIFICATE");
          // Take off extraneous newlines.
          if (normalized.StartsWith("\r")) {
            normalized = TextUtil.f(normalized, 1);
          }
          if (normalized.StartsWith("\n")) {
            normalized = TextUtil.f(normalized, 1);
          }           
          if (!normalized.EndsWith("\r\n")) {
            normalized += "\r\n";
          }                

          // Compare the PEM version of the cert.
          byte[] pemBytes = new System.Text.ASCIIEncoding().GetBytes(normalized);
          // The ASCII bytes of the normalized PEM must equal certBytes byte for byte. A length
          // mismatch decides without looping, and a null certBytes throws and ends in the catch.
          certReceived = true;
          if (pemBytes.Length != certBytes.Length)
          { 
            certReceived = false;
          }      
          else
          {
            for (int i = 0; i < certBytes.Length; i++)
            {
              if (certBytes[i] != pemBytes[i])
              {
                certReceived = false;
                break;
              }      
            }
          }
        }
        else
        {
          // Otherwise load the given certificate and compare its encoded bytes.
          certReceived = true;
          // A fresh CertificateInfo is loaded with N(pinned), and its v() bytes must equal
          // certBytes exactly. If loading throws, the catch below makes the result false.
          cert = new CertificateInfo();
          cert.N(pinned);        
          if (cert.v().Length != certBytes.Length)
          { 
            certReceived = false;
          }      
          else
          {
            for (int i = 0; i < certBytes.Length; i++)
            {
              if (certBytes[i] != cert.v()[i])
              {
                certReceived = false;
                break;
              }      
            }
          }        
        }
      }
      //it's not a valid certificate
      catch (System.Exception) {
        // Any failure in the checks above rejects the certificate, whatever the default was.
        certReceived = false;
      }
      // The logged expected value is pinned, which still holds the original expectedCert string.
      LogCertificateDecision (logFile, pinned, certBytes, certReceived);
      return certReceived;
    }

    /// <summary>
    /// Intentionally empty.
    /// </summary>
    public void ReportProgress (string uri, int code, string details) {}
    public void AddResponseLine(int index, string line) {
      ResponseLines.Add (line);
    }
    
    /// <summary>
    /// accepted is in/out: its first element carries the default in and the decision out, and the
    /// decision is also stored on CertificateAccepted. If anything throws, both stay unchanged and
    /// ResponseBytes is not set.
    /// </summary>
    public void ProcessResponse(byte[] certBytes, string uri, string host, string details, bool[] accepted) {
      try {
        CertificateAccepted = accepted[0] = CheckCertificate(ConnectionSettings, certBytes, accepted[0]);
        
        // Keep a copy of the raw bytes of the certificate.
        ResponseBytes = certBytes;
      } catch (System.Exception) {
      }
    }
    
    public void AddRequestLine (string line) {
      RequestLines.Add (line);
    }
    /// <summary>
    /// Collects the strings passed to AddRequestLine, in call order.
    /// </summary>
    protected internal ResultBag RequestLines = new ResultBag();
    /// <summary>
    /// Must be assigned before ProcessResponse runs; while it is null, certificates get the
    /// caller's default.
    /// </summary>
    protected internal ProcedureContext ConnectionSettings = null;
    protected internal byte[] ResponseBytes = null;
    protected internal ResultBag ResponseLines = new ResultBag();
    /// <summary>
    /// Starts true, so it reads as accepted until ProcessResponse records a decision.
    /// </summary>
    protected internal bool CertificateAccepted = true;
  }
  
  /// <summary>
  /// Adds account listing for a fixed OFX endpoint to the certificate-aware base.
  /// </summary>
  internal class AmexOfxConnector : CertificateAwareResponse, IProcedure, IAccountSource {
    /// <summary>
    /// Returns the XML description of the operation: the fixed endpoint, organization, FI id and
    /// app identifiers, followed by the user, proxy, firewall, SSL and output inputs and the
    /// account outputs.
    /// </summary>
    public string GetConnectorInfo() {
      DescriptionBuilder sb = new DescriptionBuilder();
      
      sb.Wh ("<rsb:info desc='Lists account information and available services for account accessible by the user.'>");
      sb.Wh (OfxSchema.OfxNamespaceDeclaration);
      sb.Wh (OfxSchema.FiUrlParameter("https://online.americanexpress.com/myca/ofxdl/desktop/desktopDownload.do?request_type=nl_ofxdownload"));
      sb.Wh (OfxSchema.OrgNameParameter ("AMEX"));
      sb.Wh (OfxSchema.FiIdParameter ("3101"));
      sb.Wh (OfxSchema.AppIdParameter ("QWIN"));
      sb.Wh (OfxSchema.AppVersionParameter ("1400"));
      sb.Wh (OfxSchema.UserInput);

      sb.Wh (OfxSchema.PasswordInput);
      sb.Wh (OfxSchema.OfxVersionInput);
      sb.Wh (OfxSchema.MaxRowsInput);
      sb.Wh (OfxSchema.OfxFileInputs);
      sb.Wh (OfxSchema.LogFileInput);
      sb.Wh (OfxSchema.ClientUidInput);
      sb.Wh (OfxSchema.OutputAggInput);
      
      sb.Wh ("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");

      sb.Wh ("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      sb.Wh ("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

      // The default 'TRUSTED' makes MatchCertificate fall back to the caller's default result.
      sb.Wh ("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
      sb.Wh ("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
      sb.Wh (OfxSchema.AccountOutputs);
      sb.Wh ("</rsb:info>");

      return sb.ToString();
    }
    
    /// <summary>
    /// Any exception, including OfxException raised inside, ends up as a ProcedureException.
    /// </summary>
    public void ListAccounts (ProcedureContext context) {
      try
      {
        OfxRequestBuilder goff = new OfxRequestBuilder();
        // Set before this object is handed to goff.d and before the request runs, because
        // ProcessResponse reads ConnectionSettings.
        ConnectionSettings=context;
        goff.d(this);
                
        // When StringUtil.UL holds for "ofxreadfile", a request is configured and sent; otherwise
        // the data is loaded from that file.
        if (StringUtil.UL(context.JK("ofxreadfile"))) 
        {
          // Set connection parameters (includes proxy/firewall settings)
          goff.Fq (context.JK("fi_url"));
          goff.Fd (context.JK("fi_orgname"));
          goff.Z (context.JK("fi_id"));
          goff.Fr (context.JK ("appid"));
          goff.Fu (context.JK ("appversion"));
          goff.FE (context.JK ("user"));
          goff.Fy (context.JK ("password"));
            
          if (!StringUtil.UL(context.JK("logtofile")))
          {
            goff.FH ("AllowHTTPCompression=false");
            goff.FH ("RecordToFile=" + context.JK ("logtofile"));          
          }
          
          if (!StringUtil.UL(context.JK("ClientUID"))) 
            goff.FH ("ClientUID=" + context.JK("ClientUID"));
          
          // Only a positive value reaches Fg; zero or negative leaves Fg uncalled.
          int timeout = NumberUtil.d (context.JK("timeout"));
          if (timeout > 0)
          {
            goff.Fg (timeout);
          }
          
          // The value must equal exactly "true" here; the same test excludes the manual proxy
          // block below.
          if (context.JK("proxy_auto").Equals("true"))
          { 
            goff.FH ("RaiseProxyReadErrors=false");
            goff.FH ("ProxyAutoDetect=true");	    		
          }
          
          if (!StringUtil.UL(context.JK("proxy_server")) && !context.JK("proxy_auto").Equals("true"))
          { 
            goff.FH ("ProxyServer=" +context.JK("proxy_server"));
            goff.FH ("ProxyPort=" + context.JK("proxy_port")); 
           
            string proxyscheme = context.JK("");        
            if (!StringUtil.UL(proxyscheme)) 
            {
              if (TextUtil.v(proxyscheme, "basic"))
                goff.FH ("ProxyAuthScheme=0");
              else if (TextUtil.v(proxyscheme, "digest"))
                goff.FH ("ProxyAuthScheme=1");
              else if (TextUtil.v(proxyscheme, "proprietary"))
                goff.FH ("ProxyAuthScheme=2");
              else if (TextUtil.v(proxyscheme, "none"))
                goff.FH ("ProxyAuthScheme=3");
              else if (TextUtil.v(proxyscheme, "ntlm"))
                goff.FH ("ProxyAuthScheme=4");       
            }
                    
            if (!StringUtil.UL(context.JK("proxy_user")))
              goff.FH ("ProxyUser=" + context.JK("proxy_user"));
            if (!StringUtil.UL(context.JK("proxy_password")))
              goff.FH ("ProxyPassword=" + context.JK("proxy_password")); 
            
            string proxyauthtoken = context.JK("proxy_authtoken");        
            if (!StringUtil.UL(proxyauthtoken)) 
              goff.FH ("ProxyAuthorization=" + proxyauthtoken);
                      
            string proxyssl = context.JK ("proxy_ssltype");
            // The SSL type is mapped to 0-3; an unrecognized value sends nothing.
            if (TextUtil.v(proxyssl, "auto"))
              goff.FH ("ProxySSLType=0");
            else if (TextUtil.v(proxyssl, "always"))
              goff.FH ("ProxySSLType=1");
            else if (TextUtil.v(proxyssl, "never"))
              goff.FH ("ProxySSLType=2");
            else if (TextUtil.v(proxyssl, "tunnel"))
              goff.FH ("ProxySSLType=3");              
          }
          
          // Firewall settings are applied only when a server is given. goff.k() is called first,
          // the password is passed only together with a user, and an unrecognized type leaves FF
          // uncalled.
          string firewall_server = context.JK("firewall_server");
          if (!StringUtil.UL(firewall_server))
          {
            goff.k();
                        
            goff.FA (firewall_server);
            goff.FI(NumberUtil.d(context.JK("firewall_port")));           
            
            string firewall_user = context.JK("firewall_user");
            if (!StringUtil.UL(firewall_user))
            {
              goff.FM (firewall_user);
              goff.Fl (context.JK("firewall_password"));
            }
            
            string firewall_type = context.JK("firewall_type");
            if (TextUtil.v(firewall_type, "none")) {
              goff.FF (0);
            } else if (TextUtil.v(firewall_type, "tunnel")) {
              goff.FF (1);
            } else if (TextUtil.v(firewall_type, "socks4")) {
              goff.FF (2);
            } else if (TextUtil.v(firewall_type, "socks5")) {
              goff.FF (3);
            }                     
          }
          
          // Each "internalconfig" entry is passed to FH in index order, with the count taken from
          // Jh().Sb.
          if (context.Jm("internalconfig") > 0)
          {
            int size = context.Jh().Sb ("internalconfig");
            for (int i=0; i < size; i++)
            {
              goff.FH (context.hO ("internalconfig", i));
            }
          }
           
          // The failure is captured rather than thrown, so the response logging and the
          // ofxwritefile step still run before it is rethrown.
          OfxException exception = null;
           
          string logfile = StringUtil.R(context.JK ("logfile"), "");
                
          try
          {
            if (! StringUtil.UL(logfile))
            {
              LogWriter.o(logfile).w(2, "[Request] {0} {1}", "GET", goff.u());                                
            }

            goff.Y();  
          }
          catch (System.Exception e)
          {
            // The message combines the ListAccounts prefix with ExceptionInfo.u(e).
            exception = new OfxException ("ListAccounts:" + ExceptionInfo.u(e), ExceptionInfo.d(e));
          }
          finally
          {
            // Runs on success and failure alike, logging the status line, sent headers and
            // request, and received headers and data.
            if (! StringUtil.UL(logfile))
            {
              LogWriter.o(logfile).w(2, "[Response] {0}", goff.FH ("StatusLine"));
              LogWriter.o(logfile).M (3, "[Request]\r\n[HTTP Headers]\r\n" + goff.FH ("SentHeaders") + "\r\n" + goff.FH ("TransferredRequest"));
              LogWriter.o(logfile).M (3, "[Response]\r\n[HTTP Headers]\r\n" + goff.FH ("StatusLine") + "\r\n" + goff.FH ("TransferredHeaders") + "\r\n" + goff.FH ("TransferredData"));              
            }
          }                                         

          // write out the result data
          if (! StringUtil.UL(context.JK("ofxwritefile")))
          {
            // Runs even after a failed request, before the captured exception is rethrown.
            goff.Ft (context.JK("ofxwritefile"));
          }
          
          // Rethrown only after logging and the file write; the outer catch keeps only its
          // Message.
          if (exception != null) {
            throw exception;
          }
        } // ofxreadfile
        else 
        {
          // Read the data from a file
          goff.FP (context.Jb(context.JK("ofxreadfile")));
        }

        // Trace with filter_maxrows "2": rows are emitted for ia 0, 1 and 2, and the loop breaks
        // at ia 3.
        for (int ia = 0; ia < goff.P(); ia++)
        {
          if (! StringUtil.UL(context.JK("filter_maxrows")) && ia > StringUtil.UU(context.JK("filter_maxrows")))
            break;
          context.hi ("accounttype", goff.A(ia));
          // Only the exact value "TRUE" outputs aggregates; otherwise an empty string keeps the
          // column present on every row.
          if (context.JK ("outputagg").Equals ("TRUE")) {
            context.hi ("aggregate", goff.l(ia));
          } else {
            context.hi ("aggregate", "");
          }
          context.hi ("bankid", goff.I(ia));
          context.hi ("branchid", goff.M(ia));
          // Boolean fields are written as the strings "true" and "false".
          context.hi ("checking", goff.q(ia) ? "true" : "false");
          context.hi ("description", goff.u(ia));
          context.hi ("id", goff.g(ia));
          context.hi ("istransferdest", goff.H(ia) ? "true" : "false");
          context.hi ("istransfersrc", goff.P(ia) ? "true" : "false");
          context.hi ("key", goff.v(ia));
          context.hi ("phone", goff.j(ia));
          context.hi ("servicetype", goff.B(ia));
          context.hi ("status", goff.N(ia));
          context.hi ("supportdownload", goff.s(ia) ? "true" : "false");
          context.hi ("usproducttype", goff.w(ia));             
          // Called once per account, after all of its values are set.
          context.JS();
        } // for             
      }
      catch (System.Exception e)
      {
        // Only the message is carried over; the original exception object is not passed on.
        throw new ProcedureException(e.Message);
      }
    }
  }
}
