/*
 * Holds a static registry that maps operation names to operation types, plus a connector
 * description; the static constructor fills both once. It also builds a chain of Oper wrappers for
 * a connection. XMLProviderMetaDataOp reports equality filter support only for columns that a
 * table definition lists as slicer columns. ProviderOpsUtils.Config copies connection properties
 * into a filter so provider operations read one set of lowercase attributes. A value already on
 * the filter is kept, and the connection fills only blank ones, with a few values validated,
 * upper-cased or translated on the way.
 */
using MelmeTro;
using System;
using EvdeFen.Common;
using EvdeFen.Common.Util;

namespace EvdeFen.KSQL
{
  internal class XMLProviderOps
  {
    /// <summary>
    /// Keys are fully upper-case operation names, and the same type can be registered under several
    /// keys.
    /// </summary>
    public static OpRegistry<string, Type> SchemaOpFactory = new OpRegistry<string, Type>();
    public static OpRegistry<string, Type> OpFactory = null;
    public static ConnectorDescription connectorDesc = new ConnectorDescription();

    /// <summary>
    /// Each new Oper takes the previous head as its inner operation, so the result is layered
    /// outside-in: logging, optional API styling, caching, schema simulation and finally
    /// GoogleSheetsOper.
    /// </summary>
    public static Oper CreateGoogleSheetsOperationChain(ConnectionProperties connection, UriType uriType)
    {
      // GoogleSheetsOper is the innermost layer and receives null as its inner link.
      Oper head = new GoogleSheetsOper(connection, null);
      head = new SimulateSchemaOper(connection, head);
      head = new CachingOper(connection, head);

      // The cast acts on the CachingOper, which is the head at this point, so the setting lands on
      // the caching layer and not on the wrappers added after it; AuthScheme is matched ignoring
      // case.
      if (StringUtils.EqualsIgnoreCase(connection.Get("AuthScheme"), "OAuthPKCE")) {
        ((IOperSettings)head).SetType(4);
      }
      // API styling is added only for endpoint URIs, and always beneath the logging layer.
      if (uriType == UriType.Endpoint)
      {
        head = new ApiStylingOper(connection, head);
      }
      head = new LoggingOper(connection, head);

      return head;
    }

