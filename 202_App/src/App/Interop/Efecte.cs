/*
 * Builds requests and URLs for a connector that talks to an OData-style service. PickListRequest
 * finds a target table's logical name and sends a GET for that table's option-set attribute
 * metadata, binding JSON nodes to result columns. BusinessCentralProvider checks the organization
 * URL and rewrites it into an API endpoint, then picks the auth scheme, company scoping and OData
 * version. OAuthSettings picks OAuth scopes from the grant type and the edition. For insert,
 * update and delete, HandlerFactory creates a handler that fills a per-table URL template with
 * column values, and WriteColumnProvider lists the key, required and etag columns that update and
 * delete need.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Data.SqlTypes;
using System.Linq;

namespace App.Interop {
  /// <summary>
  /// Execute must run first: it sets connection, statement, queryTableName, targetTable and
  /// resultSet, and ResolveTableName, GetUrl and CompleteRequest all read these fields.
  /// </summary>
  class PickListRequest: BatchHelper, IBatchRequest, IResultConsumer
  {
    protected internal ResultSet resultSet;
    private IStatement statement;
    private string attributeUrl;
    private string targetTable;
    private string queryTableName;
    private ConnectionSettings connection;
    /// <summary>
    /// Public so a caller can supply a provider before Execute; Execute creates a default
    /// ProviderBase only when none was set.
    /// </summary>
    public ProviderBase urlBuilder;
    
    public void Execute(IRequestContext context)
    {
      // Inherited initialization runs before the inherited config and Processor members are used
      // further down.
      base.Initialize(context);
      connection = (ConnectionSettings)context.GetVariable("CONNECTION");
      statement = ((IQueryContext)context.GetVariable("query")).GetStatement();
      
      queryTableName = statement.GetTableName();
      
      urlBuilder = (urlBuilder == null ? new ProviderBase() : urlBuilder);
      // Entity-definition mode is on when the connection flag is set or the provider name equals
      // "Entities" ignoring case; the mode decides which metadata lookup ResolveTableName uses.
      useEntityDefinitions = connection.GetBool("UseEntityDefinitions",false) || StringHelper.EqualsIgnoreCase(connection.GetProviderName(),"Entities");
      resultSet = DataAccessHelper.GetSchema(context, queryTableName);
      // The table name comes from the WHERE criteria; IfNull turns a missing value into an empty
      // string, so the single emptiness check below covers both cases.
      targetTable = StringHelper.IfNull(DataAccessHelper.GetWhereValue(statement.GetCriteria(), "TableName"), "");
       
      bool isTableName = !StringHelper.IsEmpty(targetTable);
      if (!isTableName) {
        throw new ConnectorException("500","The TableName column is a required condition to query this table. The tableName column supports only [=] and [IN] operators.");
      }
      // The resolved name is lowercased before it goes into the LogicalName filter, so "Account"
      // becomes "account".
      string correctName = ResolveTableName().ToLower();
      config.SetConfigVariable("httpmethod", "GET");
			config.SetConfigVariable("url", GetUrl(correctName));
			// The request carries the access token held in the oauthaccesstoken auth variable.
			config.SetConfigVariable("token", config.GetAuthVariable("oauthaccesstoken"));
			config.SetConfigVariable("header:name", "accept");
			config.SetConfigVariable("header:value", "application/json");
			
      // Each column that has an other:aggregate property becomes a path node bound to that
      // column's name; columns without the property get no node.
      JsonPathBuilder groot = new JsonPathBuilder();
			foreach (ColumnDef col in resultSet.GetColumns())
			{
			  string odataValue = col.GetProperty("other:aggregate");
		  
		    if(!StringHelper.IsEmpty(odataValue))
		    { 
          groot.AddNode(odataValue,col.GetName()); 
        }
      }
      // Rows are read from the elements of the value array; tables whose name contains "Options"
      // (case-insensitive) also get the nested OptionSet/Options path.
      groot.AddPath("/json/value/");
      
      if (StringHelper.Contains(queryTableName, "Options", true))
      {
			  groot.AddPath("/json/value/OptionSet/Options/"); 
		  }
		 
			// This object is passed as the result consumer, so the processor calls CompleteRequest
			// once the response arrives.
			base.Processor.Process((IBatchRequest)groot, config, this);
    }
    
    /// <summary>
    /// In entity-definition mode it checks that the target's metadata type is TABLE and returns the
    /// name unchanged; otherwise it returns other:entityname from row 0 of the entity metadata. Any
    /// exception in either lookup is replaced by a DeleteFailedException tagged "PickListSearch",
    /// and the original exception is not kept.
    /// </summary>
    public string ResolveTableName() {
      string correctName;
      if (useEntityDefinitions)
      {
        IRequestInfo pluralTableResults;
        try
        {
          pluralTableResults = DataAccessHelper.GetMetadata((ConnectionInfo)connection, targetTable, false);
        }
        catch (Exception)
        {
          throw new DeleteFailedException("PickListSearch");
        }
        // Metadata of any type other than TABLE is rejected with the navigation-view message.
        if (!StringHelper.EqualsIgnoreCase(pluralTableResults.GetTypeValue(), "TABLE"))
        {
          throw new ConnectorException("", "Results could not be retrieved for table [" + queryTableName + "] This operation is not supported on navigation views!");
        }
        
        correctName = targetTable;
      }
      else
      {
        string pluralTableName = null;
        try
        {
          ResultSet table = DataAccessHelper.GetMetadataEntity((ConnectionInfo)connection, targetTable);
          pluralTableName = table.GetValue(0,"other:entityname");
        }
        catch (Exception)
        {
          throw new DeleteFailedException("PickListSearch");
        }

        // An empty entity name is rejected the same way as a non-table type in the other branch.
        if(StringHelper.IsEmpty(pluralTableName))
        {
          throw new ConnectorException("", "Results could not be retrieved for table [" + queryTableName + "] This operation is not supported on navigation views!");
        }
        
        correctName = pluralTableName;
      }
      return correctName;
    }

    /// <summary>
    /// Builds the service root from the connection and its ApiVersion property, then appends the
    /// EntityDefinitions(LogicalName='name')/Attributes/ path, a type-cast segment chosen from
    /// queryTableName, and a query that selects LogicalName and expands OptionSet. For example,
    /// queryTableName "StatusAttributeOptions" with name "account" yields the
    /// StatusAttributeMetadata cast under LogicalName='account'.
    /// </summary>
    private string GetUrl(string logicalName)
    {
      // Also stores the attributes root in the inherited apiURL field as a side effect.
      apiURL = urlBuilder.GetServiceUrl(urlBuilder.GetServiceUrl((ConnectionInfo)connection), connection.GetProperty("ApiVersion"), (ConnectionInfo)connection) + "EntityDefinitions(LogicalName='" + logicalName + "')/Attributes/";
      // The order of checks matters. Any name containing "Multiselect" takes the multi-select cast
      // first. The State and Status casts need an exact, case-insensitive match to one of their
      // two listed names. Every other name falls through to the plain picklist cast.
      if (StringHelper.Contains(queryTableName, "Multiselect", true))
      {
        attributeUrl = apiURL + "Microsoft.Dynamics.CRM.MultiSelectPicklistAttributeMetadata";
      }
      else if (StringHelper.InArray(new string[] { "StateAttributeMetadata", "StateAttributeOptions" }, queryTableName, true))
      {
        attributeUrl = apiURL + "Microsoft.Dynamics.CRM.StateAttributeMetadata";
      }
      else if (StringHelper.InArray(new string[] { "StatusAttributeMetadata", "StatusAttributeOptions" }, queryTableName, true))
      {
        attributeUrl = apiURL + "Microsoft.Dynamics.CRM.StatusAttributeMetadata";
      } 
      else
      {
        attributeUrl = apiURL + "Microsoft.Dynamics.CRM.PicklistAttributeMetadata";
      }
      string url = attributeUrl + "?$select=LogicalName&$expand=OptionSet";
      
      return url;
    }
    
    /// <summary>
    /// Only the first response fills internalNames: its property bag is applied to the result
    /// columns' other:internalname. Every response, including later ones, sets TableName to the
    /// requested target and fires the properties.
    /// </summary>
    public void CompleteRequest(IBatchResponse response)
    {
      if (internalNames == null)
      {
        internalNames = (DeleteItem)(object)response.GetPropertyBag();
        DataAccessHelper.ApplyInternalNames(internalNames, resultSet, "other:internalname");
      }
      base.Processor.SetProperty("TableName",targetTable);
      base.Processor.FireProperties();
    }
    
		public string GetName()
		{
			string c = "";
			return c;
		}
    
    /// <summary>
    /// Stays null until the first CompleteRequest, which makes it the guard for the one-time
    /// internal-name mapping.
    /// </summary>
    protected internal DeleteItem internalNames = null;
    
    private bool useEntityDefinitions = false;
    
    public PickListRequest()
    {
    }
  }

  /// <summary>
  /// Execute does nothing and Initialize only forwards to the base, so any setup comes from
  /// RequestBase.
  /// </summary>
  class DefaultHandler: RequestBase,IBatchRequest {
    
    
    public void Execute(IRequestContext context)
    {
    }
    
    protected internal virtual void Initialize(IRequestContext c)
    {
      base.Initialize(c);
    }
    
		public string GetName()
		{
			string c = "";
			return c;
		}
    
    public DefaultHandler()
    {
    }
  }

  /// <summary>
  /// Execute is empty; the setup work happens in ApplyState.
  /// </summary>
  class SnapshotHandler: ProcessorBase,IBatchRequest {
    
    public void Execute(IRequestContext context)
    {
    }
    
    /// <summary>
    /// Steps run in this order: base initialization, activation from isActive, reset of isFinal,
    /// provider settings written into config, OData version read from the provider, and Prepare
    /// last, once config and odataVersion are already set.
    /// </summary>
    protected internal void ApplyState(IRequestContext c, ProviderBase provider)
    {
      base.Initialize(c);
      this.SetActive(isActive);
      isFinal = false;
      provider.ApplyConnectionSettings(c, config);
      odataVersion = provider.GetODataVersion(c);
      this.Prepare(c);
    }
    
		public string GetName()
		{
			string c = "";
			return c;
		}
    
    /// <summary>
    /// Defaults to true; it must be changed before ApplyState to take effect, because ApplyState
    /// reads it only once.
    /// </summary>
    protected internal bool isActive = true;
    
    public SnapshotHandler()
    {
    }
  }
  /// <summary>
  /// A single shared instance is made in the static constructor, and CreateException hands it to
  /// ExceptionFactory as the message source.
  /// </summary>
  class ErrorMessages: MessageSourceBase
  {
    public static ErrorMessages Instance;
    
    static ErrorMessages()
    {
      Instance = new ErrorMessages();
    }
    
    /// <summary>
    /// Only the column equal to ExceptionFactory.MessageKey is translated; its value is looked up
    /// in messages and kept as it is when the lookup gives nothing. Values in other columns are
    /// returned unchanged.
    /// </summary>
    public string Localize(string columnName, string columnValue)
    {
      string result = columnValue;

      if (columnName.Equals(ExceptionFactory.MessageKey))
      {
        string v = messages.Get(columnValue);
        if(!StringHelper.IsEmpty(v))
        {
          result = v; 
        }
      }
      
      return result;
    }
    
    public static ConnectorException CreateException(string code, string message, params object[] objects)
    {
      ConnectorException exception = ExceptionFactory.CreateException(Instance, code, message, objects);
      return exception;
    }
    
    private KeyValueStore<string, string> messages = null;
    
    public ErrorMessages()
    {
    }
  }

  /// <summary>
  /// Static lists of lowercase edition names; OAuthSettings checks ServiceApplicationNames when
  /// choosing a scope.
  /// </summary>
  class ApplicationCatalog: CatalogBase
  {
    public static string[] ServiceApplicationNames;
    public static string[] BusinessApplicationNames;
    
    public ApplicationCatalog()
    {
    }

    static ApplicationCatalog()
    {
      ServiceApplicationNames = new String[] { "customerservice", "fieldservice", "marketing", "projectoperations", "sales" };
      BusinessApplicationNames = new String[] { "finopsonline", "finopsonpremise", "humanresources", "commerce" };
    }
  }
  
  /// <summary>
  /// ConfigureConnection runs the base setup and then ApplyOAuthScope with the AuthURL key.
  /// GetResourceUrl returns the field's initial value until ApplyOAuthScope has run.
  /// </summary>
  class OAuthSettings: OAuthBase
  {
    private string resourceUrl = "";
	
  	private string authUrlKey = "AuthURL";
  	
  	public OAuthSettings()
  	{
  	}
		
  	public override string GetClientId()
  	{
  		string c = "4mISA3/Prvr5Kb3y8Bk7ZRZAGgKl9IAEhud2iDiJfIgJDwgfKQnfL0JEEkg6fxh0";
  		return c;
  	}
  	
  	public override string GetClientSecret()
  	{
  		string c = "b3IU3aILxa1b+xVpZBPT2gjH6hSHf2MOqzLl1RggG/xpoZqChBD4xua7FObfLBqH";
  		return c;
  	}

  	public override string GetResourceUrl()
  	{
  		string c = resourceUrl;
  		return c;
  	}
  	
  	public override IBatchResponse ConfigureConnection(IRequestContext d)
  	{
  		IBatchResponse c = base.ConfigureConnection(d);
  		c = ApplyOAuthScope(d, c, authUrlKey);
  		return c;
  	}
  	
  	/// <summary>
  	/// Requires OrganizationUrl and Edition. The resource URL is the base of the organization URL.
  	/// The scope is chosen in this order: a CLIENT grant or a service-principal setting gives
  	/// resource/.default; the AdminAuthURL type also gives .default; a service edition or
  	/// HumanResources gives offline_access plus user_impersonation; anything else gives
  	/// offline_access plus three FullAccess scopes. For example, Edition "Sales" with a user grant
  	/// gives "offline_access &lt;base&gt;/user_impersonation".
  	/// </summary>
  	public IBatchResponse ApplyOAuthScope(IRequestContext d, IBatchResponse c, string authUrlType)
  	{
  		ConnectionInfo connection = (ConnectionInfo)d.GetVariable("connection");
  		string organizationUrl = connection.GetProperty("OrganizationUrl");
  		// edition is a static field, so every instance and thread shares it and the most recent
  		// call's value wins.
  		edition = connection.GetProperty("Edition");
  		
  		if (StringHelper.IsEmpty(organizationUrl))
  		{
  			throw new ConnectorException("", "OrganizationUrl connection property cannot be empty.");
  		}
  		
  		if (StringHelper.IsEmpty(edition))
  		{
  			throw new ConnectorException("", "Edition connection property cannot be empty.");
  		}
  		
  		resourceUrl = StringHelper.GetBaseUrl(organizationUrl, true);
  		
  		string oauthGrantType = connection.GetProperty("oauthgranttype");
  		
  		c.SetConfigVariable("oauthendpointversion", "2.0");
  		c.SetConfigVariable("useEvdeFenCallback", "true");
  		
  		if (StringHelper.EqualsIgnoreCase(oauthGrantType, "CLIENT")||StringHelper.EqualsIgnoreCase(connection.GetProperty(""), "AzureServicePrincipal")||StringHelper.EqualsIgnoreCase(connection.GetProperty(""), "AzureServicePrincipalCert"))
  		{
  			c.SetConfigVariable("scope",resourceUrl + "/.default");
  		}
  		else if (!StringHelper.IsEmpty(authUrlType) && StringHelper.EqualsIgnoreCase(authUrlType, "AdminAuthURL"))
  		{
  			c.SetConfigVariable("scope",resourceUrl + "/.default");
  		} 
  		else if (StringHelper.In(ApplicationCatalog.ServiceApplicationNames, edition.ToLower())||StringHelper.EqualsIgnoreCase(edition, "HumanResources"))
			{
			  c.SetConfigVariable("scope", "offline_access " + resourceUrl + "/user_impersonation");
			}
			else 
			{
			  c.SetConfigVariable("scope", "offline_access " + resourceUrl + "/Odata.FullAccess " + resourceUrl + "/CustomService.FullAccess " + resourceUrl + "/AX.FullAccess");
			}
  		
  		IBatchResponse result = c;
  		return result;
  	} 	
  	private static string edition = null;
  }
  
  partial class BusinessCentralProvider: ProviderBase
  {

    
    public override string GetClientId()
    {
      string c = "OrM+XXDiSgLTY2tEz3bkC3WtZJWy9anSm4NQzmVNqCS5UYGbiDpsr2dK+bcoJ0Rm";
      return c;
    }
    
    public override string GetClientSecret()
    {
      string c = "5OCPUGLz4RRW3t8fXosMeldanixJS5tqOlzjbVbAdn8kpW8aqMRfVsG9X5tunq0uPofjU";
      return c;
    }
    /// <summary>
    /// Starts at "4.0". ResolveEndpoint changes it to "3.0" for hosted URLs containing /ODataV3,
    /// and GetODataVersion returns the current value, so ResolveEndpoint has to run first for the
    /// change to show.
    /// </summary>
    private string apiVersion = "4.0";
    
    /// <summary>
    /// Keys follow the lowercase tablename_operation form that StatementHandlerBase.BuildCacheKey
    /// produces. Values hold {Name} placeholders for column values. Only these four table/operation
    /// pairs have templates; every other pair gets an empty URL from BuildUrl.
    /// </summary>
    private DeleteItem urlTemplates = new DeleteItem();
    protected internal BusinessCentralProvider()
    {
        
        urlTemplates.Add("salesinvoicelines_insert","salesInvoices({DocumentId})/");
        urlTemplates.Add("dimensionsetlines_insert","{parenttype}({ParentId})/");
        urlTemplates.Add("dimensionsetlines_delete","{parenttype}({ParentId})/dimensionSetLines({id})");
        urlTemplates.Add("dimensionsetlines_update","{parenttype}({ParentId})/dimensionSetLines({id})");
    }

    /// <summary>
    /// True when the URL has an /api/ segment but neither /api/v2.0 nor /api/v1.0.
    /// </summary>
    public static bool IsLegacyApi(string url)
    {
      bool flag=StringHelper.Contains(url,"/api/", false) && !StringHelper.Contains(url,"/api/v2.0", false) && !StringHelper.Contains(url,"/api/v1.0", false);
      return flag;
    }

    public static bool IsModernApi(string url)
    {
      bool flag=StringHelper.Contains(url,"/api/v2.0", false) || StringHelper.Contains(url,"/api/v1.0", false);
      return flag;
    }
  
   /// <summary>
   /// Legacy /api/ URLs map to NONE and v1.0 or v2.0 API URLs map to V2. Any other URL maps to V3,
   /// including one with no /api/ segment at all, such as a .../v1.0/ODataV4/ path.
   /// </summary>
   public static ApiVersion GetApiVersion(String url)
    {      
      ApiVersion result;
      if (IsLegacyApi(url))
      {
        result = ApiVersion.NONE;
      }
      else if (IsModernApi(url))
      {
        result = ApiVersion.V2;
      }
      else
      {
        result = ApiVersion.V3;
      }
      return result;
    }
    
    /// <summary>
    /// V3 scopes by the URL-encoded company name, as Company('name')/. V2 scopes by the unencoded
    /// company id, so id "abc" gives "companies(abc)/". NONE adds no prefix.
    /// </summary>
    public static string BuildCompanyPrefix(RecordRow company, string url)
    {
      ApiVersion type = GetApiVersion(url);
      string companyScope;
      if (type == ApiVersion.V3)
      {
        companyScope = "Company('" + StringHelper.Encode(company.GetProperty("other:companyName")) + "')/";
      }
      else if (type == ApiVersion.V2)
      {
        companyScope = "companies(" + company.GetProperty("other:companyId") + ")/";
      }
      else
      {
        companyScope = "";
      }
      return companyScope;
    }
 
    /// <summary>
    /// Steps run in this order: check and validate the URL; resolve the endpoint, which may switch
    /// apiVersion; find the company; add legacy custom parameters; configure auth; then write
    /// company, odataversion, url and retry settings. GetODataVersion is called only after
    /// ResolveEndpoint, so the version switch is picked up.
    /// </summary>
    public override void ApplyConnectionSettings(IRequestContext query, IBatchResponse response)
    {
      ConnectionInfo connection = (ConnectionInfo)query.GetVariable("connection");
      
      DataAccessHelper.CheckProperty(connection,"OrganizationUrl");
      
      string url = connection.GetProperty("OrganizationUrl");
      ValidateOrganizationUrl(url);
      
      url = ResolveEndpoint(url, connection);
      // isOdata is true only for legacy /api/ URLs; only those need the company fallback and the
      // company= URL parameter below.
      bool isOdata = IsLegacyApi(url);

      string company = GetCompanyName(query, (ConnectionSettings)(object)connection);
      
      
      if (isOdata)
      {
        IQueryContext beginStmt = (IQueryContext)query.GetVariable("query");
        
        IStatement statement = (beginStmt == null? null : beginStmt.GetStatement());
        // Only on the legacy path does the company fall back to the schema name of the query's
        // table; if it is still empty, this throws.
        if (StringHelper.IsEmpty(company) && statement != null)
        {
          company = statement.GetTable().GetSchemaName();
          if (StringHelper.IsEmpty(company))
          {
            throw ErrorDefaults.CreateException("500", "Unable to detect the company/schema when building the URL for the Custom Service Type.");
          }            
        }
        // The companies, subscriptions and entitydefinitions tables skip the metadata lookup. For
        // other tables, the URL-encoded other:companyName from the table metadata is sent as a
        // company= parameter.
        if (statement!=null && !IsMetadataPath(statement.GetTableName()))
        {
          IRequestInfo tableMetadata = DataAccessHelper.GetTableMetadata(connection, statement.GetTable().GetCatalogName(), statement.GetTable().GetSchemaName(), statement.GetTableName(), true, false);
          string customUrlParams = "company=" + StringHelper.Encode(tableMetadata.GetProperty("other:companyName"));
          response.SetConfigVariable("customurlparams", customUrlParams);
        }
      }

      if (StringHelper.EqualsIgnoreCase(connection.GetProperty("EvdeFenApp"), "CloudHub"))
      {
        response.SetConfigVariable("UseEvdeFenCallback", "true");
        response.SetConfigVariable("ISCDataApp", "true");
      }
      // Validation runs before the auth branch, so a missing AccessKey or user fails with the
      // specific message.
      ValidateAuthScheme(connection);

      // The access-key branch needs a non-empty AccessKey and a scheme match, and sends BASIC with
      // the key as the password. NTLM and Negotiate follow. Any other scheme gets NONE plus OAuth
      // setup with this provider's client credentials, and setup fails when no token is present
      // and InitiateOAuth is OFF.
      if (!StringHelper.IsEmpty(connection.GetProperty("AccessKey")) && StringHelper.EqualsIgnoreCase(connection.GetProperty(""), "accesskey"))
      {
        response.SetConfigVariable("authscheme", "BASIC");
        response.SetConfigVariable("password", connection.GetProperty("AccessKey"));
      }
      else if (StringHelper.EqualsIgnoreCase(connection.GetProperty(""), "NTLM"))
      {
        response.SetConfigVariable("authscheme", "NTLM");
      }
      else if (StringHelper.EqualsIgnoreCase(connection.GetProperty(""), "Negotiate"))
      {
      response.SetConfigVariable("authscheme", "Negotiate");
      }
      else
      {
        response.SetConfigVariable("authscheme", "NONE");
        if (StringHelper.IsEmpty(connection.GetProperty("oauthaccesstoken")) && StringHelper.EqualsIgnoreCase(connection.GetProperty("initiateoauth"), "OFF"))
        {
          throw new ConnectorException("500", "OAuthAccessToken is required for InitiateOAuth=OFF.");
        }            
        OAuthHelper.Initialize(connection, response, GetClientId(), GetClientSecret());
      }
     
      response.SetConfigVariable("company", company);

      // Basic authentication is refused on the hosted API host; this check runs after the auth
      // settings have already been written.
      if (StringHelper.Contains(url, "api.businesscentral.dynamics.com", true) && StringHelper.EqualsIgnoreCase(connection.GetProperty(""), "accesskey"))
      {
        throw new ConnectorException("500", "Online SaaS version of Business Central does not support Basic Authentication.");
      }

      response.SetConfigVariable("odataversion", GetODataVersion(query));
      
      response.SetConfigVariable("url", url);
      
   		response.SetConfigVariable("useragent", "EvdeFen Data Provider Engine - www.dataprovider.example");
   		
   		// Throttled retries wait for the number of seconds given in the Retry-After response
   		// header.
   		response.SetConfigVariable("retryHeaderTimeToWaitName", "Retry-After");
			response.SetConfigVariable("retryHeaderTimeUnit", "second");
    }

    public override string GetODataVersion(IRequestContext context)
		{
			string oDataVersion = apiVersion;

			return oDataVersion;
		}
		
    /// <summary>
    /// URLs that already start with the hosted API address (a case-sensitive prefix test) are kept
    /// as they are, apart from the ODataV3 version switch; every other URL goes through
    /// ResolveBusinessCentralEndpoint.
    /// </summary>
    public String ResolveEndpoint(String url1, ConnectionInfo connection)
    {
      string result;
      if (url1.StartsWith("https://api.businesscentral.dynamics.com"))
      {
        if (url1.Contains("/ODataV3"))
        {
          apiVersion = "3.0";
        }
        result= url1;
      }
      else
      {
        result= ResolveBusinessCentralEndpoint(url1, connection);
      }
      return result;
    }

    /// <summary>
    /// Only URLs containing the "://businesscentral.dynamics.com/" host are rewritten; every other
    /// URL is returned unchanged. It strips the scheme (7 or 8 characters) and splits on "/".
    /// Segment 0 is the host, segment 1 is country and segment 2 is tenant. For example, a path
    /// "us/t1" under EndpointType CSProduction becomes the v2.0/t1/api/v2.0 endpoint.
    /// </summary>
    public static string ResolveBusinessCentralEndpoint(string url, ConnectionInfo connection)
    {
      if (url.IndexOf("://businesscentral.dynamics.com/") > -1)
      {
        string endpointType = connection.GetProperty("EndpointType");
        if (StringHelper.IsEmpty(endpointType))
        {
          // An empty EndpointType is treated as CSProduction.
          endpointType = "CSProduction";
        }
        if (url.ToLower().StartsWith("http://"))
        {
          url = StringHelper2.Remove(url, 7);
        }
        else
        {
          url = StringHelper2.Remove(url, 8);
        }
        string[] parts1 = StringHelper2.Split(url, "/");
        string country = null;
        string tenant = null;
        if (parts1.Length >= 2)
        {
          country = parts1[1];
        }
        if (parts1.Length >= 3)
        {
          tenant = parts1[2];
        }
                            
        if (StringHelper.EqualsIgnoreCase(endpointType, "CSProduction"))
        {
          if (tenant == null)
          {
            bool useSandbox = false;
            // A UseSandbox value that cannot be parsed is ignored and treated as false.
            try
            {
              useSandbox = StringHelper.ToBool(connection.GetProperty("UseSandbox"), false);
            }
            catch (Exception)
            {
            }
            if (useSandbox)
            {
              url = "https://api.businesscentral.dynamics.com/v2.0/sandbox/api/v2.0";
            }
            else
            {
              url = "https://api.businesscentral.dynamics.com/v1.0/api/v2.0";
            }
          }
          else
          {
            // CSProduction with a tenant uses only the tenant and ignores the country; CSTesting
            // below uses both.
            url = StringHelper.FormatPlaceholders("https://api.businesscentral.dynamics.com/v2.0/{0}/api/v2.0", tenant);
          }
        }
        else if (StringHelper.EqualsIgnoreCase(endpointType,"CSTesting"))
        {
          if (tenant == null)
          {
            bool useSandbox = false;
            try
            {
              useSandbox = StringHelper.ToBool(connection.GetProperty("UseSandbox"), false);
            }
            catch (Exception)
            {
            }
            
            if (useSandbox)
            {
              url = StringHelper.FormatPlaceholders("https://api.businesscentral.dynamics.com/v2.0/{0}/sandbox/api/v2.0", country);
            }
            else
            {
              url = StringHelper.FormatPlaceholders("https://api.businesscentral.dynamics.com/v1.0/{0}/api/v2.0", country);
            }
          }
          else
          {
            url = StringHelper.FormatPlaceholders("https://api.businesscentral.dynamics.com/v2.0/{0}/{1}/api/v2.0", new string[] { country, tenant });
          }
        }
        else if (StringHelper.EqualsIgnoreCase(endpointType,"WSProduction"))
        {
          // WSProduction ignores country and tenant; WSTesting uses only the country.
          url = "https://api.businesscentral.dynamics.com/v1.0/ODataV4/";
        }
        else if (StringHelper.EqualsIgnoreCase(endpointType,"WSTesting"))
        {
          url = StringHelper.FormatPlaceholders("https://api.businesscentral.dynamics.com/v1.0/{0}/ODataV4/", country);
        }
        else
        {
          // Any EndpointType other than the four recognized values throws.
          throw new ConnectorException("500", "Unrecognized EndpointType [" + endpointType + "]");
        }
      }
      string result = url;
      return result;
    }
    
    
    /// <summary>
    /// Precedence is the connection's company property, then the SchemaName key value, then the
    /// company key value; the result can still be empty. A null connection falls back to the
    /// context's connection variable.
    /// </summary>
    public static string GetCompanyName(IRequestContext query, ConnectionSettings connection)
    {
      if (connection == null)
      {
        connection = (ConnectionSettings)query.GetVariable("connection");
      }
      string company = connection.GetProperty("company");
      if (StringHelper.IsEmpty(company))
      {
        company = query.GetKeyValue("SchemaName");
        if (StringHelper.IsEmpty(company))
        {
          company = query.GetKeyValue("company");
        }
      }
      return company;
    }
    
    /// <summary>
    /// Falls back to the table's own schema name as a last resort, and throws when no schema can be
    /// found.
    /// </summary>
    public static IRequestInfo GetCompanyTable(ConnectionSettings connection, IRequestContext query, QueryNode table)
    {
      if (connection == null)
      {
        connection = (ConnectionSettings)query.GetVariable("connection");
      }
      string schemaName = GetCompanyName(query, connection);
      if (StringHelper.IsEmpty(schemaName))
      {
        schemaName = table.GetSchemaName();
      }
      IRequestInfo t;
      if (!StringHelper.IsEmpty(schemaName))
      {
        t = DataAccessHelper.GetTableMetadata(connection, connection.GetConnectionString(), schemaName, table.GetTableName(), true, false);
      }
      else
      {
        throw ErrorDefaults.CreateException("500", "Unable to detect the schema for table [{0}].", table.GetTableName());
      }
      return t;
    }
    
    /// <summary>
    /// The scheme check is case-insensitive. It then rejects the bare host root, with or without a
    /// trailing slash, for both schemes; any URL with a path after the host passes.
    /// </summary>
    private void ValidateOrganizationUrl(String url)
    {
      bool isValidSchema = url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://");
      if (!isValidSchema)
      {
        throw new ConnectorException("500", "The specified Organization URL is invalid. The url must start with https:// or http://.");
      }
      isValidSchema = !StringHelper.EqualsIgnoreCase(url, "https://businesscentral.dynamics.com/") && !StringHelper.EqualsIgnoreCase(url, "https://businesscentral.dynamics.com") 
          && !StringHelper.EqualsIgnoreCase(url, "http://businesscentral.dynamics.com/") && !StringHelper.EqualsIgnoreCase(url, "http://businesscentral.dynamics.com");
      if (!isValidSchema)
      {
        throw new ConnectorException("500", "The specified URL is incomplete for a Business Central connection. Please go to http://home.dynamics.com. Then click on your Business Central application. Use the URL created in the browser to connect.");
      }
    }
    
    /// <summary>
    /// Callers are expected to check HasUrlTemplate first, as BuildUrl does.
    /// </summary>
    public string GetUrlTemplate(String table)
    {
      string result = (String)urlTemplates.Get(table);
      return result;
    }
    
    public bool HasUrlTemplate(String table)
    {
      bool result = urlTemplates.ContainsKey(table);
      return result;
    }
    
    public static bool IsMetadataPath(string tableName)
    {
      bool result = StringHelper.EqualsIgnoreCase(tableName, "companies") || StringHelper.EqualsIgnoreCase(tableName, "subscriptions") || StringHelper.EqualsIgnoreCase(tableName, "entitydefinitions");
      return result;
    }

    /// <summary>
    /// Only the AccessKey scheme is checked. It collects each missing property name in quotes. One
    /// missing name uses the singular message; two use the plural message with the names joined by
    /// ", ", such as "'AccessKey', 'user'".
    /// </summary>
    private static void ValidateAuthScheme(ConnectionInfo connection)
    {
      String authScheme = connection.GetProperty("");
      HeaderList<String> invalidAuthScheme = new HeaderList<String>();
      if (StringHelper.EqualsIgnoreCase(authScheme, "AccessKey"))
      {
        String accessKey = connection.GetProperty("AccessKey");
        String user = connection.GetProperty("user");
        
        if (StringHelper.IsEmpty(accessKey))
        {
          invalidAuthScheme.Add(StringHelper.FormatPlaceholders("'{0}'", "AccessKey"));
        }
        if (StringHelper.IsEmpty(user))
        {
          invalidAuthScheme.Add(StringHelper.FormatPlaceholders("'{0}'", "user"));
        }
      }
      if (invalidAuthScheme.GetCount() == 1)
      {
        throw ErrorMessages.CreateException("500", "The {0} connection property is required when the 'AuthScheme' is set to {1}.", invalidAuthScheme.Get(0), "AccessKey");
      }
      else if (invalidAuthScheme.GetCount() > 1)
      {
        throw ErrorMessages.CreateException("500", "The {0} connection properties are required when the 'AuthScheme' is set to {1}.", StringHelper.Join(", ", invalidAuthScheme), "AccessKey");
      }
    }

  }
    // Base Class for Insert|Update|Delete
  abstract class StatementHandlerBase {
    
    protected internal readonly IRequestInfo table;
    
    protected internal readonly ResultSet resultSet;
    
    protected internal readonly IQueryContext statement;
    
    protected internal readonly KeyValueStore<string, string> nameMap;
    
    protected internal readonly OperationKind statementType;
    
    /// <summary>
    /// Computed once in the constructor from the table name and statement type; every template
    /// lookup and required-column check uses this key.
    /// </summary>
    protected internal readonly string cacheKey;
    
    protected internal readonly BusinessCentralProvider urlBuilder;
    
    /// <summary>
    /// Filled lazily by the subclass GetRequiredColumns. Because the refill check also matches an
    /// empty array, an empty list is read again from the table properties on every call.
    /// </summary>
    protected internal string[] requiredColumns;
    
    /// <summary>
    /// Holds the shared inputs and a BusinessCentralProvider created with the factory, so all
    /// handlers from one factory share its template table. CreateHandler picks the subclass by
    /// statement type and throws a plain Exception for any other type.
    /// </summary>
    public sealed class HandlerFactory
    {
      
      
      internal readonly IRequestInfo table;
      
      internal readonly ResultSet resultSet;
      
      internal readonly IQueryContext statement;
      
      internal readonly KeyValueStore<string, string> nameMap;
      
      internal readonly BusinessCentralProvider urlBuilder = new BusinessCentralProvider();
      
      public HandlerFactory(IRequestInfo table, ResultSet resultSet, IQueryContext statement, KeyValueStore<string, string> nameMap)
      {
        this.table = table;
        this.resultSet = resultSet;
        this.statement = statement;
        this.nameMap = nameMap;
      }
      
      public StatementHandlerBase CreateHandler()
      {
        StatementHandlerBase result;
        if (statement.GetStatementType() == OperationKind.INSERT)
        {
          result = new InsertStatementHandler(this);
        }
        else if (statement.GetStatementType() == OperationKind.UPDATE)
        {
          result = new UpdateStatementHandler(this);
        }
        else if (statement.GetStatementType() == OperationKind.DELETE)
        {
          result = new DeleteStatementHandler(this);
        }
        else
        {
          throw new Exception("Statement type:" + DataAccessHelper.ToInvariantString(statement.GetStatementType()) + " is not supported!");
        }
        return result;
      }
    }
      
    protected internal StatementHandlerBase(StatementHandlerBase.HandlerFactory query)
    {
    
      table = query.table;
      
      resultSet = query.resultSet;
      
      statement = query.statement;
      
      nameMap = query.nameMap;
      
      statementType = query.statement.GetStatementType();
      
      urlBuilder = query.urlBuilder;
      
      // Must run after statementType is assigned, because the key is built from it.
      cacheKey = BuildCacheKey(table.GetName(), statementType);
    }
    
    /// <summary>
    /// Joins the table name and the statement type's invariant string, then lowercases the result.
    /// For example, "SalesInvoiceLines" with a type rendered as INSERT gives
    /// "salesinvoicelines_insert", which matches a template key.
    /// </summary>
    public static string BuildCacheKey(string tableName, OperationKind statementType)
    {
			string key = (tableName + "_" + DataAccessHelper.ToInvariantString(statementType)).ToLower();
    	return key;
    }

    protected internal abstract HeaderList<ColumnValue> BuildValues(IQueryContext query, IResultSet row, ColumnMapping mapping);

    protected internal abstract string[] GetRequiredColumns();
    
    /// <summary>
    /// Passes a null row, which makes the subclasses' BuildValues take the values from the
    /// statement itself.
    /// </summary>
    public virtual string GetBaseUrl()
    {
      string url = BuildUrl(null,null);
      return url;
    }

    /// <summary>
    /// Returns an empty string when no template exists or when building throws ConnectorException.
    /// Otherwise the template's placeholders, such as {DocumentId}, are filled from BuildValues,
    /// and the result is prefixed with the table's other:fullCompanyUrl.
    /// </summary>
    public virtual string BuildUrl(IResultSet row, ColumnMapping mapping)
    {
      try
      {
        if (!urlBuilder.HasUrlTemplate(cacheKey))
        {
          return "";
        }
        
        HeaderList<ColumnValue> transform = BuildValues(statement, row, mapping);
        string url1 = DataAccessHelper.Transform(transform, urlBuilder.GetUrlTemplate(cacheKey));
        var result = table.GetProperty("other:fullCompanyUrl") + url1;
        return result;
      }
      catch (ConnectorException)
      {
        return "";
      }
    }
    
    /// <summary>
    /// Parameter b is the value, not a name. It is remapped only when nameMap exists, the value
    /// contains _x0020_, and the column is an enumeration. For example, "Sales_x0020_Order" becomes
    /// the key "salesorder", and the mapped entry is returned if present; in every other case b
    /// comes back unchanged.
    /// </summary>
    protected internal string MapColumnName(ColumnDef column, string b)
    {
      if (nameMap != null && b.Contains("_x0020_"))
      {
        if (StringHelper.ToBool(column.GetProperty("other:isenumeration"), false))
        {
          string filter = StringHelper.Replace(b, "_x0020_", "").ToLower();
          if (nameMap.ContainsKey(filter))
          {
            return nameMap.Get(filter);
          }
        }
      }
      return b;
    }
    
    /// <summary>
    /// Without a template every column is updated; with a template, the required columns that feed
    /// the URL are left out.
    /// </summary>
    protected internal bool ShouldUpdateColumn(ColumnDef col)
    {
      bool result = !urlBuilder.HasUrlTemplate(cacheKey) || !StringHelper.InArray(GetRequiredColumns(), col.GetName(), true);
      return result;
    }
    
    /// <summary>
    /// Does nothing without a template. Otherwise each required column is registered in both maps,
    /// with the lowercase form going into the second one.
    /// </summary>
    protected internal void RegisterRequiredColumns(KeyValueStore<string, ColumnMapping2> columns, KeyValueStore<string, ColumnMapping2> lowerCaseColumns)
    {
        if (!urlBuilder.HasUrlTemplate(cacheKey))
        {
          return;
        }
        
        foreach (string col in GetRequiredColumns())
        {
          columns.AddKey(col);
          lowerCaseColumns.AddKey(col.ToLower());
        }
        
    }
  }
  /// <summary>
  /// BuildValues has two modes. With a row and a mapping, it takes each non-null mapped column's
  /// string value at its ordinal. Otherwise it takes each required column's value from the WHERE
  /// criteria and skips empty ones.
  /// </summary>
  class UpdateStatementHandler: StatementHandlerBase {
    
    
    protected internal UpdateStatementHandler(StatementHandlerBase.HandlerFactory query)
      : base(query)
    {
    }
    
    protected internal override HeaderList<ColumnValue> BuildValues(IQueryContext query, IResultSet row, ColumnMapping mapping)
    {
      HeaderList<ColumnValue> obj = new HeaderList<ColumnValue>();
      if ((row != null) && (mapping != null))
      {
        for (int i = 0; i<mapping.Columns.Length; i++)
        {
          // Skip null columns for certain cases.
          if (mapping.Columns[i]==null) continue;
          
          obj.Add(new ColumnValue(mapping.Columns[i].GetName(), MapColumnName(mapping.Columns[i], row.GetString(mapping.Ordinals[i]))));
        }
      }
      else
      {  
        LogicNode criteria = query.GetStatement().GetCriteria();
        foreach (string col in GetRequiredColumns())
        {
          string value = DataAccessHelper.GetWhereValue(criteria, col);
          if (!StringHelper.IsEmpty(value))
          {
            obj.Add(new ColumnValue(col, MapColumnName(resultSet.FindColumn(col), value)));
          }
        }  
      }
      return obj;
    }
    

    
    /// <summary>
    /// Reads the comma-separated other:updaterequiredcolumns property and caches the split result
    /// in requiredColumns.
    /// </summary>
    protected internal override string[] GetRequiredColumns()
    {
      if ((requiredColumns == null || requiredColumns.Length == 0))
      {    
        string updateColumns = table.GetProperty("other:updaterequiredcolumns");
        updateColumns = StringHelper.IfNull(updateColumns, "");
        requiredColumns = StringHelper.Split(updateColumns, true, ",");
      }
      string[] result = requiredColumns;
      return result;
    }
  }
  /// <summary>
  /// Inherits the update value building unchanged; only the property that lists the required
  /// columns differs.
  /// </summary>
  class DeleteStatementHandler : UpdateStatementHandler
  {
    
    
    protected internal DeleteStatementHandler(StatementHandlerBase.HandlerFactory query)
      : base(query)
    {
    }
    
    protected internal override string[] GetRequiredColumns()
    {
      if ((requiredColumns == null || requiredColumns.Length == 0))
      {    
        string deleteColumns = table.GetProperty("other:deleterequiredcolumns");
        deleteColumns = StringHelper.IfNull(deleteColumns, "");
        requiredColumns = StringHelper.Split(deleteColumns, true, ",");
      }
      string[] result = requiredColumns;
      return result;
    }
  }
  // Class for exceptions
  class ErrorDefaults : MessageSourceBase
  {
    /// <summary>
    /// Starts empty, and nothing in this class adds entries, so Localize returns its input
    /// unchanged.
    /// </summary>
    private KeyValueStore<string, string> messages;
    protected internal ErrorDefaults()
    {
      messages = new KeyValueStore<string, string>();
    }

    public static ConnectorException CreateException(string code, string message, params object[] objects)
    {
      ConnectorException exception = ExceptionFactory.CreateException(Instance, code, message, objects);
      return exception;
    }
    
    public string Localize(string columnName, string columnValue)
    {
      string result = columnValue;

      if (columnName.Equals(ExceptionFactory.MessageKey))
      {
        string v = messages.Get(columnValue);
        if (!StringHelper.IsEmpty(v))
        {
          result = v;
        }
      }
      return result;
    }

    /// <summary>
    /// Initialized by the static field initializer; CreateException passes it to ExceptionFactory.
    /// </summary>
    public static ErrorDefaults Instance = new ErrorDefaults();
  }// Class for executing Insert
  /// <summary>
  /// BuildUrl appends the table name as a path segment only when a template URL exists and a row is
  /// given. GetBaseUrl passes no row, so it returns the template URL without the segment.
  /// </summary>
  class InsertStatementHandler : StatementHandlerBase {
    
    
    protected internal InsertStatementHandler(StatementHandlerBase.HandlerFactory query)
      : base(query)
    {
    }
    
    public override string BuildUrl(IResultSet row, ColumnMapping mapping)
    {
      string baseUrl = base.BuildUrl(row, mapping);
      if(!StringHelper.IsEmpty(baseUrl) && row != null)
      {
        return baseUrl + StringHelper.ToPathSegment(table.GetName());
      }
      else
      {
        return baseUrl;
      }
    }
    
    /// <summary>
    /// Without a row, values come from the INSERT statement's column list: each literal is rendered
    /// as a string, with a default used when it is null.
    /// </summary>
    protected internal override HeaderList<ColumnValue> BuildValues(IQueryContext query, IResultSet row, ColumnMapping mapping)
    {
      HeaderList<ColumnValue> obj = new HeaderList<ColumnValue>();
      if (row != null && mapping != null)
      { 
        for (int i = 0; i<mapping.Columns.Length; i++)
        {
          if(mapping.Columns[i] == null)
          {
            continue; 
          }
          obj.Add(new ColumnValue(mapping.Columns[i].GetName(), MapColumnName(mapping.Columns[i], row.GetString(mapping.Ordinals[i]))));
        }

      }
      else
      {
        ItemCollection<ColumnEntry> columns = query.GetDataStatement().GetColumnValues();
        for (int i=0; i<columns.GetCount(); i++)
        {
          ColumnEntry column = columns.Get(i);
          ColumnDef columnDef = resultSet.FindColumn(column.GetName());
          obj.Add(new ColumnValue(column.GetName(),MapColumnName(columnDef, column.GetValue().GetLiteral().AsString(""))));
        }
      }
      return obj;
    }
    
    /// <summary>
    /// Reads other:insertrequiredcolumns with the same caching and splitting as the update and
    /// delete handlers.
    /// </summary>
    protected internal override string[] GetRequiredColumns()
    {
      if ( (requiredColumns == null || requiredColumns.Length == 0))
      {    
        string insertColumns = table.GetProperty("other:insertrequiredcolumns");
        insertColumns = StringHelper.IfNull(insertColumns, "");
        requiredColumns = StringHelper.Split(insertColumns, true, ",");
      }
      
      string[] result = requiredColumns;
      return result;
    }
  }// Class for executing Update|Delete
  /// <summary>
  /// Both methods return every key column, plus the table's required columns, plus etag when the
  /// criteria call for it; they differ only in which property lists the required columns. Table
  /// properties are read from the first matching table.
  /// </summary>
  class WriteColumnProvider: WriteProviderBase,IUpdateFieldProvider,IDeleteFieldProvider {
    public ItemCollection<ColumnEntry> GetUpdateFields(DataSource source, IStatement statement)
    {
      ItemCollection<ColumnEntry> fields = new ItemCollection<ColumnEntry>();
      QueryNode table = statement.GetTable();
      ColumnDef[] columns = source.GetColumns(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
      IRequestInfo[] tables = source.GetTables(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
      string requiredList = StringHelper.IfNull(tables[0].GetProperty("other:updaterequiredcolumns"), "");
      string[] required = StringHelper.Split(requiredList, true, ",");
      
      foreach (ColumnDef column in columns)
      {
        string name = column.GetName();
        if (column.IsKey())
        {
          fields.Add(new ColumnItem(name,name));
        }
        else if (StringHelper.InArray(required,name, true))
        {
          fields.Add(new ColumnItem(name,name));
        }
      }
      
      // RequiresETag is inherited from WriteProviderBase and decides from the WHERE criteria
      // whether etag is added.
      if (RequiresETag(statement.GetCriteria()))
      {
        fields.Add(new ColumnItem("etag", "etag"));
      }
      ItemCollection<ColumnEntry> result = fields;
      return result;
    }
    public ItemCollection<ColumnEntry> GetDeleteFields(DataSource source, IStatement statement)
    {
      ItemCollection<ColumnEntry> fields = new ItemCollection<ColumnEntry>();
      QueryNode table = statement.GetTable();
      ColumnDef[] columns = source.GetColumns(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
      IRequestInfo[] tables = source.GetTables(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
      string requiredList = StringHelper.IfNull(tables[0].GetProperty("other:deleterequiredcolumns"), "");
      string[] required = StringHelper.Split(requiredList, true, ",");
      
      foreach (ColumnDef column in columns)
      {
        string name = column.GetName();
        if (column.IsKey())
        {
          fields.Add(new ColumnItem(name,name));
        }
        else if (StringHelper.InArray(required,name, true))
        {
          fields.Add(new ColumnItem(name,name));
        }
      }
      
      if (RequiresETag(statement.GetCriteria()))
      {
        fields.Add(new ColumnItem("etag", "etag"));
      }
      ItemCollection<ColumnEntry> result = fields;
      return result;
    }
    public WriteColumnProvider()
    {
    }
  }// Empty Class
  class NoOpHelper
  {
    public NoOpHelper()
    {
    }
  }
  /// <summary>
  /// Legacy API URLs, and URLs containing "(", such as one that already has a companies(...)
  /// segment, get no extra path; every other URL is resolved by the base class.
  /// </summary>
  class EntityPathResolver : PathResolverBase
  {
    public override string ResolvePath(String entity, string schema, String url)
    {
      string path;
      if (BusinessCentralProvider.IsLegacyApi(url))
      {
        path= "";
      }
      else if (url.Contains("("))
      {
        path= "";
      }
      else
      {
        path= base.ResolvePath(entity, schema, url);
      }
      return path;
    }
    
    public EntityPathResolver()
    {
    }
  }
}
