/*
 * Holds the provider's shared static configuration: a default attribute set and a registry that
 * maps operation names to the classes that handle them. The static constructor fills
 * ProviderDefaults through Init and then registers each operation. PagingVariants calls Init on
 * its own attribute set, so variants start from the same defaults. CreateHandlerChain builds the
 * request pipeline for a connection, with each handler wrapping the next.
 */
namespace EvdeFen.Ddo.DynamicsNA {
  using System;
  using System.Collections.Concurrent;
  using System.Data.Common;
  using System.ComponentModel.Design;
  using System.Diagnostics.CodeAnalysis;
  using System.Security.Permissions;
  using System.Security.Principal;
  using System.Windows.Forms;
  using System.Data.SqlTypes;
  using EvdeFen.Ddo.DynamicsNA.Utilities;

  class ProviderFactory {
    /// <summary>
    /// Static field initializers run before this body, so ProviderDefaults and DataAdapters already
    /// exist when Init and Add are called.
    /// </summary>
    static ProviderFactory() {
      Init(ProviderDefaults);
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.TESTCONNECTION", typeof(TestConnectionDelegate));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECUTESEARCH", typeof(ODataSelect));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECUTEUPDATE", typeof(ODataUpdate));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECUTEINSERT", typeof(ODataInsert));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECUTEDELETE", typeof(ODataDelete));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTCOLUMNS", typeof(ColumnsDelegate));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTTABLES", typeof(TablesDelegate));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTVIEWS", typeof(ViewsDelegate));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.GETOAUTHACCESSTOKEN", typeof(ODataOAuthAccessToken));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(OAuthAuthorizationUrl));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.GETADMINCONSENTURL", typeof(AdminConsentUrl));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.EXECPROCEDURE", typeof(ODataExecProcedure));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTPROCEDUREPARAMS", typeof(ProcedureParametersDelegate));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTPROCEDURES", typeof(ProceduresDelegate));
      DataAdapters.Add("MELMETRO.DYNAMICS365NAVADOOPS.LISTSCHEMAS", typeof(SchemasDelegate));
    }

    /// <summary>
    /// From the outside in, the chain is LogHandler, AuthHandler, an optional RetryHandler,
    /// ErrorHandler and then HttpHandler, which gets no inner handler.
    /// </summary>
    public static IRequestHandler CreateHandlerChain(BaseConnection connection, HandlerMode mode) {
      IRequestHandler transport = new HttpHandler(connection, null);
      IRequestHandler errors = new ErrorHandler(connection, transport);
      IRequestHandler auth;
      // mode is compared by reference, so only the HandlerMode.Retry instance itself adds the
      // retry stage, which sits between authentication and error handling.
      if (object.ReferenceEquals(mode, HandlerMode.Retry)) {
        IRequestHandler retry = new RetryHandler(connection, errors);
        auth = new AuthHandler(connection, retry);
      }
      else {
        auth = new AuthHandler(connection, errors);
      }
      return new LogHandler(connection, auth);
    }

    /// <summary>
    /// Writes the defaults into the given set; ProviderDefaults and each paging variant's
    /// attributes are both filled here, so a change reaches both.
    /// </summary>
    public static void Init(ProviderAttributes attributes) {
      attributes.Set(AttributeKey.QueryBuilder, typeof(ODataQueryBuilder));
      attributes.Set(AttributeKey.NameResolution, ParseOptions.Parse("+ResolveObjectNames"));
      // The formats run from most to least precise: with offset and milliseconds, then without
      // offset, then date only.
      attributes.Set(AttributeKey.DateTimeFormats, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd" });
      attributes.Set(AttributeKey.PseudoColumns, new string[] { "Filter", "QueryOptions", "InlineColumns", "InlineData", "DirectUrl" });
      attributes.Set(AttributeKey.SupportsPaging, true);
      attributes.Set(AttributeKey.IdentifierQuoting, QuoteStyle.Brackets);
      attributes.Set(AttributeKey.BinaryEncoding, "BASE64");
      attributes.Set(AttributeKey.SupportsOAuth, true);
      attributes.Set(AttributeKey.CachedMetadata, new string[] { "Tables", "Views", "Columns", "Procedures" });
      attributes.Set(AttributeKey.SupportsBulkOperations, true);
      attributes.Set(AttributeKey.SupportsUpsert, true);
      attributes.Set(AttributeKey.SchemaProperty, "Company");
      attributes.Set(AttributeKey.ScopeProperties, new string[] { "User", "Company" });
      attributes.Set(AttributeKey.SecretProperty, "AccessKey");
      attributes.Set(AttributeKey.DefaultColumns, "*");
      attributes.Set(AttributeKey.SupportsSubqueries, true);
      attributes.Set(AttributeKey.PropertyAliases, new string[] { "CompanyName=companyName" });
      // PagingVariants chooses between client side and server side paging for each connection.
      attributes.Set(AttributeKey.VariantProvider, typeof(PagingVariants));
      attributes.Set(AttributeKey.ColumnAttributeAliases, new string[] { "IsEnumeration=other:isenumeration" });
      attributes.Set(AttributeKey.SupportedAggregates, new string[] { "COUNT" });
      attributes.Set(AttributeKey.InsertWriter, typeof(ODataWriter));
      attributes.Set(AttributeKey.UpdateWriter, typeof(ODataWriter));
    }

    #region Private variables
    /// <summary>
    /// Keys are upper-case operation names; each value is the type that serves that operation.
    /// </summary>
    public static TypeRegistry<string,Type> DataAdapters = new TypeRegistry<string,Type>();
    public static TypeRegistry<string,Type> ReaderList = null;
    public static ProviderAttributes ProviderDefaults = new ProviderAttributes();
    #endregion
  }
}