    /// <summary>
    /// Runs once, before the first use of the class's static members; the field initializers above
    /// run first, so SchemaOpFactory and connectorDesc already exist when this body fills them.
    /// </summary>
    static XMLProviderOps()
    {
      ProviderSettings.Set(2, true);
      ProviderSettings.Set(10, true);
      connectorDesc.Set(ConnectorProperty.TableName, "*");
      connectorDesc.Set(ConnectorProperty.PagingMode, "Token");
      connectorDesc.Set(ConnectorProperty.SupportsPaging, true);
      connectorDesc.Set(ConnectorProperty.Description, LocalizedText.Create(""));
      connectorDesc.Set(ConnectorProperty.SchemaScripts, new string[] { "CreateSchema.RSB" });
      connectorDesc.Set(ConnectorProperty.SupportsSchemaDiscovery, true);
      connectorDesc.Set(ConnectorProperty.SupportsCreateSchema, true);
      connectorDesc.Set(ConnectorProperty.RequiredProperties, new string[] { "Location" });
      // Names the XMLProviderMetaDataOp below as the metadata operation, whose GetFilterSupport
      // decides filter support per column.
      connectorDesc.Set(ConnectorProperty.MetadataOpType, typeof(XMLProviderMetaDataOp));
      // These aliases map XPath onto other:xpath for columns and onto tablepath for tables, the
      // same attribute names GetSysTables reads and writes when it fills in table paths.
      connectorDesc.Set(ConnectorProperty.ColumnAliases, new string[] { "XPath=other:xpath" });
      connectorDesc.Set(ConnectorProperty.TableAliases, new string[] { "XPath=tablepath" });

      // The test-connection, resource, system-table and column operations defined alongside this
      // provider are registered under upper-case names, so lookups by those names resolve to these
      // types.
      SchemaOpFactory.Register("MELMETRO.RESTADOOPS.TESTCONNECTION", typeof(GetTestConnectionOp));
      SchemaOpFactory.Register("MELMETRO.RESTADOOPS.DISCONNECT", typeof(Disconnect));
      SchemaOpFactory.Register("MELMETRO.RESTADOOPS.GETRESOURCE", typeof(GetResourceOp));

      SchemaOpFactory.Register("MELMETRO.RESTADOOPS.SYSTABLES", typeof(GetSysTables));
      SchemaOpFactory.Register("MELMETRO.RESTADOOPS.SYSTABLECOLUMNS", typeof(GetSysTableColumnsOp));
      SchemaOpFactory.Register("MELMETRO.RESTADOOPS.CREATESCHEMA", typeof(GetSchemaDefinitionOp));
      SchemaOpFactory.Register("MELMETRO.RESTADOOPS.GET", typeof(GETOp));
      SchemaOpFactory.Register("MELMETRO.XMLPROVIDEROPS.GET", typeof(XMLProviderGetOp));
      SchemaOpFactory.Register("MELMETRO.JSONPROVIDEROPS.GET", typeof(JsonProviderGetOp));
      SchemaOpFactory.Register("MELMETRO.CSVPROVIDEROPS.GET", typeof(CSVProviderGetOp));
      // ADD, MERGE and DELETE all resolve to CSVProviderAddOp, and both CSV read names below
      // resolve to CSVProviderV3GetOp.
      SchemaOpFactory.Register("MELMETRO.CSVPROVIDEROPS.ADD", typeof(CSVProviderAddOp));
      SchemaOpFactory.Register("MELMETRO.CSVPROVIDEROPS.MERGE", typeof(CSVProviderAddOp));
      SchemaOpFactory.Register("MELMETRO.CSVPROVIDEROPS.DELETE", typeof(CSVProviderAddOp));

      SchemaOpFactory.Register("MELMETRO.CSVV3OPS.CSVCLOUDREAD", typeof(CSVProviderV3GetOp));
      SchemaOpFactory.Register("MELMETRO.CSVV3OPS.CSVREAD", typeof(CSVProviderV3GetOp));
      SchemaOpFactory.Register("MELMETRO.CSVV3OPS.LISTCOLUMNS", typeof(CSVProviderV3SysSchemaColumnOp));
      SchemaOpFactory.Register("MELMETRO.CSVV3OPS.LISTTABLES", typeof(CSVProviderV3SysSchemaTableOp));

      SchemaOpFactory.Register("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(GetOAuthAccessTokenOp));
      SchemaOpFactory.Register("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(GetOAuthAccessAuthorizationOp));
      SchemaOpFactory.Register("MELMETRO.FILEOPS.DELETE", typeof(FileDelete));
      SchemaOpFactory.Register("MELMETRO.FILEOPS.READ", typeof(FileRead));
      SchemaOpFactory.Register("MELMETRO.FILEOPS.WRITE", typeof(FileWrite));
      SchemaOpFactory.Register("MELMETRO.HTTPOPS.GET", typeof(HttpGetOp));
      SchemaOpFactory.Register("MELMETRO.HTTPOPS.POST", typeof(HttpPostOp));
      SchemaOpFactory.Register("MELMETRO.HTTPOPS.UPLOAD", typeof(HttpUploadOp));
      SchemaOpFactory.Register("MELMETRO.UTILADOOPS.PUSHPAGETOKEN", typeof(PushPageTokenOp));
      SchemaOpFactory.Register("MELMETRO.UTILADOOPS.SLEEP", typeof(SleepOp));
      SchemaOpFactory.Register("MELMETRO.UTILADOOPS.REFRESHOAUTH", typeof(RefreshOAuthAccessTokenOp));
      SchemaOpFactory.Register("MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(CloudOAuthAccessTokenOp));
    }
  }

  /// <summary>
  /// Reports filter support for columns listed as query slicer columns of a table
  /// </summary>
  internal class XMLProviderMetaDataOp : MetadataOp
  {
    /// <summary>
    /// Looks up the table's definition on the current connection; with no definition, or with a
    /// column missing from the queryslicercolumn list, the column gets no filter support.
    /// </summary>
    protected internal override object GetFilterSupport(QueryContext query, TableReference table, string column)
    {
      TableDefinition definition = RESTUtils.FindTableDefinition(this.GetConnection(), table.GetName(), true);
      if (definition == null)
      {
        return new FilterSupport(FilterSupport.Level.None, -1);
      }

      string slicerColumns = definition.GetAttr("queryslicercolumn");
      if (!StringUtils.IsNullOrWhitespace(slicerColumns))
      {
        // For a list "Id,Region", asking about Region returns Equality with 1, while asking about
        // Name falls through to None with -1.
        string[] columns = StringUtils.Split(slicerColumns, ",");
        if (StringUtils.Contains(columns, column, true))
        {
          return new FilterSupport(FilterSupport.Level.Equality, 1);
        }
      }
      return new FilterSupport(FilterSupport.Level.None, -1);
    }
  }

  internal class ProviderOpsUtils
  {
    /// <summary>
    /// Precondition: the context's connection object must be a RESTConnectionProperties, since it
    /// is cast to that type below; a plain ConnectionProperties fails there with an
    /// InvalidCastException.
    /// </summary>
    public static void Config(RSBContext context, RSBItem filter)
    {
      ConnectionProperties connection = ((ConnectionProperties)context.GetObject("connection"));
      // Runs before the fill-ins, so any attribute it puts on the filter counts as already set and
      // is not overwritten below.
      RESTUtils.PropagateConnectionParameters(filter, connection);

      // Fills in any missing values from the connection
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("filelocation")) && !StringUtils.IsNullOrWhitespace(connection.Get("Location")))
      {
        // The value is read through GetLocation rather than taken as the raw Location property,
        // which is only checked for being non-blank.
        filter.SetAttr("filelocation", ((RESTConnectionProperties)connection).GetLocation());
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("backwardscompatibilitymode")) && !StringUtils.IsNullOrWhitespace(connection.Get("BackwardsCompatibilityMode")))
      {
        filter.SetAttr("backwardscompatibilitymode", connection.Get("BackwardsCompatibilityMode"));
      }
      // Unlike the fill-ins, uriseparator is always overwritten from the connection, and it
      // defaults to a comma when the connection has none.
      filter.SetAttr("uriseparator", StringUtils.BlankDefault(connection.Get("URISeparator"), ","));
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("uri")) && !StringUtils.IsNullOrWhitespace(connection.Get("URI")))
      {
        filter.SetAttr("uri", connection.Get("URI"));
      }
      InputValueUtils.SetAttributeFromMappedConnection(context, filter, (RESTConnectionProperties)connection);

