/*
 * Shared base for the NetSuite commands. It keeps one SOAP client per instance, validates required
 * settings and the web services URL, authenticates with session cookies or a passport header, and
 * builds the preferences header. It also loads schema metadata. The settings checks, URL helpers,
 * Authenticate and InitializeMetadata read the executionContext field, so a command must assign it
 * before calling them. Metadata loading runs under a static lock: versions already registered with
 * SchemaImporter are skipped; otherwise .xsd files cached in a per-version folder are imported, or
 * the WSDL and its imported schemas are downloaded, cached and imported. The type references are
 * then linked.
 */
namespace NetSuiteConnector 
{
using System;
using System.IO;

internal class NetSuiteConnectorBase  : CertificateValidator 
{
    /// <summary>
    /// Created on demand by Authenticate and kept for the life of the instance, so repeated Connect
    /// calls reuse one client and only call its Connect again.
    /// </summary>
    protected internal SoapServiceClient2 Soap = null; 
    protected internal string ServiceNamespace = "";
    protected internal string CookieText = "";
    protected internal string Prefix = "";

    protected internal ColumnList Headers = new ColumnList();

    protected internal ColumnMap Parameters = new ColumnMap();
	
    /// <summary>
    /// Assigning the static OutputSpec here changes it for every reader of that field, not just
    /// this instance; SetAccepted(false) is called on the certificate validator base each time.
    /// </summary>
    public  NetSuiteConnectorBase() 
    {
        OutputSpec = "";
        this.SetAccepted(false);
    }

    /// <summary>
    /// Null and empty both fail; the error uses the Core source with the setting name filled into
    /// Specify a value for {0}.
    /// </summary>
    public void RequireSetting(string c)
    {
        bool g = !ValueHelper.IsNullOrEmpty((string)this.executionContext.GetValue(c));
        if (!g)
        {
            string u = "Core";
            string x = "Specify a value for {0}";
            object[] l = new object[1];
            l[0] = c;
            throw ErrorFactory.Create(u, x, l);
        }
    }

    /// <summary>
    /// Same rule as the overload above, applied to one indexed entry only; other indices of the
    /// setting are not examined.
    /// </summary>
    public void RequireSetting(string c, int g)
    {
        bool l = !ValueHelper.IsNullOrEmpty((string)this.executionContext.GetValue(c, g));
        if (!l)
        {
            string x = "Core";
            string y = "Specify a value for {0}";
            object[] u = new object[1];
            u[0] = c;
            throw ErrorFactory.Create(x, y, u);
        }
    }

    public   string GetServiceUrl() 
    {
        string c =  this.executionContext.GetValue("webservicesurl");
        string g;

        bool l = !c.StartsWith("http://");
        if (!l)
        {
            throw ErrorFactory.Create("Core", "An HTTPS URL must be used in order to connect to NetSuite Web Services.");
        }
        l = c.StartsWith("https://");
        if (!l)
        {
            c = "https://" + c;
        }
        
        l = StringHelper.Substring(c, 8).IndexOf('/') <= 0;
        if (!l)
        {
            throw ErrorFactory.Create("Core", "Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.");
        }

        g = c;
        return g;
    }

    /// <summary>
    /// Builds on the validated root, so it throws for exactly the URLs GetServiceUrl rejects;
    /// version 2013_1 adds /services/NetSuitePort_2013_1.
    /// </summary>
    public   string GetPortUrl() 
    {
        string c =  GetServiceUrl() + "/services/NetSuitePort_" + this.executionContext.GetValue("version");
        string g = c;
        return g;
    }

    /// <summary>
    /// Returns a new client on every call, built from the context's HTTP settings merged with its
    /// proxy settings and with authscheme forced to NONE. The caller must close it, as
    /// InitializeMetadata does in its finally blocks.
    /// </summary>
    protected internal SoapServiceClient CreateServiceClient() 
    {
        SearchRecord c =  this.executionContext.CreateHttpSettings();
        c.Merge(this.executionContext.GetProxySettings());
        c.Set("authscheme", "NONE");
        SoapServiceClient g = new SoapServiceClient(c);
        return g;
    }

