/*
 * Builds a connection's request handler chain and declares the provider's static configuration.
 * BuildPipeline starts from a RootHandler with no predecessor. It gives each later handler the
 * connection and the handler built before it, and returns the last one built. The static
 * constructor runs once, before first use: it registers a CastRewriter with FunctionRegistry.J,
 * fills the shared Properties through ApplyProperties, and maps upper-case operation names to
 * handler types in OperationTypes. CastRewriter turns a CONVERT-style call into a CAST or FORMAT
 * call.
 */
namespace NetSuiteConnector {
  internal class ProviderBootstrap {
    /// <summary>
    /// Only ServiceMode.E adds a CacheHandler, placed between ErrorHandler and RetryHandler. Every
    /// other mode gets Root, Error, Retry, Throttle, then InvoiceSearchFilter, which is returned.
    /// New handler instances are built on every call.
    /// </summary>
    public static WarningNode BuildPipeline(Connection a, ServiceMode b) {
      bool c = !(b == ServiceMode.E);
      if (!c) {
        WarningNode d1 = new RootHandler(a, null);
        WarningNode d2 = new ErrorHandler(a, d1);
        WarningNode d3 = new CacheHandler(a, d2);
        WarningNode d4 = new RetryHandler(a, d3);
        WarningNode d6 = new ThrottleHandler(a, d4);
        WarningNode d7 = new InvoiceSearchFilter(a, d6);
        return d7;
      }

      WarningNode d11 = new RootHandler(a, null);
      WarningNode d12 = new ErrorHandler(a, d11);
      WarningNode d13 = new RetryHandler(a, d12);
      WarningNode d14 = new ThrottleHandler(a, d13);
      WarningNode d16 = new InvoiceSearchFilter(a, d14);
      return d16;
    }
    public static LookupTable<string, System.Type> OperationTypes = new LookupTable<string, System.Type>();
    public static LookupTable<string, System.Type> FallbackOperationTypes = null;

