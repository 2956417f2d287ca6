/*
 * Exposes connection settings on top of DbConnectionStringBuilder in two ways: as typed properties
 * for a property grid, and as a string-keyed dictionary. A lazily created PlatformPropertyManager
 * holds the typed value of each documented setting. Every property setter writes that manager
 * first, then copies the value as text into the base dictionary under its display name and records
 * the raw value in a user-input list. Keys the manager rejects are accepted only if they appear in
 * a fixed lower-case whitelist or start with "_persist_", and they go to a separate text store.
 * The indexer, TryGetValue and Remove strip whitespace and lowercase keys, so "Auth Scheme" and
 * "AUTHSCHEME" meet as "authscheme". Assigning a non-empty ConnectionString rebuilds the manager
 * for the platform named in it and normalises the pairs before the base class sees them.
 */
using EvdeFen.Support.Platform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenraRa
{
  /// <summary>
  /// DefaultProperty makes AuthScheme the row a property grid selects first, and the TypeConverter
  /// named here is the one tools use for the class as a whole. Every typed setting below follows
  /// one pattern. The getter reads the manager. The setter writes the manager and then calls
  /// SetValue with the literal display name. A new setting needs both halves to behave like the
  /// rest.
  /// </summary>
  [DefaultProperty("AuthScheme")]
  [TypeConverter(typeof(RedshiftConnectionStringBuilderPropertySorter))]
  public class RedshiftConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// Chains to the string constructor with an empty string. The ConnectionString setter passes
    /// empty input straight to the base class, so no manager is built here, and the first use of
    /// PropertyManagerInternal creates one with a null platform.
    /// </summary>
    public RedshiftConnectionStringBuilder()
      : this("")
    { }
    
    /// <summary>
    /// Cache for the Keys property, filled from the manager on the first read. Neither Clear nor a
    /// new connection string resets it, so it reflects the manager that existed when Keys was first
    /// read.
    /// </summary>
    ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Matches any run of whitespace. Replacing matches with an empty string and then lowercasing
    /// turns a display name such as "SSH Client Cert Type" into "sshclientcerttype", the single
    /// form every normalised lookup in this class uses. It is static, so all builders share one
    /// instance.
    /// </summary>
    static Regex regex = new Regex(@"\s+");

    StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Assigns through this class's ConnectionString rather than the base one. A non-empty string
    /// therefore picks the platform and is normalised before the base class parses it, while a null
    /// or empty one leaves the manager unset.
    /// </summary>
    public RedshiftConnectionStringBuilder(string connString)
    {
      ConnectionString = connString;
    }

    /// <summary>
    /// Holds the typed value of each documented setting, and every property getter reads from it. A
    /// new instance, built for the platform parsed from the text, replaces it whenever a non-empty
    /// connection string is assigned.
    /// </summary>
    PlatformPropertyManager _platPropertyManager;

    /// <summary>
    /// Browsable(false) keeps this accessor out of property grids, so only the settings themselves
    /// are listed there.
    /// </summary>
    [Browsable(false)]
    internal PlatformPropertyManager PropertyManagerInternal
    {
      get
      {
        if (_platPropertyManager == null)
        {
          // Reached only when no non-empty connection string has been assigned since construction.
          // Passing null leaves the platform choice to Create.
          _platPropertyManager = PlatformPropertyManager.Create(null);
        }
        return _platPropertyManager;
      }
    }

    /// <summary>
    /// Text values for whitelisted hidden keys and "_persist_" keys, stored under their normalised
    /// lower-case key. Clear sets it to null, and it is recreated empty on the next access.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;

    internal Dictionary<string, string> UndocumentedProperties
    {
      get
      {
        if (_undocumentedProperties == null)
        {
          // The default comparer is case-sensitive, which is enough here because every path that
          // reads or writes this dictionary lowercases the key first.
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Records what was assigned through a typed property or through a documented key of the
    /// indexer. Entries are keyed by normalised name and hold the value before any text conversion.
    /// Clear drops it.
    /// </summary>
    UserInputPropertyList _userInputProperties;

    internal UserInputPropertyList UserInputProperties
    {
      get
      {
        if (_userInputProperties == null)
        {
          // Created on first use, so a builder that is never written to allocates no list.
          _userInputProperties = new UserInputPropertyList();
        }
        return _userInputProperties;
      }
    }

    /// <summary>
    /// Per-builder copy of the hidden-key whitelist, filled on first use.
    /// </summary>
    List<string> _providerUndocumentedPropertyList;

    private List<string> ProviderUndocumentedPropertyList
    {
      get
      {
        if (_providerUndocumentedPropertyList == null)
        {
          // GetDefaultUndocumentedPropertyList builds a new list on each call, so builders do not
          // share or alter one another's whitelist.
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Builds the whitelist of hidden keys that the indexer accepts even though the manager does
    /// not. Every entry is already lower case with no spaces, the form a key takes after
    /// normalisation, so a raw key "Fetch Size" matches "fetchsize". A dot survives normalisation,
    /// which is why "serialization.format" is matched exactly. The list order is also the order in
    /// which set hidden values are written by the ConnectionString getter.
    /// </summary>
    static List<string> GetDefaultUndocumentedPropertyList()
    {
      return new List<string>(
        new string[] {
            "allownormalizebitasbool",
            "allowreadonlycolumnsinupdate",
            "appendzerosuffixtodecimal",
            "booleanasbit",
            "booleancolumnsize",
            "bypasssessioninitialization",
            "cachecommandtimeout",
            "cachedbhaspoolingenabled",
            "cacheoptions",
            "cacheschema",
            "cachestatusconnection",
            "cachestatusprovider",
            "cachetransactionsize",
            "cancelpendingstatement",
            "charset",
            "checkpromptmode",
            "class",
            "clientculture",
            "connecttimeout",
            "contentbidiformatstr",
            "convertdatetimetogmt",
            "culture",
            "customizeddefaultcatalogname",
            "customizeddefaultschemaname",
            "customizedlog",
            "datestringformat",
            "datetimestringformat",
            "dbtable",
            "defaultbinarysize",
            "defaultcolumnsize",
            "defaultdecimalprecision",
            "defaultdecimalscale",
            "defaultlongvarcharcolumnsize",
            "defaulttimestampscale",
            "disabletelemetry",
            "driver",
            "driverconfigonly",
            "emptydatevalue",
            "enabledscripttypes",
            "enableexecspschemaonlyquery",
            "enableloosecriteriaevaluation",
            "enablemultipesyncs",
            "enablepowerbicriteriamodifier",
            "encalgo",
            "enciv",
            "enckey",
            "enckeylen",
            "excludeembeddedschemas",
            "executestoredprocforschema",
            "fetchsize",
            "flushsessionbufferspool",
            "hideconnectionstringinlog",
            "hidecustomerdatainexceptions",
            "hideproperties",
            "identifierquotestring",
            "idppassword",
            "idptype",
            "idpurl",
            "idpuser",
            "ignoretypeerrors",
            "ignoretypes",
            "includesynonyms",
            "invariantdecimalstring",
            "jar",
            "javatruststorepassword",
            "javatruststorepath",
            "javatruststoreprovider",
            "javatruststoretype",
            "jdbcdriverclassname",
            "jdbcurl",
            "logprefix",
            "maxbinarysize",
            "maxconnectionbuffers",
            "maxkeycolumnsize",
            "maxprecision",
            "maxthreads",
            "metadatabidiformatstr",
            "metadatasources",
            "minimumdatetime",
            "oauthencryptkey",
            "oauthrefreshcontext",
            "odadriverclass",
            "odajndiname",
            "odapassword",
            "odapropertyconfigid",
            "odaurl",
            "odauser",
            "oemkey",
            "pli",
            "preferreddateformats",
            "preferredtimeformats",
            "preloaddatalocation",
            "prompt",
            "providerpermissions",
            "pwd",
            "query",
            "querycache",
            "remarksreporting",
            "replaceinvaliddateswithnull",
            "replaceinvalidtypeswithnull",
            "replaceinvalidvalueswithnull",
            "replicateignoredeletederrors",
            "replicateinterval",
            "replicatestartdate",
            "reportmetadataexceptions",
            "returncatalog",
            "returnschema",
            "returnviewsastables",
            "schemacacheduration",
            "selectmethod",
            "serialization.format",
            "setbigstringtryclob",
            "sqldbmsname",
            "sslcert",
            "supportaccesslinkedmode",
            "supportenhancedsql",
            "supportnativedatatype",
            "supportscatalogsintabledefinitions",
            "supportsschemasintabledefinitions",
            "testpooledconnection",
            "throwskeynotfound",
            "timestringformat",
            "tokenstorecontext",
            "transactionasbatch",
            "uid",
            "url",
            "usecacheinaccesslinkedmode",
            "usecolumnlabelascolumnname",
            "useinternalsecurityapi",
            "useplatformsslvalidator",
            "username",
            "validatestoredprocedureparameters",
            "webservertimeout",
        });
    }

    /// <summary>
    /// Resolves a keyword for the indexer setter. Typed properties are tried first, then the
    /// hidden-settings whitelist and the "_persist_" prefix. Any other key returns false, and the
    /// indexer turns that into an ArgumentException.
    /// </summary>
    private bool TrySetValue(string key, object value)
    {
      // Strips all whitespace and lowercases, so "Cache Tolerance", "cachetolerance" and "CACHE
      // TOLERANCE" all become "cachetolerance". A null key makes Regex.Replace throw
      // ArgumentNullException before any lookup.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();

      // the propertyname cannot have space
      if (PropertyManagerInternal.TrySetValue(key, value))
      {
        // The manager has already accepted the value by this point. The name it returns becomes
        // the base dictionary key passed to SetValue, the same role the literal display names play
        // in the typed setters.
        string propName = PropertyManagerInternal.GetPropertyName(key);

        if (string.IsNullOrEmpty(propName))
        {
          // With no name there is no base key to store under, so the indexer reports the keyword
          // as unsupported, even though the manager call above returned true.
          return false;
        }
        // SetValue copies the value as text into the base dictionary and records the raw value as
        // user input. The manager already holds the typed value.
        SetValue(propName, value);
        return true;
      }
      else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
      {
        // Dictionary.Add throws on a duplicate key, so an existing entry is overwritten through
        // the indexer instead. Both branches store Convert.ToString of the value, which turns a
        // null object into an empty string and numbers or booleans into their text.
        if (UndocumentedProperties.ContainsKey(key))
        {
          UndocumentedProperties[key] = Convert.ToString(value);
        }
        else
        {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        // Hidden keys go only to this store and never to the base dictionary. The ConnectionString
        // getter appends the whitelisted ones separately.
        return true;
      }
      return false;
    }

    /// <summary>
    /// Overrides the base lookup so that reads come from the manager and the hidden store rather
    /// than from the base dictionary of text copies. For a whitelisted or "_persist_" key that was
    /// never set, it returns true with a null value, so the indexer getter yields null instead of
    /// throwing. Only a key outside all three sources gives false.
    /// </summary>
    override public bool TryGetValue(string key, out object value)
    {
      // Same normalisation as the setter: a hidden value stored via "Fetch Size" reads back as
      // "FETCHSIZE" or "fetch size".
      key = regex.Replace(key, string.Empty).ToLowerInvariant();

      value = null;
      // The manager is asked first, so a key it recognises is answered from it even if the same
      // normalised name also appears in the whitelist.
      if (PropertyManagerInternal.TryGetValue(key, out value))
      {
        return true;
      }
      else if (ProviderUndocumentedPropertyList.Contains(key))
      {
        // A whitelisted key counts as valid whether or not it has a value; an unset one reports
        // null.
        if (UndocumentedProperties.ContainsKey(key))
        {
          value = UndocumentedProperties[key];
        }
        else
        {
          value = null;
        }
        return true;
      }
      else if (key.StartsWith("_persist_"))
      {
        // Any key with this prefix is accepted for reading, so "_persist_ abc" (normalised to
        // "_persist_abc") returns true with null until something is stored under it.
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
      return false;
    }

    #region "Properties:Connection"
    /// <summary>
    /// Access key for AWS, read from the manager. RefreshProperties.All tells a property grid to
    /// re-read every property after this one changes, so each row shows the manager's current value
    /// after any edit.
    /// </summary>
    [System.ComponentModel.Description("Your AWS account access key or the access key for an authorized IAM user.")]
    [DisplayName("AWS Access Key")]
    [Category("AWS Authentication")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSAccessKey
    {
      get { return PropertyManagerInternal.AWSAccessKey; }
      set
      {
          // The getter reads only the manager, so this write is what later reads see. SetValue
          // alone would leave the getter returning the old value.
          PropertyManagerInternal.AWSAccessKey = value;
          // Stored in the base dictionary under "AWS Access Key" and in the user-input list under
          // "awsaccesskey".
          SetValue("AWS Access Key", value);
      }
    }


    /// <summary>
    /// The CandidateValue list names the accepted regions as single upper-case words, and the
    /// converter attribute is the one a grid uses for this value. The DefaultValue
    /// "NORTHERNVIRGINIA" is itself one of the candidates.
    /// </summary>
    [System.ComponentModel.Description("The hosting region for your Amazon Web Services.")]
    [MyBrowsable]
    [DisplayName("AWS Region")]
    [Category("AWS Authentication")]
    [DefaultValue("NORTHERNVIRGINIA")]
    [CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,HYDERABAD,JAKARTA,MALAYSIA,MELBOURNE,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,CALGARY,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,SPAIN,STOCKHOLM,ZURICH,TELAVIV,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST,ISOLATEDUSEAST,ISOLATEDUSEASTB,ISOLATEDUSWEST,ISOLATEDEUWEST")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSRegion
    {
      get { return PropertyManagerInternal.AWSRegion; }
      set
      {
          PropertyManagerInternal.AWSRegion = value;
          // A region value is already a string, so SetValue stores it unchanged; conversion only
          // alters the bool and int settings.
          SetValue("AWS Region", value);
      }
    }


    /// <summary>
    /// Role ARN for AWS sign-in. With an empty default, a grid shows the value in normal type until
    /// something non-empty is set and shows it as changed afterwards.
    /// </summary>
    [System.ComponentModel.Description("The Amazon Resource Name of the role to use when authenticating.")]
    [MyBrowsable]
    [DisplayName("AWS Role ARN")]
    [Category("AWS Authentication")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSRoleARN
    {
      get { return PropertyManagerInternal.AWSRoleARN; }
      set
      {
          PropertyManagerInternal.AWSRoleARN = value;
          // Recorded as user input under "awsrolearn", the display name with spaces removed and
          // lowercased.
          SetValue("AWS Role ARN", value);
      }
    }


    /// <summary>
    /// AWS secret key, grouped with the other AWS settings by its Category. It carries no
    /// MyBrowsable attribute, unlike the region and role ARN.
    /// </summary>
    [System.ComponentModel.Description("Your AWS account secret key or the secret key for an authorized IAM user.")]
    [DisplayName("AWS Secret Key")]
    [DefaultValue("")]
    [Category("AWS Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSSecretKey
    {
      get { return PropertyManagerInternal.AWSSecretKey; }
      set
      {
          PropertyManagerInternal.AWSSecretKey = value;
          // Kept as text in the base dictionary under "AWS Secret Key", in addition to the
          // manager.
          SetValue("AWS Secret Key", value);
      }
    }


    /// <summary>
    /// Session token for temporary AWS credentials, handled by the same manager-then-SetValue pair
    /// as the keys above.
    /// </summary>
    [System.ComponentModel.Description("Your AWS session token.")]
    [DisplayName("AWS Session Token")]
    [DefaultValue("")]
    [Category("AWS Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSSessionToken
    {
      get { return PropertyManagerInternal.AWSSessionToken; }
      set
      {
          PropertyManagerInternal.AWSSessionToken = value;
          SetValue("AWS Session Token", value);
      }
    }


    /// <summary>
    /// The display name has no spaces, so the base key "Server" and the normalised key "server"
    /// differ only in case.
    /// </summary>
    [System.ComponentModel.Description("The host name or IP address of the Amazon Redshift cluster.")]
    [MyBrowsable]
    [DisplayName("Server")]
    [Category("Authentication")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Server
    {
      get { return PropertyManagerInternal.Server; }
      set
      {
          // The manager's copy is the one the getter returns; the base copy under "Server" is text
          // only.
          PropertyManagerInternal.Server = value;
          SetValue("Server", value);
      }
    }


    /// <summary>
    /// User name for the database account, stored under "User" in the base dictionary and "user" in
    /// the user-input list.
    /// </summary>
    [System.ComponentModel.Description("Specifies the user ID of the authenticating Amazon Redshift user account.")]
    [MyBrowsable]
    [DisplayName("User")]
    [Category("Authentication")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string User
    {
      get { return PropertyManagerInternal.User; }
      set
      {
          PropertyManagerInternal.User = value;
          SetValue("User", value);
      }
    }


    /// <summary>
    /// PasswordPropertyText(true) makes a property grid mask the value on screen. SetValue still
    /// copies it into the base dictionary as text, so the base string and this builder's
    /// ConnectionString both carry it.
    /// </summary>
    [System.ComponentModel.Description("Specifies the password of the authenticating user account.")]
    [MyBrowsable]
    [DisplayName("Password")]
    [PasswordPropertyText(true)]
    [Category("Authentication")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Password
    {
      get { return PropertyManagerInternal.Password; }
      set
      {
          PropertyManagerInternal.Password = value;
          SetValue("Password", value);
      }
    }


    /// <summary>
    /// The default "Password" is one of the three candidate values, and a grid uses the converter
    /// named here for the choice.
    /// </summary>
    [System.ComponentModel.Description("The authentication method used when establishing an SSH Tunnel to the service.")]
    [DisplayName("SSH Auth Mode")]
    [DefaultValue("Password")]
    [Category("SSH")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [CandidateValue("None,Password,Public_Key")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHAuthMode
    {
      get { return PropertyManagerInternal.SSHAuthMode; }
      set
      {
          // The mode is stored as the text given; nothing in this class checks it against the
          // candidate list before the manager receives it.
          PropertyManagerInternal.SSHAuthMode = value;
          SetValue("SSH Auth Mode", value);
      }
    }


    /// <summary>
    /// MultilineStringEditor lets a property grid edit the value as several lines, as a pasted
    /// certificate needs. Line breaks stay part of the string passed to the manager and to
    /// SetValue.
    /// </summary>
    [System.ComponentModel.Description("A certificate to be used for authenticating the SSHUser.")]
    [DisplayName("SSH Client Cert")]
    [DefaultValue("")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHClientCert
    {
      get { return PropertyManagerInternal.SSHClientCert; }
      set
      {
          PropertyManagerInternal.SSHClientCert = value;
          SetValue("SSH Client Cert", value);
      }
    }


    /// <summary>
    /// Password for the SSH client certificate, masked in a grid by PasswordPropertyText.
    /// </summary>
    [System.ComponentModel.Description("The password of the SSHClientCert key if it has one.")]
    [DisplayName("SSH Client Cert Password")]
    [DefaultValue("")]
    [Category("SSH")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHClientCertPassword
    {
      get { return PropertyManagerInternal.SSHClientCertPassword; }
      set
      {
          PropertyManagerInternal.SSHClientCertPassword = value;
          SetValue("SSH Client Cert Password", value);
      }
    }


    /// <summary>
    /// The default "*" is a one-character string, so a grid treats any other subject text as a
    /// change from the default.
    /// </summary>
    [System.ComponentModel.Description("The subject of the SSH client certificate.")]
    [DisplayName("SSH Client Cert Subject")]
    [DefaultValue("*")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHClientCertSubject
    {
      get { return PropertyManagerInternal.SSHClientCertSubject; }
      set
      {
          PropertyManagerInternal.SSHClientCertSubject = value;
          SetValue("SSH Client Cert Subject", value);
      }
    }


    /// <summary>
    /// Key-store type for the SSH client certificate. The default PEMKEY_FILE is in the candidate
    /// list, which is shorter than the SSL one further down.
    /// </summary>
    [System.ComponentModel.Description("The type of SSHClientCert private key.")]
    [DisplayName("SSH Client Cert Type")]
    [DefaultValue("PEMKEY_FILE")]
    [Category("SSH")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHClientCertType
    {
      get { return PropertyManagerInternal.SSHClientCertType; }
      set
      {
          PropertyManagerInternal.SSHClientCertType = value;
          SetValue("SSH Client Cert Type", value);
      }
    }


    [System.ComponentModel.Description("The SSH password.")]
    [DisplayName("SSH Password")]
    [DefaultValue("")]
    [Category("SSH")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHPassword
    {
      get { return PropertyManagerInternal.SSHPassword; }
      set
      {
          PropertyManagerInternal.SSHPassword = value;
          SetValue("SSH Password", value);
      }
    }


    /// <summary>
    /// Kept as a string with DefaultValue "22", unlike the int ProxyPort and FirewallPort. A grid
    /// compares the default as text, and the manager receives whatever text is entered.
    /// </summary>
    [System.ComponentModel.Description("The SSH port.")]
    [DisplayName("SSH Port")]
    [DefaultValue("22")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHPort
    {
      get { return PropertyManagerInternal.SSHPort; }
      set
      {
          PropertyManagerInternal.SSHPort = value;
          SetValue("SSH Port", value);
      }
    }


    /// <summary>
    /// Host of the SSH server, stored under "SSH Server" and normalised as "sshserver".
    /// </summary>
    [System.ComponentModel.Description("The SSH server.")]
    [DisplayName("SSH Server")]
    [DefaultValue("")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHServer
    {
      get { return PropertyManagerInternal.SSHServer; }
      set
      {
          PropertyManagerInternal.SSHServer = value;
          SetValue("SSH Server", value);
      }
    }


    /// <summary>
    /// Fingerprint of the SSH server, passed through as text with an empty default.
    /// </summary>
    [System.ComponentModel.Description("The SSH server fingerprint.")]
    [DisplayName("SSH Server Fingerprint")]
    [DefaultValue("")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHServerFingerprint
    {
      get { return PropertyManagerInternal.SSHServerFingerprint; }
      set
      {
          PropertyManagerInternal.SSHServerFingerprint = value;
          SetValue("SSH Server Fingerprint", value);
      }
    }


    /// <summary>
    /// SSH login name, stored under "SSH User" in the base dictionary.
    /// </summary>
    [System.ComponentModel.Description("The SSH user.")]
    [DisplayName("SSH User")]
    [DefaultValue("")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHUser
    {
      get { return PropertyManagerInternal.SSHUser; }
      set
      {
          PropertyManagerInternal.SSHUser = value;
          SetValue("SSH User", value);
      }
    }


    /// <summary>
    /// A bool with DefaultValue(false); the attribute value has the same type as the property,
    /// which a grid needs to recognise the default.
    /// </summary>
    [System.ComponentModel.Description("Whether to tunnel the Amazon Redshift connection over SSH. Use SSH.")]
    [DisplayName("Use SSH")]
    [DefaultValue(false)]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseSSH
    {
      get { return PropertyManagerInternal.UseSSH; }
      set
      {
          PropertyManagerInternal.UseSSH = value;
          // Setting true stores the text "True" under "Use SSH" in the base dictionary and the
          // bool true under "usessh" in the user-input list.
          SetValue("Use SSH", value);
      }
    }


    /// <summary>
    /// Client certificate for SSL, edited in a grid with the multiline string editor so the whole
    /// certificate text fits.
    /// </summary>
    [System.ComponentModel.Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
    [DisplayName("SSL Client Cert")]
    [DefaultValue("")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCert
    {
      get { return PropertyManagerInternal.SSLClientCert; }
      set
      {
          PropertyManagerInternal.SSLClientCert = value;
          SetValue("SSL Client Cert", value);
      }
    }


    /// <summary>
    /// Password of the client certificate store, masked by PasswordPropertyText.
    /// </summary>
    [System.ComponentModel.Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
    [DisplayName("SSL Client Cert Password")]
    [DefaultValue("")]
    [Category("SSL")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertPassword
    {
      get { return PropertyManagerInternal.SSLClientCertPassword; }
      set
      {
          PropertyManagerInternal.SSLClientCertPassword = value;
          SetValue("SSL Client Cert Password", value);
      }
    }


    /// <summary>
    /// Defaults to "*", the same default as the SSH client certificate subject.
    /// </summary>
    [System.ComponentModel.Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
    [DisplayName("SSL Client Cert Subject")]
    [DefaultValue("*")]
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertSubject
    {
      get { return PropertyManagerInternal.SSLClientCertSubject; }
      set
      {
          PropertyManagerInternal.SSLClientCertSubject = value;
          SetValue("SSL Client Cert Subject", value);
      }
    }


    /// <summary>
    /// The default "USER" is the first entry of a candidate list that also covers public-key, P7B
    /// and BCFKS store types that the SSH list lacks.
    /// </summary>
    [System.ComponentModel.Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
    [DisplayName("SSL Client Cert Type")]
    [DefaultValue("USER")]
    [Category("SSL")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertType
    {
      get { return PropertyManagerInternal.SSLClientCertType; }
      set
      {
          PropertyManagerInternal.SSLClientCertType = value;
          SetValue("SSL Client Cert Type", value);
      }
    }


    /// <summary>
    /// Server certificate accepted for SSL, another multiline value.
    /// </summary>
    [System.ComponentModel.Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
    [DisplayName("SSL Server Cert")]
    [DefaultValue("")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLServerCert
    {
      get { return PropertyManagerInternal.SSLServerCert; }
      set
      {
          PropertyManagerInternal.SSLServerCert = value;
          SetValue("SSL Server Cert", value);
      }
    }


    /// <summary>
    /// Defaults to true; setting false stores "False" under "Use SSL" and false under "usessl". It
    /// sits in the Authentication category rather than the SSL one.
    /// </summary>
    [System.ComponentModel.Description("This field sets whether SSL is enabled.")]
    [DisplayName("Use SSL")]
    [Category("Authentication")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseSSL
    {
      get { return PropertyManagerInternal.UseSSL; }
      set
      {
          PropertyManagerInternal.UseSSL = value;
          SetValue("Use SSL", value);
      }
    }


    /// <summary>
    /// Kept as a string with default "1". Nothing here checks that it falls in the range its
    /// description gives; the text goes to the manager unchanged.
    /// </summary>
    [System.ComponentModel.Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
    [DisplayName("Verbosity")]
    [DefaultValue("1")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity
    {
      get { return PropertyManagerInternal.Verbosity; }
      set
      {
          PropertyManagerInternal.Verbosity = value;
          SetValue("Verbosity", value);
      }
    }


    /// <summary>
    /// A comma-separated list is held as one string, for example "ViewA,ViewB"; no splitting
    /// happens in this class.
    /// </summary>
    [System.ComponentModel.Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
    [DisplayName("Views")]
    [DefaultValue("")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string Views
    {
      get { return PropertyManagerInternal.Views; }
      set
      {
          PropertyManagerInternal.Views = value;
          SetValue("Views", value);
      }
    }


    /// <summary>
    /// Also a single comma-separated string, for example "SELECT,INSERT", passed whole to the
    /// manager.
    /// </summary>
    [System.ComponentModel.Description("Filters metadata for the user's permitted tables as a comma-separated list of queries. For example, to restrict visibility for SELECT and INSERT queries, specify 'SELECT,INSERT'. Permitted values: SELECT, INSERT, UPDATE, DELETE.")]
    [DisplayName("Visibility")]
    [DefaultValue("")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string Visibility
    {
      get { return PropertyManagerInternal.Visibility; }
      set
      {
          PropertyManagerInternal.Visibility = value;
          SetValue("Visibility", value);
      }
    }

    #endregion
    #region "Properties:Authentication"
    /// <summary>
    /// The property a grid selects first, because of the class-level DefaultProperty. The default
    /// "Basic" is the first of its candidate values.
    /// </summary>
    [System.ComponentModel.Description("The type of authentication to use when connecting to Amazon Redshift.")]
    [DisplayName("Auth Scheme")]
    [DefaultValue("Basic")]
    [Category("Authentication")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("Basic,ADFS,IAMCredentials,PingFederate,AzureAD,AzureADPKCE")]
    public string AuthScheme
    {
      get { return PropertyManagerInternal.AuthScheme; }
      set
      {
          PropertyManagerInternal.AuthScheme = value;
          // Stored under "Auth Scheme"; normalised lookups reach the user-input entry as
          // "authscheme".
          SetValue("Auth Scheme", value);
      }
    }


    /// <summary>
    /// A string with default "5439", so any text is accepted here and interpreting it as a number
    /// is left to the manager.
    /// </summary>
    [System.ComponentModel.Description("The port number of the Amazon Redshift server.")]
    [MyBrowsable]
    [DisplayName("Port")]
    [DefaultValue("5439")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string Port
    {
      get { return PropertyManagerInternal.Port; }
      set
      {
          PropertyManagerInternal.Port = value;
          SetValue("Port", value);
      }
    }


    /// <summary>
    /// Database name, stored under "Database" with the normalised form "database".
    /// </summary>
    [System.ComponentModel.Description("The name of the Amazon Redshift database.")]
    [MyBrowsable]
    [DisplayName("Database")]
    [DefaultValue("")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string Database
    {
      get { return PropertyManagerInternal.Database; }
      set
      {
          PropertyManagerInternal.Database = value;
          SetValue("Database", value);
      }
    }

    #endregion
    #region "Properties:Other"
    /// <summary>
    /// Holds a semicolon-separated list of hidden properties as one string; this class does not
    /// split it.
    /// </summary>
    [System.ComponentModel.Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
    [DisplayName("Other")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Other
    {
      get { return PropertyManagerInternal.Other; }
      set
      {
          PropertyManagerInternal.Other = value;
          SetValue("Other", value);
      }
    }


    /// <summary>
    /// Defaults to true. Assigning false stores "False" as the base text and false as user input.
    /// </summary>
    [System.ComponentModel.Description("Prepare a query statement before its execution.")]
    [DisplayName("Allow Prepared Statement")]
    [DefaultValue(true)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool AllowPreparedStatement
    {
      get { return PropertyManagerInternal.AllowPreparedStatement; }
      set
      {
          PropertyManagerInternal.AllowPreparedStatement = value;
          SetValue("Allow Prepared Statement", value);
      }
    }


    /// <summary>
    /// Defaults to true like AllowPreparedStatement; stored under "Query Passthrough".
    /// </summary>
    [System.ComponentModel.Description("This option passes the query to the Amazon Redshift server as is.")]
    [DisplayName("Query Passthrough")]
    [DefaultValue(true)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool QueryPassthrough
    {
      get { return PropertyManagerInternal.QueryPassthrough; }
      set
      {
          PropertyManagerInternal.QueryPassthrough = value;
          SetValue("Query Passthrough", value);
      }
    }


    /// <summary>
    /// The display name and the normalised key differ only in case: "Readonly" and "readonly".
    /// </summary>
    [System.ComponentModel.Description("Toggles read-only access to Amazon Redshift from the provider.")]
    [DisplayName("Readonly")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly
    {
      get { return PropertyManagerInternal.Readonly; }
      set
      {
          PropertyManagerInternal.Readonly = value;
          SetValue("Readonly", value);
      }
    }


    /// <summary>
    /// Comma-separated table filter kept as a single string.
    /// </summary>
    [System.ComponentModel.Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
    [DisplayName("Tables")]
    [DefaultValue("")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string Tables
    {
      get { return PropertyManagerInternal.Tables; }
      set
      {
          PropertyManagerInternal.Tables = value;
          SetValue("Tables", value);
      }
    }
    #endregion

    #region "Properties:Caching"
    /// <summary>
    /// The default path contains an environment-variable token. This class stores it as given and
    /// leaves any expansion to the manager.
    /// </summary>
    [System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
    [DisplayName("Cache Location")]
    [DefaultValue("%APPDATA%\\EvdeFen\\Redshift Data Provider")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation
    {
      get { return PropertyManagerInternal.CacheLocation; }
      set
      {
          PropertyManagerInternal.CacheLocation = value;
          SetValue("Cache Location", value);
      }
    }


    /// <summary>
    /// Defaults to false, stored as "False" or "True" in the base dictionary.
    /// </summary>
    [System.ComponentModel.Description("Determines whether the provider caches table metadata to a file-based cache database.")]
    [DisplayName("Cache Metadata")]
    [DefaultValue(false)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata
    {
      get { return PropertyManagerInternal.CacheMetadata; }
      set
      {
          PropertyManagerInternal.CacheMetadata = value;
          SetValue("Cache Metadata", value);
      }
    }


    /// <summary>
    /// An int with DefaultValue(600). SetValue turns 600 into the text "600" for the base
    /// dictionary, while the user-input list keeps the int.
    /// </summary>
    [System.ComponentModel.Description("The tolerance, in seconds, for stale data in the specified cache database.")]
    [DisplayName("Cache Tolerance")]
    [DefaultValue(600)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public int CacheTolerance
    {
      get { return PropertyManagerInternal.CacheTolerance; }
      set
      {
          PropertyManagerInternal.CacheTolerance = value;
          SetValue("Cache Tolerance", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false, stored under "Offline".
    /// </summary>
    [System.ComponentModel.Description("Get the data from the specified cache database instead of live Amazon Redshift data.")]
    [DisplayName("Offline")]
    [DefaultValue(false)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Offline
    {
      get { return PropertyManagerInternal.Offline; }
      set
      {
          PropertyManagerInternal.Offline = value;
          SetValue("Offline", value);
      }
    }
    #endregion
    #region "Properties:Firewall"
    /// <summary>
    /// Firewall password, masked in a grid by PasswordPropertyText.
    /// </summary>
    [System.ComponentModel.Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
    [DisplayName("Firewall Password")]
    [DefaultValue("")]
    [Category("Firewall")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPassword
    {
      get { return PropertyManagerInternal.FirewallPassword; }
      set
      {
          PropertyManagerInternal.FirewallPassword = value;
          SetValue("Firewall Password", value);
      }
    }


    /// <summary>
    /// An int defaulting to 0; assigning 8080 stores "8080" under "Firewall Port" and 8080 under
    /// "firewallport".
    /// </summary>
    [System.ComponentModel.Description("Specifies the TCP port to be used for a proxy-based firewall.")]
    [DisplayName("Firewall Port")]
    [DefaultValue(0)]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public int FirewallPort
    {
      get { return PropertyManagerInternal.FirewallPort; }
      set
      {
          PropertyManagerInternal.FirewallPort = value;
          SetValue("Firewall Port", value);
      }
    }


    /// <summary>
    /// Host of the proxy-based firewall, passed through as text.
    /// </summary>
    [System.ComponentModel.Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
    [DisplayName("Firewall Server")]
    [DefaultValue("")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallServer
    {
      get { return PropertyManagerInternal.FirewallServer; }
      set
      {
          PropertyManagerInternal.FirewallServer = value;
          SetValue("Firewall Server", value);
      }
    }


    /// <summary>
    /// The default "NONE" is the first of the four candidate values handled by the converter.
    /// </summary>
    [System.ComponentModel.Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
    [DisplayName("Firewall Type")]
    [DefaultValue("NONE")]
    [Category("Firewall")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallType
    {
      get { return PropertyManagerInternal.FirewallType; }
      set
      {
          PropertyManagerInternal.FirewallType = value;
          SetValue("Firewall Type", value);
      }
    }


    /// <summary>
    /// User for the firewall proxy, stored under "Firewall User".
    /// </summary>
    [System.ComponentModel.Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
    [DisplayName("Firewall User")]
    [DefaultValue("")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser
    {
      get { return PropertyManagerInternal.FirewallUser; }
      set
      {
          PropertyManagerInternal.FirewallUser = value;
          SetValue("Firewall User", value);
      }
    }

    #endregion
    #region "Properties:Logging"
    /// <summary>
    /// FileSelector is the grid editor attached here. The chosen path is stored as text like any
    /// other string setting.
    /// </summary>
    [System.ComponentModel.Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
    [DisplayName("Logfile")]
    [DefaultValue("")]
    [Category("Logging")]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string Logfile
    {
      get { return PropertyManagerInternal.Logfile; }
      set
      {
          PropertyManagerInternal.Logfile = value;
          SetValue("Logfile", value);
      }
    }


    /// <summary>
    /// Kept as text such as "100MB"; parsing the size is left to the manager.
    /// </summary>
    [System.ComponentModel.Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
    [DisplayName("Max Log File Size")]
    [DefaultValue("100MB")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize
    {
      get { return PropertyManagerInternal.MaxLogFileSize; }
      set
      {
          PropertyManagerInternal.MaxLogFileSize = value;
          SetValue("Max Log File Size", value);
      }
    }


    /// <summary>
    /// An int defaulting to -1; SetValue stores the text "-1", and the user-input list keeps the
    /// int.
    /// </summary>
    [System.ComponentModel.Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
    [DisplayName("Max Log File Count")]
    [DefaultValue(-1)]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxLogFileCount
    {
      get { return PropertyManagerInternal.MaxLogFileCount; }
      set
      {
          PropertyManagerInternal.MaxLogFileCount = value;
          SetValue("Max Log File Count", value);
      }
    }


    /// <summary>
    /// Semicolon-separated module names kept as one string; empty is the default.
    /// </summary>
    [System.ComponentModel.Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
    [DisplayName("Log Modules")]
    [DefaultValue("")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public string LogModules
    {
      get { return PropertyManagerInternal.LogModules; }
      set
      {
          PropertyManagerInternal.LogModules = value;
          SetValue("Log Modules", value);
      }
    }

    #endregion
    #region "Properties:Proxy"
    /// <summary>
    /// The default "BASIC" is the first of six candidate schemes.
    /// </summary>
    [System.ComponentModel.Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
    [DisplayName("Proxy Auth Scheme")]
    [DefaultValue("BASIC")]
    [Category("Proxy")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyAuthScheme
    {
      get { return PropertyManagerInternal.ProxyAuthScheme; }
      set
      {
          PropertyManagerInternal.ProxyAuthScheme = value;
          SetValue("Proxy Auth Scheme", value);
      }
    }


    /// <summary>
    /// Defaults to true, so a grid shows false as a change.
    /// </summary>
    [System.ComponentModel.Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
    [DisplayName("Proxy Auto Detect")]
    [DefaultValue(true)]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect
    {
      get { return PropertyManagerInternal.ProxyAutoDetect; }
      set
      {
          PropertyManagerInternal.ProxyAutoDetect = value;
          SetValue("Proxy Auto Detect", value);
      }
    }


    /// <summary>
    /// Semicolon-separated host list kept as a single string.
    /// </summary>
    [System.ComponentModel.Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
    [DisplayName("Proxy Exceptions")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyExceptions
    {
      get { return PropertyManagerInternal.ProxyExceptions; }
      set
      {
          PropertyManagerInternal.ProxyExceptions = value;
          SetValue("Proxy Exceptions", value);
      }
    }


    /// <summary>
    /// Proxy password, masked in a grid.
    /// </summary>
    [System.ComponentModel.Description("The password associated with the user specified in the ProxyUser connection property.")]
    [DisplayName("Proxy Password")]
    [DefaultValue("")]
    [Category("Proxy")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword
    {
      get { return PropertyManagerInternal.ProxyPassword; }
      set
      {
          PropertyManagerInternal.ProxyPassword = value;
          SetValue("Proxy Password", value);
      }
    }


    /// <summary>
    /// An int defaulting to 80, unlike the string-typed Port and SSHPort.
    /// </summary>
    [System.ComponentModel.Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
    [DisplayName("Proxy Port")]
    [DefaultValue(80)]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public int ProxyPort
    {
      get { return PropertyManagerInternal.ProxyPort; }
      set
      {
          PropertyManagerInternal.ProxyPort = value;
          SetValue("Proxy Port", value);
      }
    }


    /// <summary>
    /// Proxy host, stored under "Proxy Server" and normalised as "proxyserver".
    /// </summary>
    [System.ComponentModel.Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
    [DisplayName("Proxy Server")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer
    {
      get { return PropertyManagerInternal.ProxyServer; }
      set
      {
          PropertyManagerInternal.ProxyServer = value;
          SetValue("Proxy Server", value);
      }
    }


    /// <summary>
    /// The default "AUTO" is the first of four candidate values.
    /// </summary>
    [System.ComponentModel.Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
    [DisplayName("Proxy SSL Type")]
    [DefaultValue("AUTO")]
    [Category("Proxy")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxySSLType
    {
      get { return PropertyManagerInternal.ProxySSLType; }
      set
      {
          PropertyManagerInternal.ProxySSLType = value;
          SetValue("Proxy SSL Type", value);
      }
    }


    /// <summary>
    /// Proxy user, handled like the other proxy credentials.
    /// </summary>
    [System.ComponentModel.Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
    [DisplayName("Proxy User")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser
    {
      get { return PropertyManagerInternal.ProxyUser; }
      set
      {
          PropertyManagerInternal.ProxyUser = value;
          SetValue("Proxy User", value);
      }
    }
    #endregion
    #region "Properties:Redshift"
    /// <summary>
    /// Filed under the Caching category by its attribute, although it sits in a different region of
    /// the code.
    /// </summary>
    [System.ComponentModel.Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
    [DisplayName("Auto Cache")]
    [DefaultValue(false)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public bool AutoCache
    {
      get { return PropertyManagerInternal.AutoCache; }
      set
      {
          PropertyManagerInternal.AutoCache = value;
          SetValue("Auto Cache", value);
      }
    }


    /// <summary>
    /// The cache database connection string is held as a single value. Its own semicolons stay
    /// inside the value, and how it is quoted when written out is up to the composer.
    /// </summary>
    [System.ComponentModel.Description("The connection string for the specified cache database.")]
    [DisplayName("Cache Connection")]
    [DefaultValue("")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection
    {
      get { return PropertyManagerInternal.CacheConnection; }
      set
      {
          PropertyManagerInternal.CacheConnection = value;
          SetValue("Cache Connection", value);
      }
    }


    /// <summary>
    /// Class name of the cache driver, passed through as text.
    /// </summary>
    [System.ComponentModel.Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
    [DisplayName("Cache Driver")]
    [DefaultValue("")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheDriver
    {
      get { return PropertyManagerInternal.CacheDriver; }
      set
      {
          PropertyManagerInternal.CacheDriver = value;
          SetValue("Cache Driver", value);
      }
    }


    /// <summary>
    /// Namespace of the cache provider, stored as text under "Cache Provider".
    /// </summary>
    [System.ComponentModel.Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
    [DisplayName("Cache Provider")]
    [DefaultValue("")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheProvider
    {
      get { return PropertyManagerInternal.CacheProvider; }
      set
      {
          PropertyManagerInternal.CacheProvider = value;
          SetValue("Cache Provider", value);
      }
    }


    /// <summary>
    /// The display name "COPY Conversion Parameters" normalises to "copyconversionparameters"; the
    /// value is a comma-separated list kept whole.
    /// </summary>
    [System.ComponentModel.Description("Specifies the coma separated list of parameter to use in the COPY command when InsertMode is S3Staging or S3StagingWithIAM. Supported parameters are: BLANKSASNULL DELIMITER EMPTYASNULL EXPLICIT_IDS NULL AS TRIMBLANKS TRUNCATECOLUMNS.")]
    [DisplayName("COPY Conversion Parameters")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string COPYConversionParameters
    {
      get { return PropertyManagerInternal.COPYConversionParameters; }
      set
      {
          PropertyManagerInternal.COPYConversionParameters = value;
          SetValue("COPY Conversion Parameters", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false, stored under "Enable Foreign Key Detection".
    /// </summary>
    [System.ComponentModel.Description("Whether to detect the foreign keys in ODBC.")]
    [DisplayName("Enable Foreign Key Detection")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool EnableForeignKeyDetection
    {
      get { return PropertyManagerInternal.EnableForeignKeyDetection; }
      set
      {
          PropertyManagerInternal.EnableForeignKeyDetection = value;
          SetValue("Enable Foreign Key Detection", value);
      }
    }


    /// <summary>
    /// Defaults to false; stored as "True" or "False" under "Auto Create".
    /// </summary>
    [System.ComponentModel.Description("Specify true to create a database user with the name specified for User if one does not exist while connecting with IAM credentials. See AuthScheme .")]
    [DisplayName("Auto Create")]
    [DefaultValue(false)]
    [Category("AWS Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public bool AutoCreate
    {
      get { return PropertyManagerInternal.AutoCreate; }
      set
      {
          PropertyManagerInternal.AutoCreate = value;
          SetValue("Auto Create", value);
      }
    }


    /// <summary>
    /// Principal ARN text for AWS sign-in, passed through unchanged.
    /// </summary>
    [System.ComponentModel.Description("The ARN of the SAML Identity provider in your AWS account.")]
    [DisplayName("AWS Principal ARN")]
    [DefaultValue("")]
    [Category("AWS Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSPrincipalARN
    {
      get { return PropertyManagerInternal.AWSPrincipalARN; }
      set
      {
          PropertyManagerInternal.AWSPrincipalARN = value;
          SetValue("AWS Principal ARN", value);
      }
    }


    /// <summary>
    /// The tenant value is kept as given, either name or ID; nothing here tells the two apart.
    /// </summary>
    [System.ComponentModel.Description("Identifies the Amazon Redshift tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
    [MyBrowsable]
    [DisplayName("Azure Tenant")]
    [DefaultValue("")]
    [Category("Azure Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string AzureTenant
    {
      get { return PropertyManagerInternal.AzureTenant; }
      set
      {
          PropertyManagerInternal.AzureTenant = value;
          SetValue("Azure Tenant", value);
      }
    }


    /// <summary>
    /// An int defaulting to 0, which its description treats as one request for the whole batch.
    /// </summary>
    [System.ComponentModel.Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
    [DisplayName("Batch Size")]
    [DefaultValue(0)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int BatchSize
    {
      get { return PropertyManagerInternal.BatchSize; }
      set
      {
          PropertyManagerInternal.BatchSize = value;
          SetValue("Batch Size", value);
      }
    }


    /// <summary>
    /// Comma-separated schema filter held as one string.
    /// </summary>
    [System.ComponentModel.Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
    [DisplayName("Browsable Schemas")]
    [DefaultValue("")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string BrowsableSchemas
    {
      get { return PropertyManagerInternal.BrowsableSchemas; }
      set
      {
          PropertyManagerInternal.BrowsableSchemas = value;
          SetValue("Browsable Schemas", value);
      }
    }


    /// <summary>
    /// Callback URL text for OAuth, stored under "Callback URL".
    /// </summary>
    [System.ComponentModel.Description("The URL users return to after authenticating to Amazon Redshift via OAuth.")]
    [DisplayName("Callback URL")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public string CallbackURL
    {
      get { return PropertyManagerInternal.CallbackURL; }
      set
      {
          PropertyManagerInternal.CallbackURL = value;
          SetValue("Callback URL", value);
      }
    }


    /// <summary>
    /// Comma-delimited group names kept as one string.
    /// </summary>
    [System.ComponentModel.Description("A comma-delimited list of the names of one or more existing database groups the database user joins for the current session when connecting with IAM credentials. See AuthScheme .")]
    [DisplayName("Db Groups")]
    [DefaultValue("")]
    [Category("AWS Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string DbGroups
    {
      get { return PropertyManagerInternal.DbGroups; }
      set
      {
          PropertyManagerInternal.DbGroups = value;
          SetValue("Db Groups", value);
      }
    }


    /// <summary>
    /// Free text with an empty default, stored under "Default Domain".
    /// </summary>
    [System.ComponentModel.Description("This property is used for the Oracle Database Gateway for ODBC.")]
    [DisplayName("Default Domain")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string DefaultDomain
    {
      get { return PropertyManagerInternal.DefaultDomain; }
      set
      {
          PropertyManagerInternal.DefaultDomain = value;
          SetValue("Default Domain", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false, stored under "Fetch Result Set Metadata".
    /// </summary>
    [System.ComponentModel.Description("This field sets whether the provider retrieves metadata pertaining to the schema and table name for resultset columns returned by the server.")]
    [DisplayName("Fetch Result Set Metadata")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool FetchResultSetMetadata
    {
      get { return PropertyManagerInternal.FetchResultSetMetadata; }
      set
      {
          PropertyManagerInternal.FetchResultSetMetadata = value;
          SetValue("Fetch Result Set Metadata", value);
      }
    }


    /// <summary>
    /// The schema names are passed on with their case as given.
    /// </summary>
    [System.ComponentModel.Description("Visibility restriction filter which is used to hide the list of schemas by metadata quering. For example, 'information_schema, pg_catalog'. Schema names are case sensitive.")]
    [DisplayName("Ignored Schemas")]
    [DefaultValue("")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string IgnoredSchemas
    {
      get { return PropertyManagerInternal.IgnoredSchemas; }
      set
      {
          PropertyManagerInternal.IgnoredSchemas = value;
          SetValue("Ignored Schemas", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false; normalised as "includedualtable".
    /// </summary>
    [System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [DisplayName("Include Dual Table")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeDualTable
    {
      get { return PropertyManagerInternal.IncludeDualTable; }
      set
      {
          PropertyManagerInternal.IncludeDualTable = value;
          SetValue("Include Dual Table", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false; normalised as "includetabletypes".
    /// </summary>
    [System.ComponentModel.Description("If set to true, the provider will query for the types of individual tables and views.")]
    [DisplayName("Include Table Types")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeTableTypes
    {
      get { return PropertyManagerInternal.IncludeTableTypes; }
      set
      {
          PropertyManagerInternal.IncludeTableTypes = value;
          SetValue("Include Table Types", value);
      }
    }


    /// <summary>
    /// The default "GETANDREFRESH" is the last of three candidates.
    /// </summary>
    [System.ComponentModel.Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
    [DisplayName("Initiate OAuth")]
    [DefaultValue("GETANDREFRESH")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [Category("OAuth")]
    [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
    [RefreshProperties(RefreshProperties.All)]
    public string InitiateOAuth
    {
      get { return PropertyManagerInternal.InitiateOAuth; }
      set
      {
          PropertyManagerInternal.InitiateOAuth = value;
          SetValue("Initiate OAuth", value);
      }
    }


    /// <summary>
    /// The default "DML" is one of three candidates. The S3 bucket, folder and role settings below
    /// are the ones whose descriptions tie them to the staging modes.
    /// </summary>
    [System.ComponentModel.Description("Specifies what method to use when inserting bulk data. By default DML mode is used.")]
    [DisplayName("Insert Mode")]
    [DefaultValue("DML")]
    [TypeConverter(typeof(RedshiftConnectionStringBuilderConverter))]
    [Category("")]
    [CandidateValue("DML,S3Staging,S3StagingWithIAM")]
    [RefreshProperties(RefreshProperties.All)]
    public string InsertMode
    {
      get { return PropertyManagerInternal.InsertMode; }
      set
      {
          PropertyManagerInternal.InsertMode = value;
          SetValue("Insert Mode", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false; its description pairs it with AWSRegion.
    /// </summary>
    [System.ComponentModel.Description("The provider cannot detect endpoint to connect, if you are using a custom domain names for connections. Set this property to True when you are connecting to the Amazon Redshift serverless instance, as well specify the property AWSRegion in this case.")]
    [DisplayName("Is Serverless")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IsServerless
    {
      get { return PropertyManagerInternal.IsServerless; }
      set
      {
          PropertyManagerInternal.IsServerless = value;
          SetValue("Is Serverless", value);
      }
    }


    /// <summary>
    /// An int defaulting to 255; SetValue stores "255".
    /// </summary>
    [System.ComponentModel.Description("The maximum length of a primary key column.")]
    [DisplayName("Limit Key Size")]
    [DefaultValue(255)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int LimitKeySize
    {
      get { return PropertyManagerInternal.LimitKeySize; }
      set
      {
          PropertyManagerInternal.LimitKeySize = value;
          SetValue("Limit Key Size", value);
      }
    }


    /// <summary>
    /// A schema directory path with an environment-variable token in its default, edited with
    /// FolderSelector.
    /// </summary>
    [System.ComponentModel.Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
    [DisplayName("Location")]
    [DefaultValue("%APPDATA%\\EvdeFen\\Redshift Data Provider\\Schema")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    public string Location
    {
      get { return PropertyManagerInternal.Location; }
      set
      {
          PropertyManagerInternal.Location = value;
          SetValue("Location", value);
      }
    }


    /// <summary>
    /// The display name "LZ4 Compression" normalises to "lz4compression".
    /// </summary>
    [System.ComponentModel.Description("When set the driver notifies the server to compress data packets with lz4 compression algorithm.")]
    [DisplayName("LZ4 Compression")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool LZ4Compression
    {
      get { return PropertyManagerInternal.LZ4Compression; }
      set
      {
          PropertyManagerInternal.LZ4Compression = value;
          SetValue("LZ4 Compression", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false, stored under "Map Bigint To Varchar".
    /// </summary>
    [System.ComponentModel.Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
    [DisplayName("Map Bigint To Varchar")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapBigintToVarchar
    {
      get { return PropertyManagerInternal.MapBigintToVarchar; }
      set
      {
          PropertyManagerInternal.MapBigintToVarchar = value;
          SetValue("Map Bigint To Varchar", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false, stored under "Map To Int".
    /// </summary>
    [System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
    [DisplayName("Map To Int")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToInt
    {
      get { return PropertyManagerInternal.MapToInt; }
      set
      {
          PropertyManagerInternal.MapToInt = value;
          SetValue("Map To Int", value);
      }
    }

    /// <summary>
    /// Kept as a string with default "-1", unlike the int-typed MaxRows, so the grid's default
    /// comparison is textual.
    /// </summary>
    [System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [DisplayName("Map To Long Varchar")]
    [DefaultValue("-1")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string MapToLongVarchar
    {
      get { return PropertyManagerInternal.MapToLongVarchar; }
      set
      {
          PropertyManagerInternal.MapToLongVarchar = value;
          SetValue("Map To Long Varchar", value);
      }
    }


    /// <summary>
    /// Defaults to true, the opposite of the neighbouring mapping flags.
    /// </summary>
    [System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
    [DisplayName("Map To WVarchar")]
    [DefaultValue(true)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToWVarchar
    {
      get { return PropertyManagerInternal.MapToWVarchar; }
      set
      {
          PropertyManagerInternal.MapToWVarchar = value;
          SetValue("Map To WVarchar", value);
      }
    }


    /// <summary>
    /// An int defaulting to 16000; stored as "16000" in the base dictionary.
    /// </summary>
    [System.ComponentModel.Description("The maximum column size.")]
    [DisplayName("Maximum Column Size")]
    [DefaultValue(16000)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaximumColumnSize
    {
      get { return PropertyManagerInternal.MaximumColumnSize; }
      set
      {
          PropertyManagerInternal.MaximumColumnSize = value;
          SetValue("Maximum Column Size", value);
      }
    }


    /// <summary>
    /// An int defaulting to -1.
    /// </summary>
    [System.ComponentModel.Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
    [DisplayName("Max Rows")]
    [DefaultValue(-1)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxRows
    {
      get { return PropertyManagerInternal.MaxRows; }
      set
      {
          PropertyManagerInternal.MaxRows = value;
          SetValue("Max Rows", value);
      }
    }


    /// <summary>
    /// Access token text, stored under "OAuth Access Token" like any other string.
    /// </summary>
    [System.ComponentModel.Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
    [DisplayName("OAuth Access Token")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthAccessToken
    {
      get { return PropertyManagerInternal.OAuthAccessToken; }
      set
      {
          PropertyManagerInternal.OAuthAccessToken = value;
          SetValue("OAuth Access Token", value);
      }
    }


    /// <summary>
    /// Client ID text, normalised as "oauthclientid".
    /// </summary>
    [System.ComponentModel.Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
    [DisplayName("OAuth Client Id")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthClientId
    {
      get { return PropertyManagerInternal.OAuthClientId; }
      set
      {
          PropertyManagerInternal.OAuthClientId = value;
          SetValue("OAuth Client Id", value);
      }
    }


    /// <summary>
    /// Client secret, stored under "OAuth Client Secret" in the base dictionary.
    /// </summary>
    [System.ComponentModel.Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
    [DisplayName("OAuth Client Secret")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthClientSecret
    {
      get { return PropertyManagerInternal.OAuthClientSecret; }
      set
      {
          PropertyManagerInternal.OAuthClientSecret = value;
          SetValue("OAuth Client Secret", value);
      }
    }


    /// <summary>
    /// A string setting, so a lifetime in seconds is kept as text such as "3600".
    /// </summary>
    [System.ComponentModel.Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
    [DisplayName("OAuth Expires In")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthExpiresIn
    {
      get { return PropertyManagerInternal.OAuthExpiresIn; }
      set
      {
          PropertyManagerInternal.OAuthExpiresIn = value;
          SetValue("OAuth Expires In", value);
      }
    }


    [System.ComponentModel.Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
    [DisplayName("OAuth Settings Location")]
    [DefaultValue("registry://%DSN%")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    public string OAuthSettingsLocation
    {
      get { return PropertyManagerInternal.OAuthSettingsLocation; }
      set
      {
          PropertyManagerInternal.OAuthSettingsLocation = value;
          SetValue("OAuth Settings Location", value);
      }
    }


    /// <summary>
    /// The timestamp is held as text, not as a number.
    /// </summary>
    [System.ComponentModel.Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
    [DisplayName("OAuth Token Timestamp")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthTokenTimestamp
    {
      get { return PropertyManagerInternal.OAuthTokenTimestamp; }
      set
      {
          PropertyManagerInternal.OAuthTokenTimestamp = value;
          SetValue("OAuth Token Timestamp", value);
      }
    }


    /// <summary>
    /// Verifier code text, stored under "OAuth Verifier".
    /// </summary>
    [System.ComponentModel.Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
    [DisplayName("OAuth Verifier")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthVerifier
    {
      get { return PropertyManagerInternal.OAuthVerifier; }
      set
      {
          PropertyManagerInternal.OAuthVerifier = value;
          SetValue("OAuth Verifier", value);
      }
    }


    /// <summary>
    /// PKCE verifier text, normalised as "pkceverifier".
    /// </summary>
    [System.ComponentModel.Description("The PKCE code verifier generated from executing the GetOAuthAuthorizationUrl stored procedure for PKCE authentication schemes.")]
    [DisplayName("PKCE Verifier")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public string PKCEVerifier
    {
      get { return PropertyManagerInternal.PKCEVerifier; }
      set
      {
          PropertyManagerInternal.PKCEVerifier = value;
          SetValue("PKCE Verifier", value);
      }
    }


    /// <summary>
    /// A single-word display name, so the base key "RTK" and the normalised "rtk" differ only in
    /// case.
    /// </summary>
    [System.ComponentModel.Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
    [DisplayName("RTK")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string RTK
    {
      get { return PropertyManagerInternal.RTK; }
      set
      {
          PropertyManagerInternal.RTK = value;
          SetValue("RTK", value);
      }
    }


    /// <summary>
    /// Bucket name text, stored under "S3 Bucket".
    /// </summary>
    [System.ComponentModel.Description("Specifies the name of AWS S3 bucket to upload bulk data for staging.")]
    [DisplayName("S3 Bucket")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string S3Bucket
    {
      get { return PropertyManagerInternal.S3Bucket; }
      set
      {
          PropertyManagerInternal.S3Bucket = value;
          SetValue("S3 Bucket", value);
      }
    }


    /// <summary>
    /// An empty default leaves the folder unset.
    /// </summary>
    [System.ComponentModel.Description("Specifies the name of the folder in AWS S3 bucket to upload bulk data for staging. By default bulk data are staged in the root folder.")]
    [DisplayName("S3 Bucket Folder")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string S3BucketFolder
    {
      get { return PropertyManagerInternal.S3BucketFolder; }
      set
      {
          PropertyManagerInternal.S3BucketFolder = value;
          SetValue("S3 Bucket Folder", value);
      }
    }


    /// <summary>
    /// Its default is the literal word "default", not an empty string.
    /// </summary>
    [System.ComponentModel.Description("The Amazon Resource Name of the role to use when authenticating S3 with IAM role by the COPY command for the bulk inserts.")]
    [DisplayName("Redshift To S3 Role ARN")]
    [DefaultValue("default")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string RedshiftToS3RoleARN
    {
      get { return PropertyManagerInternal.RedshiftToS3RoleARN; }
      set
      {
          PropertyManagerInternal.RedshiftToS3RoleARN = value;
          SetValue("Redshift To S3 Role ARN", value);
      }
    }


    /// <summary>
    /// OAuth scope text, stored under "Scope".
    /// </summary>
    [System.ComponentModel.Description("Specifies the scope of the authenticating user's access to the application.  Generally specified at the time the custom OAuth application is created (if necessary), so that the authenticating user can obtain the the level of access appropriate to their credentials.")]
    [DisplayName("Scope")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public string Scope
    {
      get { return PropertyManagerInternal.Scope; }
      set
      {
          PropertyManagerInternal.Scope = value;
          SetValue("Scope", value);
      }
    }


    /// <summary>
    /// Exchange URL text for SSO, normalised as "ssoexchangeurl".
    /// </summary>
    [System.ComponentModel.Description("The URL used for consuming the SAML response and exchanging it for service specific credentials.")]
    [DisplayName("SSO Exchange Url")]
    [DefaultValue("")]
    [Category("SSO")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSOExchangeUrl
    {
      get { return PropertyManagerInternal.SSOExchangeUrl; }
      set
      {
          PropertyManagerInternal.SSOExchangeUrl = value;
          SetValue("SSO Exchange Url", value);
      }
    }


    /// <summary>
    /// Login URL of the identity provider, passed through unchanged.
    /// </summary>
    [System.ComponentModel.Description("The identity provider's login URL.")]
    [DisplayName("SSO Login URL")]
    [DefaultValue("")]
    [Category("SSO")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSOLoginURL
    {
      get { return PropertyManagerInternal.SSOLoginURL; }
      set
      {
          PropertyManagerInternal.SSOLoginURL = value;
          SetValue("SSO Login URL", value);
      }
    }


    /// <summary>
    /// Semicolon-separated properties for the identity provider kept as one string.
    /// </summary>
    [System.ComponentModel.Description("Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.")]
    [DisplayName("SSO Properties")]
    [DefaultValue("")]
    [Category("SSO")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSOProperties
    {
      get { return PropertyManagerInternal.SSOProperties; }
      set
      {
          PropertyManagerInternal.SSOProperties = value;
          SetValue("SSO Properties", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false, stored under "Strip Out Nulls".
    /// </summary>
    [System.ComponentModel.Description("When set the null characters are stripped out from character values in bulk operations.")]
    [DisplayName("Strip Out Nulls")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool StripOutNulls
    {
      get { return PropertyManagerInternal.StripOutNulls; }
      set
      {
          PropertyManagerInternal.StripOutNulls = value;
          SetValue("Strip Out Nulls", value);
      }
    }


    /// <summary>
    /// The DefaultValue attribute here is 10, the same as the default given in the
    /// description.
    /// </summary>
    [System.ComponentModel.Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 10 seconds. Set to 0 to disable the timeout.")]
    [DisplayName("Timeout")]
    [DefaultValue(10)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int Timeout
    {
      // An int; SetValue stores 0 as "0" under "Timeout".
      get { return PropertyManagerInternal.Timeout; }
      set
      {
          PropertyManagerInternal.Timeout = value;
          SetValue("Timeout", value);
      }
    }


    /// <summary>
    /// Time zone text, stored under "Time Zone" and normalised as "timezone".
    /// </summary>
    [System.ComponentModel.Description("Set time zone for the current session.")]
    [DisplayName("Time Zone")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string TimeZone
    {
      get { return PropertyManagerInternal.TimeZone; }
      set
      {
          PropertyManagerInternal.TimeZone = value;
          SetValue("Time Zone", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false, stored under "Upper Case Identifiers".
    /// </summary>
    [System.ComponentModel.Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DisplayName("Upper Case Identifiers")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UpperCaseIdentifiers
    {
      get { return PropertyManagerInternal.UpperCaseIdentifiers; }
      set
      {
          PropertyManagerInternal.UpperCaseIdentifiers = value;
          SetValue("Upper Case Identifiers", value);
      }
    }


    /// <summary>
    /// A bool defaulting to false; normalised as "useuidforstaging".
    /// </summary>
    [System.ComponentModel.Description("Use this property in combination with InsertMode assigned with S3Staging or S3StagingWithIAM. By default the the driver creates staging files with names that prepend the targeted table's name, so the files are overwritten between sessions. When the property is set to True , the provider additionally attaches temporary unique identifiers to these names. It may be required if you use parallel jobs to insert rows into the same table. Thus, the staging files are not overwritten by the jobs. A caveat is that using this property adds to the number of staging files put onto S3 bucket, since the file names are not controlled by the driver between different sessions. In this case you may want to define an AWS S3 policy on the bucket to remove staging files that were stored in a bucket automatically.")]
    [DisplayName("Use UID For Staging")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseUIDForStaging
    {
      get { return PropertyManagerInternal.UseUIDForStaging; }
      set
      {
          PropertyManagerInternal.UseUIDForStaging = value;
          SetValue("Use UID For Staging", value);
      }
    }
    #endregion
    /// <summary>
    /// Both accessors delegate to TryGetValue and TrySetValue, which normalise the key. Callers can
    /// therefore use any spacing or casing, and any key that none of the sources accepts raises
    /// ArgumentException.
    /// </summary>
    public override object this[string key]
    {
      get
      {
        object value = null;
        if (TryGetValue(key, out value))
        {
          return value;
        }
        else
        {
          // InvalidKeyword only builds the exception, so the throw happens here and the stack
          // trace starts in the indexer.
          throw InvalidKeyword(key);
        }
      }

      set
      {
        // Assigning a hidden key stores text in the hidden store, and assigning a documented key
        // updates the manager, the base dictionary and the user-input list.
        if (!TrySetValue(key, value))
        {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Empties the base dictionary and the manager's values, and drops the hidden and user-input
    /// collections, which are rebuilt empty on next use. The manager object itself and the cached
    /// Keys collection are kept.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        PropertyManagerInternal.Clear();
        _undocumentedProperties = null;
        _userInputProperties = null;
    }

    /// <summary>
    /// The keywords come from the manager, not the base dictionary. Keys therefore lists the
    /// documented settings whether or not they are set and leaves out hidden ones. ToArray copies
    /// the list, so the cached collection does not change if the manager's list does.
    /// </summary>
    public override ICollection Keys
    {
      get
      {
        if (_validKeyWords == null)
        {
          List<string> properties = PropertyManagerInternal.GetAllKeywords();
          _validKeyWords = new ReadOnlyCollection<string>(properties.ToArray());
        }
        return _validKeyWords;
      }
    }

    public override bool Remove(string key)
    {
      // Hidden keys are tried first with the normalised key. Remove("Fetch Size") deletes the
      // "fetchsize" entry and returns at once, without touching the base dictionary or the
      // manager.
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
      {
        return true;
      }
      // For a documented key, the manager maps the normalised name to the display name under which
      // SetValue stored the base entry. If the manager has no name for it, the key is used exactly
      // as passed.
      string displayName = PropertyManagerInternal.GetPropertyName(regex.Replace(key, string.Empty).ToLowerInvariant());
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      // Because && short-circuits, the manager is asked to remove the key only when the base
      // dictionary held it. The result is true only when both removals succeed.
      if (base.Remove(key) && PropertyManagerInternal.Remove(key))
        return true;
      return false;
    }

    /// <summary>
    /// Unlike the indexer, this passes the keyword to the manager without normalisation and then
    /// falls back to the base dictionary of display names. The hidden store is not checked, so a
    /// whitelisted key that TryGetValue accepts can still report false here.
    /// </summary>
    public override bool ContainsKey(string keyword)
    {
      if (PropertyManagerInternal.ContainsKeyword(keyword))
      {
        return true;
      }
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Reads the EvdeFenApp setting from the raw connection string to choose which platform the
    /// property manager is built for. If the setting is absent or has no value, "odbc" is used.
    /// </summary>
    private static string GetPlatform(string connString)
    {
        // Used when the key is missing, when it is followed by anything other than a space or '=',
        // or when nothing follows its '='.
        string platform = "odbc";

        // string.IndexOf(string) is case-sensitive, so "evdefenapp=excel" is not found and "odbc"
        // stays. Only the first occurrence is examined, so an earlier longer key starting with the
        // same text hides a later real one.
        int idx = connString.IndexOf("EvdeFenApp");
        int count = "EvdeFenApp".Length;

        // The key only counts if a space or '=' follows it, so a longer key that merely starts
        // with EvdeFenApp is not taken for it. The bounds check stops the index from running past
        // the end of the string.
        if ((idx > -1) && ((idx + count < connString.Length) && (connString[idx + count] == ' ' || connString[idx + count] == '=')))
        {
            // The value runs up to the next ';' after the key, or to the end of the string if
            // there is none. For example, "EvdeFenApp=excel;Server=x" gives "excel".
            int endIdx = connString.IndexOf(";", idx);
            string propertyEvdeFenApp = string.Empty;

            if (endIdx > -1)
            {
                // For "A=1;EvdeFenApp=excel;B=2", idx is 4 and endIdx is 20, so Substring(4, 16)
                // gives "EvdeFenApp=excel"; the ';' itself is not included.
                propertyEvdeFenApp = connString.Substring(idx, endIdx - idx);
            }
            else
            {
                // With no ';' after the key, as in "Server=x;EvdeFenApp=ado", idx is 9 and the
                // slice runs to the end: "EvdeFenApp=ado".
                propertyEvdeFenApp = connString.Substring(idx);
            }

            // The first '=' in the slice. In "EvdeFenApp = excel" it is at 11, and the platform
            // becomes " excel" with its leading space, since nothing is trimmed. "EvdeFenApp ;x"
            // has no '=' in its slice and keeps "odbc".
            int eqIdx = propertyEvdeFenApp.IndexOf("=");

            // The second test rejects an '=' at the end of the slice. For "EvdeFenApp=;Server=x",
            // the slice "EvdeFenApp=" has length 11 and eqIdx is 10, so "odbc" remains.
            if (eqIdx > -1 && ((eqIdx + 1) < propertyEvdeFenApp.Length))
            {
                platform = propertyEvdeFenApp.Substring(eqIdx + 1);
            }
        }

        return platform;
    }

    private Exception InvalidKeyword(string keyword)
    {
      // The keyword is the single argument of the message passed to the formatter, so the error
      // names the key exactly as the caller gave it.
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
    }


    /// <summary>
    /// Declared without override, so it hides the base property. Code that holds the builder as a
    /// DbConnectionStringBuilder reaches the base version, while this class and callers typed as
    /// this class reach this one.
    /// </summary>
    public string ConnectionString
    {
      get
      {
        // The text is rebuilt from current state on each read rather than returned from storage:
        // documented keys first, in Keys order, then set hidden keys in whitelist order.
        XmlDataProvider.ConnectionStringComposer connectionString = new XmlDataProvider.ConnectionStringComposer();

        foreach (string key in Keys)
        {
          // The lower-cased keyword is both the lookup key and the key text written to the output.
          string lKey = key.ToLowerInvariant();
          object Value;
          // ShouldSerialize, a virtual member of the base builder, decides which documented keys
          // are written. TryGetValue then confirms the key resolves before the indexer is read.
          if (ShouldSerialize(lKey) && TryGetValue(lKey, out Value))
          {
            // Conversion uses the invariant culture, so CacheTolerance 600 is written as "600" and
            // a bool as "True" whatever the current culture. A null value reaches the composer as
            // null.
            connectionString.Append(lKey, this[lKey] == null ? null : Convert.ToString(this[lKey], System.Globalization.CultureInfo.InvariantCulture));
          }
        }

        // Only whitelisted hidden keys that have a value are written, in list order. Values stored
        // under the "_persist_" prefix are not in the list, so this output leaves them out.
        foreach (string key in ProviderUndocumentedPropertyList)
        {
          string lKey = key.ToLowerInvariant();
          if (UndocumentedProperties.ContainsKey(lKey))
          {
            connectionString.Append(lKey, UndocumentedProperties[lKey]);
          }
        }

        return connectionString.GetConnectionString();
      }
      set
      {
        // Null or empty text goes straight to the base class and keeps the current manager object,
        // so the platform chosen by an earlier assignment stays in place.
        if (String.IsNullOrEmpty(value))
          base.ConnectionString = value;
        else
        {
          // The platform is read from the raw text before parsing, and a new manager replaces the
          // old one. Values set earlier through the typed properties are therefore not carried
          // over.
          _platPropertyManager = PlatformPropertyManager.Create(GetPlatform(value));

          // Each parsed key/value pair is written again through the composer, so the
          // base class stores the writer's normalised form rather than the raw input text.
          XmlDataProvider.ConnectionStringReader parser = new XmlDataProvider.ConnectionStringReader(value);
          XmlDataProvider.ConnectionStringComposer connectionString = new XmlDataProvider.ConnectionStringComposer();
          XmlDataProvider.ConnectionStringPair property;

          // GetNextPair returns null once the input is used up. Each pair's Left and Right are
          // appended as they were parsed.
          while ((property = parser.GetNextPair()) != null)
          {
            connectionString.Append(property.Left, property.Right);
          }
          // The base DbConnectionStringBuilder setter clears the builder through the overridden
          // Clear and stores each pair through the overridden indexer. Every key must therefore
          // pass TrySetValue. On an ArgumentException, the base restores its previous string and
          // rethrows.
          base.ConnectionString = connectionString.GetConnectionString();
        }
      }
    }

    /// <summary>
    /// Mirrors a value into the base dictionary as text under the given display name, and records
    /// the untouched value in the user-input list under the normalised name. For example,
    /// SetValue("Cache Tolerance", 600) stores "600" and records 600 under "cachetolerance".
    /// </summary>
    private void SetValue(string key, object value)
    {
        // A null value is stored as null rather than as an empty string. Convert.ToString here
        // uses the current culture, whereas the ConnectionString getter converts with the
        // invariant one.
        base[key] = value == null ? null : Convert.ToString(value);
        string lkey = regex.Replace(key, string.Empty).ToLowerInvariant();
        // The same normalisation as the indexer, so the user-input list and the lookup paths agree
        // on key names.
        UserInputProperties.SetValue(lkey, value);
    }
  }
}