    /// <summary>
    /// Equivalent to Authenticate(true): cookies are used when present, otherwise user, password
    /// and accountid become mandatory.
    /// </summary>
    public void Connect() 
    {
        this.Authenticate(true);
    }

    /// <summary>
    /// With the flag false only the client and the namespaces are set up. With it true, a non-empty
    /// cookies setting takes precedence, and credentials are then not checked at all.
    /// </summary>
    public void Authenticate(bool c) 
    {
        bool g = !(Soap == null);
        if (!g)
        {
            Soap = new SoapServiceClient2(this.executionContext);
        }

        Soap.Connect();
        g = (!c || ValueHelper.IsNullOrEmpty(this.executionContext.GetValue("cookies")));
        if (!g)
        {
            // Each piece is split on its first equals sign: a=1;b=x=y yields header a with value 1
            // and header b with value x=y, while a piece without an equals sign is skipped.
            string[] l =  ValueHelper.Split(this.executionContext.GetValue("cookies"), ';');
            int u = 0;
            for (; u < l.Length; u++)
            {
                string x =  l[u];
                g = x.IndexOf('=') == -1;
                if (g)
                {
                    continue;
                }
                string y = StringHelper.Substring(x, 0, x.IndexOf('='));
                string ac = "";
                ac = StringHelper.Substring(x, x.IndexOf('=') + 1);
                Soap.AddTransportHeader(y, ac);
            }
        }
        else
        {
            g = !c;
            if (!g)
            {
                // All three of user, password and accountid must be non-empty; roleid is optional.
                g = (!ValueHelper.IsNullOrEmpty(this.executionContext.GetValue("user")) && !ValueHelper.IsNullOrEmpty(this.executionContext.GetValue("password")) && !ValueHelper.IsNullOrEmpty((string)this.executionContext.GetValue("accountid")));
                if (!g)
                {
                    throw ErrorFactory.Create("Core", "Specify the user, password, and account Id to authenticate to NetSuite.");
                }
                // The role line is added only when roleid is set, and every value is XML-encoded
                // before it is placed into the passport template.
                string ac = !ValueHelper.IsNullOrEmpty((string)this.executionContext.GetValue("roleid")) ? "      <platformCore:role internalId=\"" + ValueHelper.XmlEncode((string)this.executionContext.GetValue("roleid")) + "\"/>\r\n" : "";
                string ad = "    <platformMsgs:passport>\r\n      <platformCore:email>{0}</platformCore:email>\r\n      <platformCore:password>{1}</platformCore:password>\r\n      <platformCore:account>{2}</platformCore:account>\r\n{3}    </platformMsgs:passport>\r\n";
                // This replaces the whole SOAP header with the passport block, which the commands
                // later read back and extend with preferences.
                Soap.SetSoapHeaderXml(string.Format(ad, ValueHelper.XmlEncode((string)this.executionContext.GetValue("user")), ValueHelper.XmlEncode((string)this.executionContext.GetValue("password")), ValueHelper.XmlEncode((string)this.executionContext.GetValue("accountid")), ac));
            }
        }
        // The passport and preference elements use the platformMsgs and platformCore prefixes, so
        // these registrations run on every path, the cookie path included.
        Soap.AddSoapNamespace("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", this.executionContext.GetValue("version")));
        Soap.AddSoapNamespace("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", this.executionContext.GetValue("version")));
        Soap.AddSoapNamespace("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", this.executionContext.GetValue("version")));
    }

    /// <summary>
    /// Returns the text of the whole envelope, prefixed with Error Code: X and a line break when
    /// the first child of Fault/detail has a code element holding X. Any failure while loading or
    /// querying is swallowed, leaving either the empty string or the text gathered before the
    /// failure.
    /// </summary>
    public   string ExtractFaultMessage(string c) 
    {
        string g = "";
        try
        {
            XPathBuilder l = new XPathBuilder();
            l.Load(c);
            l.SetXPath("");
            g = l.GetText();
            bool x = !l.HasElement("/Envelope/Body/Fault/detail/[1]/code");
            if (!x)
            {
                l.SetXPath("/Envelope/Body/Fault/detail/[1]/code");
                g = "Error Code: " + l.GetText() + "\r\n" + g;
            }
        }
        catch (Exception y)
        {}
        string u = g;
        return u;
    }

    /// <summary>
    /// Static and mutable descriptor of the SSL outputs, concatenated into each command's
    /// GetInfoXml.
    /// </summary>
    public static string OutputSpec = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";
	
    /// <summary>
    /// Only the exact name webservices is mapped, to the sandbox or the production host depending
    /// on the flag; any other name returns the empty string, and a null name throws on Equals.
    /// </summary>
    public static  string GetWebServicesHost (string c, bool g) 
    {
        string l = "";
        bool x = !c.Equals("webservices");
        if (!x)
        {
            x = !g;
            if (!x)
            {
                l = "webservices.sandbox.netsuite.com";
            }
            else
            {
                l = "webservices.netsuite.com";
            }
        }

        string u = l;
        return u;
    }

    /// <summary>
    /// Writes only when the context, logfile and verbosity are all present and verbosity is at
    /// least the message level. With verbosity 1 a level-2 message is skipped; with 2 it is
    /// written. An unparsable verbosity counts as 1. Every exception is swallowed, so logging
    /// cannot abort a command.
    /// </summary>
    protected internal  static void WriteLog(RequestContext c, string g, int l) 
    {
        try
        {
            bool x = c == null || ValueHelper.IsNullOrEmpty((string)c.GetValue("logfile")) || ValueHelper.IsNullOrEmpty((string)c.GetValue("verbosity")) || ValueHelper.ToInt(c.GetValue("verbosity"), 1) < l;
            if (!x)
            {
                FileLogger.Open((string)c.GetValue("logfile")).Write(ValueHelper.ToInt(c.GetValue("verbosity"), 1), g);
            }
        }
        catch (Exception y)
        { }
    }

    /// <summary>
    /// Static, so the lock below serialises metadata loading across all instances and threads.
    /// </summary>
    private static string MetadataLock = "";

    /// <summary>
    /// Imports the schemas for the requested version and environment unless SchemaImporter already
    /// lists them, then links their type references. The cache folder is netsuitemetadatafolder
    /// plus sandbox_ or production_ and the version: C:\meta with version 2013_1 outside the
    /// sandbox gives C:\meta\production_2013_1\ on Windows. usesandbox is read from the
    /// executionContext field, while the other settings come from the parameter.
    /// </summary>
    protected internal  void InitializeMetadata(RequestContext c) 
    {
        string g = c.GetValue("version");
        bool l = ValueHelper.ToBoolean(this.executionContext.GetValue("usesandbox"), false);
        bool u = true;
        // exceptiononfilewrite defaults to true. When it is set to false, failures to create the
        // folder, list it or write a cache file are only logged. Reading a cached file or listing
        // the folder for a downloaded schema still throws either way.
        bool cl = ValueHelper.IsNullOrEmpty((string)c.GetValue("exceptiononfilewrite"));

        if (!cl)
        {
            u = ValueHelper.ToBoolean(c.GetValue("exceptiononfilewrite"), true);
        }

        string x =  c.GetValue("netsuitemetadatafolder");

        cl = !ValueHelper.IsNullOrEmpty(x);

        if (!cl)
        {
            throw ErrorFactory.Create("Core", "NetsuiteMetadataFolder must be specified.");
        }

        cl = x.EndsWith(PathHelper.GetSeparator());

        if (!cl)
        {
            x = x + PathHelper.GetSeparator();            
        }
        cl = !l;

        if (!cl)
        {
            x = x + "sandbox_" + g + PathHelper.GetSeparator();            
        }
        else
        {
            x = x + "production_" + g + PathHelper.GetSeparator();
        }        

        TypedList<string> y = SchemaImporter.GetImportedSchemas();
        lock (MetadataLock)
        {
            try
            {
                cl = ValueHelper.DirectoryExists(x);
                
                if (!cl)
                {
                    ValueHelper.CreateDirectory(ValueHelper.GetDirectoryName(x));
                }
            }
            catch (Exception ac)
            {
                WriteLog(c, "Encountered an error when attempting to create a directory at " + x + ".", 2);
                cl = u;
                
                if (cl)
                {
                    throw new ConnectorException(ValueHelper.GetErrorMessage(ac));
                }
            }

            string[] ad = new string[0];
            
            try
            {
                ad = ValueHelper.GetFiles(x, "*.xsd");
            }
            catch (Exception ag)
            {
                WriteLog(c, "Encountered an error when attempting to list files in " + x + ".", 2);
                
                cl = u;
                
                if (cl)
                {
                    throw new ConnectorException(ValueHelper.GetErrorMessage(ag));
                }
            }

            // The registry key is sandbox plus the version, or the bare version, such as
            // sandbox2013_1 or 2013_1; when the key is present, nothing is loaded or resolved
            // again.
            cl = y.Contains((l ? "sandbox" + g : g));
            
            if (!cl)
            {
                // Any .xsd in the folder means the cache is used and no request is made. ad stays
                // empty when listing failed with exceptions turned off, which leads to a download
                // instead.
                cl = ad.Length > 0;
                if (cl)
                {
                    int ag = 0;
                    for (; ag < ad.Length; ag++)
                    {
                        string ah = null;
                        try
                        {
                            ah = ValueHelper.ReadAllText(ad[ag]);
                        }
                        catch (Exception aw)
                        {
                            WriteLog(c, "Encountered an error when attempting to read from file " + ad[ag] + ".", 2);
                            // A cached file that cannot be read aborts the load regardless of
                            // exceptiononfilewrite.
                            throw new ConnectorException(ValueHelper.GetErrorMessage(aw));
                        }
                        SchemaImporter ay = new SchemaImporter(c, g, l);
                        ay.ImportSchemaContent(ah, ad[ag]);
                    }
                }
                else
                {
                    SoapServiceClient ay =  CreateServiceClient();
                    string bc = string.Format("https://" + GetWebServicesHost("webservices", ValueHelper.ToBoolean(c.GetValue("usesandbox"), false)) + "/wsdl/v{0}_0/netsuite.wsdl", g);
                    
                    ColumnList bd = new ColumnList();
                    try
                    {
                        string bo = ay.Get(bc);
                       
                        // A body starting with an html tag, or containing Not Found, is taken to
                        // mean that no WSDL exists for the version.
                        cl = bo.Trim().StartsWith("<html>") || bo.Contains("Not Found");
                       
                        if (cl)
                        {
                            throw new ConnectorException(string.Format("The url {0} was not valid. Please check the specified Version to make sure it is a valid NetSuite version. If the version was recently released, it may not be available for usage in the Web API yet.",  bc));
                        }
                        
                        SearchResultMapper bu = new SearchResultMapper(c);
                        TypedList<string> by = new TypedList<string>();
                        
                        by.Add("/definitions/types/schema/import");
                        // Collects the schemaLocation of every import element under the WSDL's
                        // types/schema into bd for download below.
                        bu.Parse(bo, by, null, false);
                        
                        ColumnList ca =  bu.GetResults();
                        
                        cl = false;
                        for (int ag = 0; ag < ca.Count(); ag++)
                        {
                            ConfigTreeNode cc = (ConfigTreeNode)ca.Get(ag);
                            bd.Add(cc.CustomFieldParams.GetValue("schemaLocation"));
                        }
                    }
                    catch (Exception cx)
                    {
                        // Every failure here, the invalid-version message included, is rethrown as
                        // a ConnectorException carrying only the message text.
                        throw new ConnectorException(ValueHelper.GetErrorMessage(cx));
                    }
                    finally
                    {
                       
                        // The WSDL client is closed whether or not the download succeeded.
                        cl = ay.IsClosed();
                       
                        if (!cl)
                        {
                            ay.Close();
                        }
                    }
                    
                    String cf;
                    String cg;
                    
                    // Each imported schema gets its own client, closed in the matching finally
                    // block.
                    for (int ag = 0; ag < bd.Count(); ag++)
                    {
                        ay = CreateServiceClient();
                        try
                        {
                            bc = (string)bd.Get(ag);
                           
                            // A location not ending in .xsd aborts the whole load before anything
                            // is imported for it.
                            cl = bc.EndsWith(".xsd");
                           
                            if (!cl)
                            {
                                throw ErrorFactory.Create("Core", "The URL {0} could not be parsed. The URL must end with .xsd.",bc);
                            }
                            
                            string bo = ay.Get(bc);
                           
                            cl = ValueHelper.IsNullOrEmpty(x);
                            
                            if (!cl)
                            {
                                cf = StringHelper.Substring(bc, ("http://" + GetWebServicesHost("webservices", ValueHelper.ToBoolean(this.executionContext.GetValue("usesandbox"), false))).Length + 6).Replace("/", "_");
                                cg = ValueHelper.GetDirectoryName(x);
                                
                                cl = cg.EndsWith(PathHelper.GetSeparator());
                                
                                if (!cl)
                                {
                                    cg = cg + PathHelper.GetSeparator();
                                }

                                string[] ch = null;
                                
                                try
                                {
                                    // The file name serves as the search pattern, so this is an
                                    // existence check; a schema already cached under that name is
                                    // not written again.
                                    ch = ValueHelper.GetFiles(cg, cf);
                                }
                                catch (Exception da)
                                {
                                    WriteLog(c, "Encountered an error when attempting to list files in " + cg + ".", 2);                                    
                                    throw new ConnectorException(ValueHelper.GetErrorMessage(da));
                                }
                                
                                cl = !(ch.Length == 0);
                                if (!cl)
                                {
                                    cf = cg + cf;

                                    try
                                    {
                                        ValueHelper.WriteAllText(bo, cf);
                                    }
                                    catch (Exception dc)
                                    {
                                        WriteLog(c, "Encountered an error when attempting to write to file " + cf + ".", 2);
                                        
                                        cl = u;
                                        
                                        if (cl)
                                        {
                                            throw new ConnectorException(ValueHelper.GetErrorMessage(dc));
                                        }
                                    }
                                }
                            }

                            // The downloaded text is imported whether or not it was cached, with
                            // its URL passed alongside.
                            SchemaImporter aw = new SchemaImporter(c, g, l);
                            aw.ImportSchemaContent(bo, bc);
                        }
                        catch (Exception dd)
                        {
                            // A failure on any one schema ends the loop; schemas imported before
                            // it stay imported, but the version is not registered.
                            throw new ConnectorException(ValueHelper.GetErrorMessage(dd));
                        }
                        finally
                        {
                            cl = ay.IsClosed();
                            
                            if (!cl)
                            {
                                ay.Close();
                            }
                        }
                    }
                }
                
                // Registration comes only after every import succeeded, so a failed load is
                // attempted again on the next call.
                SchemaImporter.RegisterImportedSchema(l ? "sandbox" + g : g);
                // Each node of the map returned by SchemaImporter.GetPortUrl is linked, with that
                // same map serving as the lookup table.
                ColumnMap ci = new SchemaImporter(c, g, l).GetPortUrl(); 
                
                IEnumerator2 cj = ci.GetKeys();
                
                while (cj.MoveNext())
                {
                    string ck = (string)cj.GetCurrent();
                    ResolveTypeReference(ci,(ConfigNode)ci.Get(ck));
                }
            }
        }
    }

    /// <summary>
    /// Links a node to its referenced type, found in c under Prefix:Key; Prefix p and Key T give
    /// p:T. Nodes that already have a Child or have an empty Key are left alone, and an unknown
    /// name throws an error naming Key and Qualifier. List nodes then recurse into every entry of
    /// QueryMap, so nested lists are resolved depth first.
    /// </summary>
    protected internal  void ResolveTypeReference(ColumnMap c, ConfigNode g) 
    {
        bool y = g.Child != null || g.Key.Equals("");
        if (!y)
        {
            y = c.ContainsKey(g.Prefix + ":" + g.Key);

            if (!y)
            {
                throw ErrorFactory.Create("DescribeNativeLists", "The type {0} for element {1} was not recognized.", g.Key, g.Qualifier);
            }

            g.Child = (ConfigNode)c.Get(g.Prefix + ":" + g.Key);
        }

        y = !(g is ListConfigNode);
        
        if (!y)
        {
            ListConfigNode l = (ListConfigNode)g;
            for (int u = 0; u < l.QueryMap.Count(); u++)
            {
                ConfigNode x = (ConfigNode)l.QueryMap.Get(u);
                ResolveTypeReference(c, x);
            }
        }
    }

    /// <summary>
    /// Returns false when warningAsError is unset or not a boolean, otherwise its parsed value.
    /// </summary>
    protected internal bool IsWarningAsError (RequestContext c)
    {
        bool g;
        bool l =  ValueHelper.IsNullOrEmpty(c.GetValue("warningAsError"));
        
        if (!l)
        {
            g = ValueHelper.ToBoolean(c.GetValue("warningAsError"), false);
        }
        else
        {
            g = false;
        }
        return g;
    }

    /// <summary>
    /// Same pattern for disableMandatoryCustomFieldValidation: false when unset or unparsable.
    /// </summary>
    protected internal bool IsCustomFieldValidationDisabled (RequestContext c) 
    {
        bool g;
        bool l = ValueHelper.IsNullOrEmpty(c.GetValue("disableMandatoryCustomFieldValidation"));
        
        if (!l)
        {
            g = ValueHelper.ToBoolean(c.GetValue("disableMandatoryCustomFieldValidation"), false);
        }
        else
        {
            g = false;
        }
       
        return g;
    }

    /// <summary>
    /// Unlike the other two flags, this one defaults to true, both when unset and when the value
    /// cannot be parsed.
    /// </summary>
    protected internal bool ShouldIgnoreReadOnlyFields(RequestContext c) 
    {
        bool g;
        bool l =  ValueHelper.IsNullOrEmpty(c.GetValue("ignoreReadOnlyFields"));
        
        if (!l)
        {
            g = ValueHelper.ToBoolean(c.GetValue("ignoreReadOnlyFields"), true);
        }
        else
        {
            g = true;
        }
        
        return g;
    }

    /// <summary>
    /// Produces the platformMsgs:preferences block that the commands append to the SOAP header.
    /// With no settings given, it holds warningAsError false, disableMandatoryCustomFieldValidation
    /// false and ignoreReadOnlyFields true. The platformMsgs prefix it uses is registered by
    /// Authenticate, and lines end with CRLF.
    /// </summary>
    protected internal   string BuildPreferencesXml(RequestContext c) 
    {
        string g;
        string[]  l = new string[7];

        l[0] = "    <platformMsgs:preferences>\r\n      <platformMsgs:warningAsError>";
        l[1] = IsWarningAsError(c) ? "true" : "false";
        l[2] = "</platformMsgs:warningAsError>\r\n      <platformMsgs:disableMandatoryCustomFieldValidation>";
        l[3] = this.IsCustomFieldValidationDisabled(c) ? "true" : "false";
        l[4] = "</platformMsgs:disableMandatoryCustomFieldValidation>\r\n      <platformMsgs:ignoreReadOnlyFields>";
        l[5] = ShouldIgnoreReadOnlyFields(c) ? "true" : "false";
        l[6] = "</platformMsgs:ignoreReadOnlyFields>\r\n    </platformMsgs:preferences>\r\n";

        g = string.Concat(l);

        return g;
    }
};

}