    public static OptionSet Properties = new OptionSet();
    /// <summary>
    /// C# runs the static field initializers above before this body, so OperationTypes and
    /// Properties already exist here. The rewriter is registered once, when the class is first
    /// used.
    /// </summary>
    static ProviderBootstrap() {
      FunctionRegistry.J.Add(new CastRewriter());
      ApplyProperties(Properties);
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETCONSOLIDATEDEXCHANGERATE", typeof(ConsolidatedExchangeRateHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.CREATERESTLETSCHEMA", typeof(RestletSchemaWriter));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.CREATESAVEDSEARCHSCHEMA", typeof(SavedSearchSchemaWriter));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.DELETE", typeof(RecordUpdateHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.ENUMERATIONVALUES", typeof(EnumerationValuesHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.EXECUTELOGOUT", typeof(DefaultRequestHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.EXECUTEOPERATION", typeof(OperationRequestHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.EXECUTERESTLET", typeof(SearchResultsHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.EXECUTESAVEDSEARCH", typeof(SavedSearchHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETBUDGETEXCHANGERATE", typeof(BudgetExchangeRateHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETCUSTOMFIELDINFORMATION", typeof(CustomFieldSync));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETCUSTOMRECORDINFORMATION", typeof(CustomRecordTypeSync));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETCUSTOMSEGMENTINFORMATION", typeof(CustomSegmentSync));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETCUSTOMTRANSACTIONINFORMATION", typeof(CustomTransactionTypeSync));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETDELETED", typeof(GetDeletedCommand));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETEXTRATABLEINFO", typeof(TableListCommand));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETEXTRACOLUMNINFO", typeof(TableColumnsCommand));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETPOSTINGTRANSACTIONSUMMARY", typeof(CurrencyConverter));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETSAVEDSEARCHES", typeof(SearchTypeRouter));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.GETTRANSACTIONS", typeof(SearchOperation));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.INSERT", typeof(RecordWriteOperation));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.LISTCOLUMNS", typeof(ColumnLister));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.LISTTABLES", typeof(RecordSchemaBuilder));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.SELECT", typeof(SearchRequestHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.UPDATE", typeof(RecordRequestHandler));
      OperationTypes.J("MELMETRO.NETSUITEADOOPS.SUITEQLQUERY", typeof(SuiteQlQuery));
      OperationTypes.J("MELMETRO.NETSUITERESTOPS.LISTCUSTOMFIELDS", typeof(MetadataCatalogReader));
      OperationTypes.J("MELMETRO.NETSUITERESTOPS.LISTCUSTOMTABLES", typeof(TableCatalogExtractor));
      OperationTypes.J("MELMETRO.NETSUITERESTOPS.TESTCONNECTION", typeof(SuiteQLConnectionTest));
      OperationTypes.J("COREOPS.CREATESCHEMA", typeof(CreateSchemaCommand));

    }

    /// <summary>
    /// Writes the provider's capability settings into a by key through V. Besides the static
    /// Properties, any OptionSet can be filled this way, and the date format list is rebuilt on
    /// each call.
    /// </summary>
    public static void ApplyProperties(OptionSet a) {
      a.V(ConnectionFeature.TablePattern, "*");
      a.V(ConnectionFeature.CaseInsensitiveNames, true);
      a.V(ConnectionFeature.SchemaProviderType, typeof(SchemaProvider));
      a.V(ConnectionFeature.ParserOptions, OptionParser.J("-TableExprWithQuery,+FunctionSubstitute"));
      a.V(ConnectionFeature.DateTimeFormats, BuildDateFormats());
      a.V(ConnectionFeature.PseudoColumns, new[] { "Filter", "QueryOptions", "InlineColumns", "InlineData", "DirectUrl", "SavedSearchId" });
      a.V(ConnectionFeature.SecretProperty, "Password");
      a.V(ConnectionFeature.SupportsWrite, true);
      a.V(ConnectionFeature.SchemaScripts, new[] { "CreateSavedSearchSchema.RSB", "CreateRestletSchema.RSB", "CreateSchema.RSB" });
      a.V(ConnectionFeature.SupportedAggregates, new[] {  "COUNT" });
      a.V(ConnectionFeature.LastModifiedColumns, new[] { "LastModifiedDate", "LastModified", "LineLastModifiedDate" });
      a.V(ConnectionFeature.SupportsIncrementalSync, true);
      a.V(ConnectionFeature.SupportsBatchOperations, true);
      a.V(ConnectionFeature.SupportsBulkInsert, true);
      a.V(ConnectionFeature.SupportsUpsert, true);
      a.V(ConnectionFeature.SupportsMetadataCache, true);
      a.V(ConnectionFeature.RequiredConnectionProperties, new[] { "AccountId" });
      a.V(ConnectionFeature.CapabilityMappings, new[] { "SupportGetDeleted=SupportGetDeleted" });
      a.V(ConnectionFeature.SupportsGetDeleted, true);
      a.V(ConnectionFeature.HiddenProperties, new string[0]);
      a.V(ConnectionFeature.OptionsType, typeof(SuiteQLOptions));
    }

    /// <summary>
    /// Puts two ISO-style patterns first. Then, for each of the 22 date patterns, it adds the date
    /// alone followed by that date joined by a space to each of the 8 time patterns, so "M/d/yyyy"
    /// is followed by "M/d/yyyy h:mm tt" and so on. That gives 2 + 22 × 9 = 200 entries passed to
    /// StringUtil.Sd, some repeated, such as yyyy-MM-dd.
    /// </summary>
    private static string[] BuildDateFormats() {
      ItemList<string> b = new ItemList<string>();
      string[] c1 = new string[]  { "M/d/yyyy", "d-MMM-yyyy", "d.M.yyyy", "d-MMMM-yyyy", "d MMMM yyyy", "yyyy/M/d", "yyyy-M-d", "dd/MM/yyyy", "dd-MMM-yyyy", "dd.MM.yyyy", "dd-MMMM-yyyy", "dd MMMM yyyy", "dd MMMM, yyyy", "d MMMM, yyyy", "yyyy/MM/dd", "yyyy-MM-dd", "MMMM d, yyyy", "d MMMM yyyy", "yyyy MMMM d", "MMMM dd, yyyy", "dd MMMM yyyy", "yyyy MMMM dd" };
      string[] d = c1;
      string[] c2 = new[] { "h:mm tt", "hh:mm tt", "HH:mm", "H:mm", "h-mm tt", "hh-mm tt", "HH-mm", "H-mm" };
      string[] e = c2;

      b.Add("yyyy-MM-dd'T'HH:mm:ss.fffzzz");
      b.Add("yyyy-MM-dd");
      for (int i = 0; i < d.Length; i++) {
        b.Add(d[i]);
        for (int  j = 0; j < e.Length; j++) {
          b.Add(d[i] + " " + e[j]);
        }
      }

      string[] f = StringUtil.Sd((System.Collections.Generic.IList<string>) b);
      return f;
    }
  }

  /// <summary>
  /// Rewrites a call whose arguments are the target type, the value and an optional style into
  /// CAST(value, type name[, length, precision]) or FORMAT(value, pattern). IsConvertCall tells
  /// which formulas Rewrite may be given.
  /// </summary>
  internal sealed class CastRewriter : FunctionRewriter {
    public SearchFilter Rewrite(Formula a) {
      // These casts throw InvalidCastException unless a is a FunctionCall whose first argument is
      // a Formula.
      FunctionCall e = (FunctionCall) a;
      ExpressionList<SearchFilter> f = e.w();
      ExpressionList<SearchFilter> g = new ExpressionList<SearchFilter>();
      string h = ((Formula) f.C(0)).A();
      SearchFilter i = f.C(1);
      g.Add(i);
      g.Add(new ReferenceValue(ValueKind.String, h));

      // When the type argument is itself a call, j is read through J(0) from that call's first
      // argument. It stays -1 when the type argument is not a call, has no arguments, or gives no
      // value or a Null one.
      int j = -1;
      bool u = !((f.C(0)) is FunctionCall);
      if (!u) {
        ExpressionList<SearchFilter> k = ((FunctionCall) f.C(0)).w();
        u = k.H() <= 0;
        if (!u) {
          DefaultValueSource l = k.C(0).tn();
          u = l == null || ValueKind.Null == l.J();
          if (!u) {
            j = l.J(0);
          }
        }
      }

      // Only float and real get a precision m. A j from 1 to 24 gives 7, a j of 25 or more gives
      // 15, and a j below 1, including the -1 default, leaves m at -1; for example j = 53 gives m
      // = 15.
      int m = -1;
      u = !(StringUtil.yW("float", h) || StringUtil.yW("real", h));
      if (!u) {
        u = j < 1 || j > 24;
        if (!u) {
          m = 7;
        } else {
          u = j < 25;
          if (!u) {
            m = 15;
          }
        }
      }

      // A third argument that passes tS() is read as a style number through J(-1): 112 gives the
      // pattern yyyyMMdd and 12 gives yyMMdd. The result is then FORMAT(value, pattern), keeping
      // a.y() only when a.Q() is true. Any other style value falls through to the CAST below
      // without the style.
      u = !(f.H() == 3 && f.C(2).tS());
      if (!u) {
        int n = f.C(2).tn().J(-1);
        string o = null;
        u = !(n == 112);
        if (!u) {
          o = "yyyyMMdd";
        } else {
          u = !(n == 12);
          if (!u) {
            o = "yyMMdd";
          }
        }

        u = o == null;
        if (!u) {
          ExpressionList<SearchFilter> p = new ExpressionList<SearchFilter>();
          p.Add(i);
          p.Add(new ReferenceValue(ValueKind.String, o));
          u = !a.Q();
          if (!u) {
            SearchFilter q = new FunctionCall("FORMAT", a.y(), p);
            return q;
          } else {
            SearchFilter r = new FunctionCall("FORMAT", p);
            return r;
          }
        }
      }

      // Length and precision are added only together, so a type other than float or real never
      // gets a length, even when j was read.
      u = j < 0 || m < 0;
      if (!u) {
        g.Add(new ReferenceValue(new DefaultValueSource(ValueKind.Number, "" + j)));
        g.Add(new ReferenceValue(new DefaultValueSource(ValueKind.Number, "" + m)));
      }

      SearchFilter s = new FunctionCall("CAST", a.y(), g);
      return s;
    }

    /// <summary>
    /// True only for a FunctionCall named CONVERT by StringUtil.yW's comparison that has at least
    /// two arguments, the two Rewrite reads without checking.
    /// </summary>
    public bool IsConvertCall(Formula a) {
      bool e = a is FunctionCall && StringUtil.yW(a.A(), "CONVERT") && (((FunctionCall) a).w().H() >= 2);
      bool f;
      if (e) {
        f = true;
      } else {
        f = false;
      }
      return f;
    }
  }
}
