/*
 * Reads OData feed responses in JSON or Atom/XML form into entity metadata, and supplies Japanese
 * text for English error messages. ErrorMessages holds the message pairs and a shared Instance,
 * which its static Format and CreateException pass to MessageFormatter. ODataResponseParser needs
 * SetContentFormat first, because that call decides whether WriteBuffer routes text chunks to the
 * JSON reader or the Atom reader. ProcessColumns turns a row's property names into columns, and
 * Finish combines the collected columns and names into one EntityItem in the result.
 * JsonFeedReader can gather list-view text instead of passing events to its base, and
 * NextPageJsonReader records next-page links while reading JSON.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using System.Management;


namespace App.ConnectionMetadata {
  /// <summary>
  /// Each Q call in the constructor pairs an English message, used as the lookup key, with its
  /// Japanese text.
  /// </summary>
  internal class ErrorMessages : ResourceBase {
    private AnnotationMap<String,String> translations = null;
    protected internal ErrorMessages() {
      translations = new AnnotationMap<String,String>();
      translations.Q("Invalid parameter. Use the syntax paramname=value.", "無効なパラメーターです。構文paramname=valueを使用してください。");
      translations.Q("An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.", "メタデータの読み取り中にエラーが発生しました。テーブルのReferentialConstraintプロパティの数に不一致があります。");
      translations.Q("Unable to find the table {0}.", "テーブル{0}が見つかりません。");
      translations.Q("The Complex Type is invalid.", "複合型は無効です。");
      translations.Q("The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", "型{0}は、認められた型ではありません。使用できる型は、http://msdn.microsoft.com/en-us/library/gg309461.aspxにリストされています。");
      translations.Q("Unable to determine the name of the temporary table used to perform the bulk operation.", "一括操作の実行に使用する一時テーブルの名前を特定できません。");
      translations.Q("Unable to find a table that matches {0}.", "{0}と一致するテーブルが見つかりません。");
      translations.Q("The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", "NavigateFromUrlに指定されたIDは無効でした。この値は、ODataソースにあるエンティティのIDと一致している必要があります。");
      translations.Q("Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", "{0}テーブルと提供されたデータURLとの関係が見つかりません。関連するテーブルからデータを選択するか、接続からデータURLを削除してください。");
      translations.Q("{0} cannot be joined to {1}. There is no navigation property in the OData structure that navigates from {0} to {1}.", "{0}を{1}に結合できません。{0}から{1}に移動するOData構造体にNavigationプロパティがありません。");
      translations.Q("Unable to perform the requested join. There are too many child tables of {0} with a one-to-many relationship.", "要求された結合を実行できません。1対多の関係を持つ{0}の子テーブルが多すぎます。");
      translations.Q("The function {0} has too many inputs. Input a maximum of {1} inputs.", "関数{0}の入力が多すぎます。入力は最大{1}個です。");
      translations.Q("The function {0} is not a recognized OData function.", "関数{0}は、認められたOData関数ではありません。");
      translations.Q("The format of the name '{0}' is incorrect. Column references in join queries should be of the form [Schema].(Table|Alias).ColumnName.", "名前'{0}'の形式が正しくありません。Joinクエリーの列参照は、[Schema].(Table|Alias).ColumnNameの形式でなければなりません。");
      translations.Q("Unrecognized response from the server.", "サーバーから認識できない応答がありました。");
      translations.Q("The server did not return any tables.", "サーバーはテーブルを返しませんでした。");
      translations.Q("The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", "OAuthバージョン1.0を使用する場合は、OAuthRequestTokenURLを指定する必要があります。");
      translations.Q("The OAuthAccessTokenURL must be specified.", "OAuthAccessTokenURLを指定する必要があります。");
      translations.Q("The OAuthClientId and OAuthClientSecret values must be specified.", "OAuthClientIdとOAuthClientSecretの値を指定する必要があります。");
    }
    /// <summary>
    /// Returns the text unchanged unless the language equals MessageFormatter.j and TextUtil.Wv is
    /// false for the text that bb finds, so a message with no entry falls back to English.
    /// </summary>
    public string Localize(string language, string text) {
      string result = text;
      if (language.Equals(MessageFormatter.j)) {
        string translated = translations.bb(text);
        if (!TextUtil.Wv(translated)) {
          result = translated;
        }
      }
      return result;
    }
    public static string Format(string message, params object[] args) {
      string r = MessageFormatter.I(Instance, message, args);
      return r;
    }
    public static MetadataException CreateException(string code, string message, params object[] args) {
      MetadataException r = MessageFormatter.t(Instance, code, message, args);
      return r;
    }
    /// <summary>
    /// Format and CreateException both use this shared instance, so every caller sees the same
    /// message pairs.
    /// </summary>
    public static ErrorMessages Instance = new ErrorMessages();
  }
  

  internal class ODataResponseParser : ParserBase, IFeedHandler, IXmlHandler, IJsonHandler {
    private readonly AtomFeedReader atomReader;
    private readonly JsonFeedReader jsonReader;
    private string entitySetName = null;
    private string entityTypeName = null;
    private string feedPath = null;
    private string feedPotentialXpath = null;
    private bool isJson = false;
    private bool isXml = false;
    private System.Exception error = null;
    private readonly EntityResult result = new EntityResult();
    private readonly EntityCollection<ColumnInfo3> columns = new EntityCollection<ColumnInfo3>();
    private readonly AnnotationMap<string,ColumnInfo3> columnsByName = new AnnotationMap<string,ColumnInfo3>();
    private ValueCollector valueCollector = null;
    private bool sortColumns = false;
    /// <summary>
    /// sortColumns stays false unless the sortFeedURLColumns setting is given, and then TextUtil.sy
    /// decides with false passed as the fallback.
    /// </summary>
    public ODataResponseParser(RequestContext context) {
      doi = context;
      atomReader = CreateAtomReader(context, this);
      jsonReader = CreateJsonReader(context, this);
      bool f = TextUtil.Wv(doi.xx("sortFeedURLColumns"));
      if (!f) {
        sortColumns = TextUtil.sy(doi.xx("sortFeedURLColumns"), sortColumns);
      }
    }
    public void SetRootName(string name) {
      atomReader.N(name);
      jsonReader.S(name);
    }
    public void SetLocalName(string name) {
      VV(name);
    }
    public void OnIsNull(bool isNull) {
    }
    public void OnMetadataAttribute(xx attribute) {
    }
    public void SetFeedPath(string path) {
      feedPath = path;
    }
    /// <summary>
    /// The JSON test ignores case, but the xml and atom tests do not. For example,
    /// "application/json" sets isJson and creates the valueCollector, and "application/atom+xml"
    /// sets isXml. Any other format is kept in base.E so that WriteBuffer can quote it in its
    /// error.
    /// </summary>
    public void SetContentFormat(string format) {
      bool f = TextUtil.Wv(format) || !format.ToLower().Contains("json");
      if (!f) {
        isJson = true;
        valueCollector = new ValueCollector();
      }
      else {
        f = TextUtil.Wv(format) || !format.Contains("xml") && !format.Contains("atom");
        if (!f) {
          this.isXml = true;
        }
        else {
          base.E = format;
        }
      }
    }
    public override EntityResult GetResult() {
      EntityResult r = result;
      return r;
    }
    public void OnText(string text) {
    }
    /// <summary>
    /// After the first error, later chunks are ignored. Exceptions are stored rather than thrown
    /// and surface only in Finish. If SetContentFormat set neither flag, the first chunk records an
    /// "Invalid markup" error.
    /// </summary>
    public void WriteBuffer(char[] buffer, int offset, int count) {
      if (this.error == null) {
        try {
          if (isJson) {
            if (jsonReader != null) {
              jsonReader.r(buffer, offset, count);
            }
          }
          else {
            if (this.isXml) {
              atomReader.a(buffer, offset, count);
            }
            else {
              this.error = ErrorFactory2.J("500", "Invalid markup. Expected xml or json, but instead found [{0}].", base.E);
            }
          }
        }
        catch (System.Exception e) {
          this.error = e;
        }
      }
    }
    /// <summary>
    /// A stored MetadataException is rethrown as is, and any other exception is wrapped with an
    /// empty code, so Finish only builds a result when every chunk was accepted.
    /// </summary>
    public void Finish() {
      if (this.error != null) {
        if (this.error is MetadataException) {
          throw (MetadataException)this.error;
        }
        else {
          throw new MetadataException("", TextUtil.Qr(this.error));
        }
      }
      // If the set name is still unknown, it comes from feedPath, and the type name falls back to
      // the set name. For example, a feed with no CategoryTerm gets the same type and set name.
      if (this.entitySetName == null && feedPath != null) {
        entitySetName = EntitySetNames.f(feedPath);
      }
      if (this.entityTypeName == null) {
        this.entityTypeName = entitySetName;
      }
      // JSON columns were created without a type, so their types are settled here, once all rows
      // have been seen, from the values collected for each column name and mapped by ToEdmType.
      if (isJson) {
        foreach (ColumnInfo3 column in columns) {
          int i;
        i = DataTypeMapper.I(valueCollector.k(column.x));
          column.Q = ToEdmType(i);
        }
        feedPotentialXpath = jsonReader.GetJsonText();
      }
      // Each call adds one entity, keyed by type name in dqc and by set name in v. The association
      // carries both the ordered column list and the by-name map.
      EntityItem entity = new EntityItem();
      AssociationInfo association = new AssociationInfo();
      association.i = this.entityTypeName;
      association.doc = columns;
      association.C = this.columnsByName;
      EntityDescriptor descriptor = new EntityDescriptor();
      descriptor.d = entitySetName;
      descriptor.v = this.entityTypeName;
      if (feedPotentialXpath != null) {
        descriptor.T.Q("feedpotentialxpath", feedPotentialXpath);
      }
      descriptor.x = association;
      entity.dqc.Q(this.entityTypeName, association);
      entity.v.Q(entitySetName, descriptor);
      EntityCollection<EntityDescriptor> descriptors = new EntityCollection<EntityDescriptor>();
      descriptors.Add(descriptor);
      entity.dqe = descriptors;
      result.i.Add(entity);
    }
    public void Flush() {
    }
    public void Initialize(RequestContext context) {
    }
    /// <summary>
    /// Names are skipped if TextUtil.sU matches them against "_", "EntitySet" or "CategoryTerm", if
    /// they contain "@", or if they are already in columnsByName, so repeated calls add each column
    /// once. A name for which DG finds any name_* entries is also skipped.
    /// </summary>
    public void ProcessColumns(ExpressionList<IRow> rows) {
      RowContext context = new RowContext("anonymous", true, false);
      context.nn(((RowSource)rows.nC(0)).H(), true);
      IRow row = new RowSource(context);
      RowCollection sortedColumns = new RowCollection();
      RowCollection sortKeys = new RowCollection();
      string[] names = row.CK();
      for (int q = 0; q < names.Length; q++) {
        string name = names[q];
        if (!(TextUtil.sU(name, "_") || name.Contains("@") || TextUtil.sU(name, "EntitySet") || TextUtil.sU(name, "CategoryTerm") || columnsByName.ContainsKey(name))) {
          if (row.DG(name + "_*").Length == 0) {
            ColumnInfo3 column = new ColumnInfo3();
            column.x = name;
            // XML columns take their type from the name@type value, with Edm.String passed to
            // TextUtil.sT.
            if (this.isXml) {
              column.Q = TextUtil.sT(row.DU(name + "@type"), "Edm.String");
            }
            else if (isJson) {
              column.A = true;
              if (row.DE(name) == 1) {
                valueCollector.H(name, row.DU(name));
              }
            }
            // When sorting, columns are held back with their DK keys and appended in the order
            // TextUtil.o returns. They still enter columnsByName at once, so duplicates in the
            // same row are skipped.
            if (sortColumns) {
              sortedColumns.Add(column);
              sortKeys.Add(row.DK(name));
            }
            else {
              columns.Add(column);
            }
            columnsByName.Q(name, column);
          }
        }
      }
      if (sortColumns && sortedColumns.y() > 0) {
        foreach (Object item in TextUtil.o(sortedColumns, sortKeys)) {
          columns.Add((ColumnInfo3)item);
        }
      }
      // Only the Atom reader maps the feed title and category term to these names. They fill only
      // names that are still null, so the first values seen are kept.
      if (this.isXml) {
        string categoryTerm = row.nq("CategoryTerm", 0);
        if (this.entityTypeName == null && !TextUtil.Wv(categoryTerm)) {
          if (categoryTerm.Contains(".")) {
            // A qualified term such as "Ns.Type" gives "Type". This takes the last piece, so for
            // "A.B.C" it gives "C".
            this.entityTypeName = categoryTerm.Substring(categoryTerm.LastIndexOf('.') + 1);
          }
          else {
            this.entityTypeName = categoryTerm;
          }
        }
        if (entitySetName == null && !TextUtil.Wv(row.nq("EntitySet", 0))) {
          entitySetName = row.nq("EntitySet", 0);
        }
      }
    }
    /// <summary>
    /// The two mappings produce the EntitySet and CategoryTerm pseudo-columns that ProcessColumns
    /// excludes from the column list and reads for names. The format comes from the
    /// CollectionFormat setting, or "xml" when Wv is true for it.
    /// </summary>
    private static AtomFeedReader CreateAtomReader(RequestContext context, IXmlHandler handler) {
      AtomFeedReader r = new AtomFeedReader(context);
      r.d(true);
      r.o(handler);
      r.e(1);
      r.u(false);
      r.f(!TextUtil.Wv(context.xx("CollectionFormat")) ? context.xx("CollectionFormat") : "xml");
      NameValueStore l = new NameValueStore();
      l.t("/feed/title", "EntitySet");
      l.t("/feed/entry/category@term", "CategoryTerm");
      r.I(l, "/feed/entry/content/properties", true);
      return r;
    }
    /// <summary>
    /// "/json/value" is always read. FeedPotentialXpath is added only when it is given and differs
    /// from that path, so the same path is not listed twice.
    /// </summary>
    private static JsonFeedReader CreateJsonReader(RequestContext context, IJsonHandler handler) {
      JsonFeedReader r = new JsonFeedReader(context);
      r.Q(true);
      r.e(handler);
      r.k(1);
      r.GG(false);
      r.y(false);
      r.c(3);
      r.z(!TextUtil.Wv(context.xx("CollectionFormat")) ? context.xx("CollectionFormat") : "json");
      // List-view mode is on only when the request's _op value matches "odataadoListViews".
      r.SetListViewMode(TextUtil.sU(context.CU().DU("_op"), "odataadoListViews"));
      ExpressionList<string> l = new ExpressionList<string>();
      l.Add("/json/value");
      string n = context.xx("FeedPotentialXpath");
      if (!TextUtil.Wv(n) && !TextUtil.sU(n, "/json/value")) {
        l.Add(n);
      }
      r.L(null, l, true);
      return r;
    }
    /// <summary>
    /// Maps a type code to an Edm name. For example, 15 and 8 both give Edm.Double, and a code with
    /// no branch, such as 0, gives Edm.String.
    /// </summary>
    private static string ToEdmType(int dataType) {
      string result;
      if (dataType == 11) {
        result = "Edm.Int32";
      }
      else if (dataType == 12) {
        result = "Edm.Int64";
      }
      else if (dataType == 10) {
        result = "Edm.Int16";
      }
      else if (dataType == 3) {
        result = "Edm.Boolean";
      }
      else if (dataType == 15 || dataType == 8) {
        result = "Edm.Double";
      }
      else if (dataType == 7) {
        result = "Edm.Decimal";
      }
      else if (dataType == 17) {
        result = "Edm.Time";
      }
      else if (dataType == 6) {
        result = "Edm.DateTime";
      }
      else if (dataType == 5) {
        result = "Edm.Date";
      }
      else if (dataType == 1) {
        result = "Edm.Binary";
      }
      else {
        result = "Edm.String";
      }
      return result;
    }
  }
  

  /// <summary>
  /// In list-view mode this reader does not forward value, separator or end events to its base, and
  /// it builds its own text instead.
  /// </summary>
  internal sealed class JsonFeedReader : JsonReaderBase, IJsonSink {
    private bool listViewMode = false;
    private bool arrayStarted = false;
    private JsonBuilder builder = new JsonBuilder(new BuilderOptions(2, 1));
    public JsonFeedReader(RequestContext o) : base(o) {
    }
    
    public void SetListViewMode(bool o) {
      listViewMode = o;
    }
    
    /// <summary>
    /// Returns null when TextUtil.Wv is true for the built text, so Finish then adds no
    /// feedpotentialxpath entry.
    /// </summary>
    public string GetJsonText() {
      string result;
      if (TextUtil.Wv(this.builder.ToString())) {
        result = null;
      }
      else {
        result = this.builder.ToString();
      }
      return result;
    }
    

    /// <summary>
    /// In list-view mode, values seen before the first "[" are passed to builder.c, except "{".
    /// Once "[" appears, nothing more is collected.
    /// </summary>
    public override void OnValue(string o) {
      if (listViewMode) {
        if (!arrayStarted) {
          if (o.Equals("[")) {
            arrayStarted = true;
          }
          else if (!o.Equals("{")) {
            this.builder.c(o);
          }
        }
      }
      else {
        base.OnValue(o);
      }
    }

    public override void OnSeparator(string o) {
      if (listViewMode) {
      }
      else {
        base.OnSeparator(o);
      }
    }

    /// <summary>
    /// builder.m is called only for ends seen before the array starts, and not for "]" or "}".
    /// </summary>
    public override void OnEnd(string o) {
      if (listViewMode) {
        if (!(arrayStarted || o.Equals("]") || o.Equals("}"))) {
          this.builder.m();
        }
      }
      else {
        base.OnEnd(o);
      }
    }
  }
  

  internal class ColumnTypeRegistry {
    private static AnnotationMap<ColumnType, object> columnTypeAnnotations;
    static ColumnTypeRegistry() {
      columnTypeAnnotations = new AnnotationMap<ColumnType, object>();
      columnTypeAnnotations.Q(ColumnType.Other, new string[] { "ColumnType=other:odatacolumntype" });
    }
  }
  

  /// <summary>
  /// Collects the main next-page link and any other link-named keys while reading, then
  /// WriteNextLink attaches them to the rows.
  /// </summary>
  internal class NextPageJsonReader : JsonReaderBase, IJsonSink {
    private UrlBuilder extraLinks = new UrlBuilder();
    public string nextPageLink = null;
    public int rowCount = 0;
    private bool reachedEnd = false;
    private bool nullCheck = true;
    public NextPageJsonReader(RequestContext o) : base(o) {
    }
    /// <summary>
    /// When nullCheck is true, an empty link still counts as present; otherwise TextUtil.Wv
    /// decides.
    /// </summary>
    public void WriteNextLink() {
      bool hasNextLink = this.nullCheck ? (this.nextPageLink != null) : !TextUtil.Wv(this.nextPageLink);
      // Nothing is added when there are no links at all or when i.y() is not positive. Otherwise
      // the extra links and the next link are joined with "|". For example, "rabbithole=a" and "n"
      // give "rabbithole=a|n".
      if (!((extraLinks.H() <= 0 && !hasNextLink) || (i.y() <= 0))) {
        extraLinks.Dq(extraLinks.H() > 0 && hasNextLink != false ? "|" + this.nextPageLink : hasNextLink ? this.nextPageLink : "");
        // Pads the row with nulls up to aen.w() entries, so the link text lands at the position
        // recorded under meta:nextpage.
        for (int q = ((RowCollection)i.k()).y(); q < aen.w(); q++) {
          ((RowCollection)i.k()).Add(null);
        }
        aen.t("meta:nextpage", aen.w());
        ((RowCollection)i.k()).Add(extraLinks.ToString());
      }
      // rowCount and the call to w() run whether or not a link was added.
      this.rowCount = i.y();
      this.w();
    }

    /// <summary>
    /// Link keys found at the top-level paths become nextPageLink. The same key names found
    /// anywhere else are appended to extraLinks, so two nested links x and y give "rabbithole=x|y".
    /// </summary>
    public override void OnEnd(string o) {
      if (o.Equals("__next") || o.Equals("odata.nextLink") || o.Equals("@odata.nextLink") || o.Equals("NextPageLink")) {
        string r = aer.ToString();
        if (r.Equals("/json/d/__next") || r.Equals("/json/odata.nextLink") || r.Equals("/json/@odata.nextLink") || r.Equals("/json/NextPageLink")) {
          this.nextPageLink = aep.ToString();
        }
        else {
          extraLinks.Dq(extraLinks.H() > 0 ? "|" : "rabbithole=").Dq(aep.ToString());
        }
      }
      // reachedEnd is set only on a "}" end while afb is true, and it is checked before the base
      // handles the end.
      if (afb && "}".Equals(o)) {
        this.reachedEnd = true;
      }
      base.OnEnd(o);
    }

    public bool HasReachedEnd() {
      bool result = this.reachedEnd;
      return result;
    }

    /// <summary>
    /// Passing false makes WriteNextLink use TextUtil.Wv on the link instead of a null test.
    /// </summary>
    public void SetNullCheck(bool check) {
      nullCheck = check;
    }
  }
}