      // jsonpath falls back in order to the filter's own xpath, then the connection's JSONPath,
      // then its XPath; the first non-blank one wins, and an existing jsonpath blocks all three.
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("jsonpath")))
      {
        if (!StringUtils.IsNullOrWhitespace(filter.GetAttr("xpath")))
        {
          filter.SetAttr("jsonpath", filter.GetAttr("xpath"));
        }
        else if (!StringUtils.IsNullOrWhitespace(connection.Get("JSONPath")))
        {
          filter.SetAttr("jsonpath", connection.Get("JSONPath"));
        }
        else if (!StringUtils.IsNullOrWhitespace(connection.Get("XPath")))
        {
          filter.SetAttr("jsonpath", connection.Get("XPath"));
        }
      }

      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("flattenarrays")) && !StringUtils.IsNullOrWhitespace(connection.Get("FlattenArrays")))
      {
        filter.SetAttr("flattenarrays", connection.Get("FlattenArrays"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("flattenobjects")) && !StringUtils.IsNullOrWhitespace(connection.Get("FlattenObjects")))
      {
        filter.SetAttr("flattenobjects", connection.Get("FlattenObjects"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("qualifycolumns")) && !StringUtils.IsNullOrWhitespace(connection.Get("QualifyColumns")))
      {
        filter.SetAttr("qualifycolumns", connection.Get("QualifyColumns"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("dropprefixcount")) && !StringUtils.IsNullOrWhitespace(connection.Get("DropPrefixCount")))
      {
        filter.SetAttr("dropprefixcount", connection.Get("DropPrefixCount"));
      }

      // DataModel is upper-cased before checking, so "relational" is stored as RELATIONAL, while
      // "tabular" throws with the message Invalid DataModel Specified: TABULAR.
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("datamodel")) && !StringUtils.IsNullOrWhitespace(connection.Get("DataModel")))
      {
        string dataModel = connection.Get("DataModel").ToUpper();
        if (!(dataModel.Equals("DOCUMENT") || dataModel.Equals("FLATTENEDDOCUMENTS") || dataModel.Equals("RELATIONAL")))
        {
          throw new RSBException("ProviderJSON", "Invalid DataModel Specified: " + dataModel);
        }
        filter.SetAttr("datamodel", dataModel);
      }

      // JSONFormat goes through the same check with its own allowed values JSON, JSONROWS and
      // LDJSON.
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("jsonformat")) && !StringUtils.IsNullOrWhitespace(connection.Get("JSONFormat")))
      {
        string format = connection.Get("JSONFormat").ToUpper();
        if (!(format.Equals("JSON") || format.Equals("JSONROWS") || format.Equals("LDJSON")))
        {
          throw new RSBException("ProviderJSON", "Invalid JSONFormat Specified: " + format);
        }
        filter.SetAttr("jsonformat", format);
      }
      
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("rowscandepth")) && !StringUtils.IsNullOrWhitespace(connection.Get("RowScanDepth")))
      {
        filter.SetAttr("rowscandepth", connection.Get("RowScanDepth"));
      }
      // pagesize and rowscandepth are copied as text; nothing here checks that they are numbers.
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("pagesize")) && !StringUtils.IsNullOrWhitespace(connection.Get("PageSize")))
      {
        filter.SetAttr("pagesize", connection.Get("PageSize"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("metadatadiscoveryuri")) && !StringUtils.IsNullOrWhitespace(connection.Get("MetadataDiscoveryURI")))
      {
        filter.SetAttr("metadatadiscoveryuri", connection.Get("MetadataDiscoveryURI"));
      }
      // tableidentificationoptions, and below it pushkeycolumn and prefixcolumns, are upper-cased
      // but not checked against any list of values.
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("tableidentificationoptions")) && !StringUtils.IsNullOrWhitespace(connection.Get("TableIdentificationOptions")))
      {
        filter.SetAttr("tableidentificationoptions", connection.Get("TableIdentificationOptions").ToUpper());
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("pushkeycolumn")) && !StringUtils.IsNullOrWhitespace(connection.Get("PushKeyColumn")))
      {
        filter.SetAttr("pushkeycolumn", connection.Get("PushKeyColumn").ToUpper());
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("keycolumnname")) && !StringUtils.IsNullOrWhitespace(connection.Get("KeyColumnName")))
      {
        filter.SetAttr("keycolumnname", connection.Get("KeyColumnName"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("columnprefixdelimiter")) && !StringUtils.IsNullOrWhitespace(connection.Get("ColumnPrefixDelimiter")))
      {
        filter.SetAttr("columnprefixdelimiter", connection.Get("ColumnPrefixDelimiter"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("prefixcolumns")) && !StringUtils.IsNullOrWhitespace(connection.Get("PrefixColumns")))
      {
        filter.SetAttr("prefixcolumns", connection.Get("PrefixColumns").ToUpper());
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("pathdelimiter")) && !StringUtils.IsNullOrWhitespace(connection.Get("PathDelimiter")))
      {
        filter.SetAttr("pathdelimiter", connection.Get("PathDelimiter"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("pushrepeatelementname")) && !StringUtils.IsNullOrWhitespace(connection.Get("PushRepeatElementName")))
      {
        filter.SetAttr("pushrepeatelementname", connection.Get("PushRepeatElementName"));
      }
      // roottablename is filled from the connection property TableName, not from a property of the
      // same name.
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("roottablename")) && !StringUtils.IsNullOrWhitespace(connection.Get("TableName")))
      {
        filter.SetAttr("roottablename", connection.Get("TableName"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("enablepaging")) && !StringUtils.IsNullOrWhitespace(connection.Get("enablepaging")))
      {
        filter.SetAttr("enablepaging", connection.Get("enablepaging"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("sorttablecolumns")) && !StringUtils.IsNullOrWhitespace(connection.Get("sorttablecolumns")))
      {
        filter.SetAttr("sorttablecolumns", connection.Get("sorttablecolumns"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("sorttablecolumnsordinal")) && !StringUtils.IsNullOrWhitespace(connection.Get("sorttablecolumnsordinal")))
      {
        filter.SetAttr("sorttablecolumnsordinal", connection.Get("sorttablecolumnsordinal"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("includeresourcecolumns")) && !StringUtils.IsNullOrWhitespace(connection.Get("includeresourcecolumns")))
      {
        filter.SetAttr("includeresourcecolumns", connection.Get("includeresourcecolumns"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("encodepostdata")) && !StringUtils.IsNullOrWhitespace(connection.Get("encodepostdata")))
      {
        filter.SetAttr("encodepostdata", connection.Get("encodepostdata"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("generateschemaoptions")) && !StringUtils.IsNullOrWhitespace(connection.Get("generateschemaoptions")))
      {
        filter.SetAttr("generateschemaoptions", connection.Get("generateschemaoptions"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("typedetectionscheme")) && !StringUtils.IsNullOrWhitespace(connection.Get("typedetectionscheme")))
      {
        filter.SetAttr("typedetectionscheme", connection.Get("typedetectionscheme"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("flattenrowlimit")) && !StringUtils.IsNullOrWhitespace(connection.Get("flattenrowlimit")))
      {
        filter.SetAttr("flattenrowlimit", connection.Get("flattenrowlimit"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("pushrowsfornullrepeat")) && !StringUtils.IsNullOrWhitespace(connection.Get("pushrowsfornullrepeat")))
      {
        filter.SetAttr("pushrowsfornullrepeat", connection.Get("pushrowsfornullrepeat"));
      }

      // The value is read once into resultCodePath, so both attribute names receive exactly the
      // same string.
      var resultCodePath = connection.Get("resultcodexpath");
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("resultcodexpath")) && !StringUtils.IsNullOrWhitespace(resultCodePath))
      { // So we copy our value to legacy and provider ones for uses with either
        filter.SetAttr("resultcodexpath", resultCodePath);
        filter.AppendAttr("errorcodepath", resultCodePath);
      }

      var resultSuccessCode = connection.Get("resultsuccesscode");
      // As with the result code path, the success code is stored under both attribute names, but
      // only when the filter had no resultsuccesscode.
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("resultsuccesscode")) && !StringUtils.IsNullOrWhitespace(resultSuccessCode))
      {
        filter.SetAttr("resultsuccesscode", resultSuccessCode);
        filter.AppendAttr("successcodepath", resultSuccessCode);
      }

      var resultMsgPath = connection.Get("");
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("errormsgxpath")) && !StringUtils.IsNullOrWhitespace(resultMsgPath))
      {
        filter.SetAttr("errormsgxpath", resultMsgPath);
        filter.AppendAttr("errormessagepath", resultMsgPath);
      }
      
      // Handle special http specific properties
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("accept")) && !StringUtils.IsNullOrWhitespace(connection.Get("Accept")))
      {
        filter.SetAttr("accept", connection.Get("Accept"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("acceptcontenttype")) && !StringUtils.IsNullOrWhitespace(connection.Get("AcceptContentType")))
      {
        filter.SetAttr("acceptcontenttype", connection.Get("AcceptContentType"));
      }
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("ignorecontenttype")) && !StringUtils.IsNullOrWhitespace(connection.Get("ignorecontenttype")))
      {
        filter.SetAttr("ignorecontenttype", connection.Get("IgnoreContentType"));
      }
      // FollowRedirects is translated to a digit, ignoring case: False or Never gives 0, True or
      // Always gives 1, and SameScheme gives 2. Any other value leaves followredirects unset.
      if (StringUtils.IsNullOrWhitespace(filter.GetAttr("followredirects")) && !StringUtils.IsNullOrWhitespace(connection.Get("FollowRedirects")))
      {
        string mode = connection.Get("FollowRedirects");
        if (StringUtils.EqualsIgnoreCase(mode, "False") || StringUtils.EqualsIgnoreCase(mode, "Never"))
        {
          filter.SetAttr("followredirects", "0");
        }
        else if (StringUtils.EqualsIgnoreCase(mode, "True") || StringUtils.EqualsIgnoreCase(mode, "Always"))
        {
          filter.SetAttr("followredirects", "1");
        }
        else if (StringUtils.EqualsIgnoreCase(mode, "SameScheme"))
        {
          filter.SetAttr("followredirects", "2");
        }
      }
    }
  }
}
