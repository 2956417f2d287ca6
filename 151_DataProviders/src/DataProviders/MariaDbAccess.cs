/*
 * Wraps a separately loaded MariaDB provider: the constructor loads it and installs an
 * InnerProvider, and metadata requests are passed on to that inner provider. Connection options
 * enable merge and batch mode, and the type-mapping lookup always throws.
 */
using System;

namespace DataProviders {

  internal class MariaDbAccess:ProviderBase {
    private InnerProvider innerProvider;

    /// <summary>
    /// A load failure is rethrown with a MariaDB-specific message, keeping the original exception
    /// as the inner exception.
    /// </summary>
    public MariaDbAccess(ConnectionProperties properties)
    : base(properties) {
      ProviderLoader loader;
      if (innerProvider == null) {
        try {
          loader = ProviderLoader.Load("System.Data.CData.MariaDB");
        }
        catch (System.Exception ex) {
          throw new System.Exception("[MariaDB] Creating CDATAMariaDBDataAccess is failed.", ex);
        }

        innerProvider = new InnerProvider(properties, "MariaDB", loader);
        this.SetInnerProvider(innerProvider);
      }
    }

    /// <summary>
    /// Stores the options in Options as well as returning them, so both refer to the same object.
    /// </summary>
    public override ConnectionOptions CreateConnectionOptions() {
      Options = base.CreateConnectionOptions();
      Options.SupportsMerge = true;
      Options.UseBatchMode = true;
      ConnectionOptions options = Options;
      return options;
    }

    /// <summary>
    /// With RestrictDataTypes on, only DATETIME in any letter case is accepted; otherwise every
    /// type is.
    /// </summary>
    protected internal override bool SupportsDataType(string typeName) {
      bool supported;
      if (RestrictDataTypes) {
        supported = KeywordValidator.EqualsIgnoreCase(typeName, "DATETIME");
      } else {
        supported = true;
      }

      return supported;
    }

    public override string DataAccessClassName() {
      string name = "CDATAMariaDBDataAccess";
      return name;
    }

    public override string ProviderName() {
      string name = "MariaDB";
      return name;
    }

    /// <summary>
    /// Ignores its arguments and returns a fresh loader for the same provider name the constructor
    /// loads.
    /// </summary>
    protected internal override ProviderLoader CreateConnection(string connectionString, string providerName, TypeMap<string, string> settings) {
      ProviderLoader loader = ProviderLoader.Load("System.Data.CData.MariaDB");
      return loader;
    }

    protected internal override TableNameRewriter CreateMetadataProvider() {
      TableNameRewriter rewriter = innerProvider.CreateMetadataProvider();
      return rewriter;
    }

    protected internal override string GetTypeMapping(TypeMap<string, string> mapping) {
      throw new NotSupportedException2("MariaDB", "The CDataMariaDB could not invoked this method.");
    }

    public static bool IsMariaDbName(string name) {
      bool matches = !KeywordValidator.IsNullOrEmpty(name) && (KeywordValidator.ContainsIgnoreCase(name, "mariadb") || KeywordValidator.ContainsIgnoreCase(name, "System.Data.CData.MariaDB"));
      return matches;
    }
  }
}
