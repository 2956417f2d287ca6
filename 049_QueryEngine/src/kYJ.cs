/*
 * Defines parse-tree nodes for UPDATE, UPSERT and USE statements and for a plain identifier, three
 * column-reference rewrite policies, a typed value holder and a star projection. The statement
 * constructors read tokens from a TokenReader in order and fail with reader errors on bad input.
 * Nodes are deep-copied through one pattern: GetValue builds a bare instance through a private or
 * dialect-only constructor, and CopyFrom then fills it, cloning nested nodes through their own
 * GetValue. ColumnMeta keeps a raw value with a numeric type code, a derived kind, a culture and
 * format options, and converts the value through its formatted text.
 */
using System;
using System.Globalization;
using QueryEngine;
namespace QueryEngine
{
  /// <summary>
  /// UPDATE node with two shapes: a parenthesised column list paired with a sub-select, or
  /// comma-separated assignments followed by an optional table filter, an optional FROM list and a
  /// condition.
  /// </summary>
  internal class UpdateStatement2 : IQueryNode
  {
    /// <summary>
    /// Assigned only in the parenthesised form, and only when NodeParser.W returns true; otherwise
    /// it stays null.
    /// </summary>
    private ColumnSource selectQuery;
    private ColumnList<ColumnBase> columns;
    private Expression condition;
    /// <summary>
    /// Starts as an empty list and is replaced only when a FROM clause is parsed.
    /// </summary>
    private ColumnList<QueryField> fromSources = new ColumnList<QueryField>();
    private TableFilter2 tableFilter;

    /// <summary>
    /// Leaves every field at its default; GetValue uses it before CopyFrom fills the node.
    /// </summary>
    public UpdateStatement2(SqlDialect2 A_0) : base(A_0)
    {
    }

    public TableFilter2 GetSchemaOrName ()
    {
      TableFilter2 filter = this.tableFilter;
      return filter;
    }

    public UpdateStatement2(TokenReader A_0, SqlDialect2 A_1) : base(A_1)
    {
      // Discards the token ahead of the table name before the name is parsed.
      A_0.ReadToken();
      this.ParseTableName(A_0);
      SqlToken token = A_0.PeekToken();
      int num;
      QueryBlock tabNamesResolver;
      // SET is optional: it is skipped when present, and the following token picks the shape.
      if (token.TextEquals("SET"))
      {
        A_0.ReadToken();
        token = A_0.PeekToken();
      }
      if (token.TextEquals("("))
      {
        A_0.ReadToken();
        this.columns = NodeParser.t(A_0, this);
        // After the column list is read, the close-parenthesis text is put back at the front of
        // the reader before the optional "=" is checked.
        A_0.Prepend(SqlToken.CloseParen.text);
        if (A_0.PeekToken().TextEquals("="))
        {
          A_0.ReadToken();
        }
        if (NodeParser.W(A_0))
        {
          this.selectQuery = NodeParser.qy(A_0, A_1);
          // Each target column pairs with one select column, so the counts must match; for
          // example, (a, b) = SELECT x ... throws.
          if (this.selectQuery.GetColumns().GetCount() != this.columns.GetCount())
          {
            throw A_0.CreateError(ErrorFactory2.h("SQL column count does not match.", new object[0]));
          }
          num = 0;
          while (num < this.columns.GetCount())
          {
            // Columns are paired by position, and a "*" on either side at any position rejects the
            // statement.
            if (this.columns.GetItemAt(num).GetAlias().Equals("*") || this.selectQuery.GetColumns().GetItemAt(num).GetAlias().Equals("*"))
            {
              throw ErrorFactory2.L("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
            }
            num++;
          }
        }
      }
      else
      {
        this.ParseSetClause(A_0);
        this.tableFilter = NodeParser.J(A_0, this);
        token = A_0.PeekToken();
        // FROM is optional; its sources are read into a fresh QueryBlock with no parent, and only
        // that block's field list is kept.
        if (token.TextEquals("FROM"))
        {
          A_0.ReadToken();
          tabNamesResolver = new QueryBlock(null);
          NodeParser.dK(A_1, tabNamesResolver, A_0);
          this.fromSources = tabNamesResolver.GetFieldList();
        }
        this.condition = NodeParser.W(A_0, this);
        NodeParser.S(this, A_0);
      }
    }

    /// <summary>
    /// Visits the node, then the target table, then each column in order, and finally the
    /// condition.
    /// </summary>
    public override void Accept (IVisitor A_0)
    {
      A_0.VisitHint(this);
      A_0.VisitRequest(this.table);
      foreach (ColumnBase current in this.columns)
      {
        A_0.VisitRoute(current);
      }
      A_0.VisitFault(this.condition);
    }

    /// <summary>
    /// Falls back to the base class columns while no column list has been set.
    /// </summary>
    public override ColumnList<ColumnBase> GetColumns ()
    {
      ColumnList<ColumnBase> result;
      if (this.columns != null)
      {
        result = this.columns;
        return result;
      }
      result = base.GetColumns();
      return result;
    }

    public override void SetColumns (ColumnList<ColumnBase> A_0)
    {
      this.columns = A_0;
    }

    public override Expression GetExtras ()
    {
      Expression extras = this.condition;
      return extras;
    }

    public override void SetExtras (Expression A_0)
    {
      this.condition = A_0;
    }

    /// <summary>
    /// Combines with AND instead of replacing: with condition c, adding e gives (c AND e); with no
    /// condition, e becomes the condition.
    /// </summary>
    public override void MergeExtras (Expression A_0)
    {
      if (this.condition == null)
      {
        this.condition = A_0;
        return;
      }
      this.condition = new BinaryExpression(this.condition, Connective.AND, A_0);
    }

    public ColumnSource GetSelectQuery ()
    {
      ColumnSource query = this.selectQuery;
      return query;
    }

    public ColumnList<QueryField> GetFromSources ()
    {
      ColumnList<QueryField> sources = this.fromSources;
      return sources;
    }

    public override object GetValue ()
    {
      UpdateStatement2 statement = new UpdateStatement2(null);
      statement.CopyFrom(this);
      return statement;
    }

    /// <summary>
    /// Each nested node is cloned through its own GetValue, and a null field stays null;
    /// fromSources is cloned without a null check.
    /// </summary>
    protected override void CopyFrom (IQueryNode A_0)
    {
      base.CopyFrom(A_0);
      UpdateStatement2 statement = (UpdateStatement2)A_0;
      this.selectQuery = ((statement.selectQuery == null) ? null : ((ColumnSource)statement.selectQuery.GetValue()));
      this.columns = ((statement.columns == null) ? null : ((ColumnList<ColumnBase>)statement.columns.GetValue()));
      this.condition = ((statement.condition == null) ? null : ((Expression)statement.condition.GetValue()));
      this.fromSources = (ColumnList<QueryField>)statement.fromSources.GetValue();
      this.tableFilter = ((statement.tableFilter == null) ? null : ((TableFilter2)statement.tableFilter.GetValue()));
    }

    private void ParseTableName (TokenReader A_0)
    {
      // When StringUtil.yv accepts the parsed column part, parsing stops with a premature-end
      // error.
      QueryField field = NodeParser.qB(A_0, this.dialect);
      if (StringUtil.yv(field.GetColumnName()))
      {
        throw A_0.CreateError(ErrorFactory2.h("Expected table name but statement ended prematurely.", new object[0]));
      }
      // The name part is kept in schema and used as both the name and the alias of the table
      // field, while the parsed schema and table parts are carried along.
      this.schema = field.GetColumnName();
      this.table = new QueryField(field.GetSchemaName(), field.GetTableName(), this.schema, this.schema);
    }

    /// <summary>
    /// Loops until the token after an assignment is not a comma. Each parsed leaf is rebuilt as a
    /// ResultColumn that keeps the target's table and alias and takes leaf.M() as its value. A
    /// result that is not a LeafExpression or ResultColumn throws InvalidCastException.
    /// </summary>
    private void ParseSetClause (TokenReader A_0)
    {
      this.columns = new ColumnList<ColumnBase>();
      while (true)
      {
        LeafExpression leaf = (LeafExpression)NodeParser.f(A_0, this);
        ResultColumn column = (ResultColumn)leaf.L();
        ResultColumn value = new ResultColumn(column.GetTable(), column.GetAlias(), leaf.M());
        this.columns.Add(value);
        SqlToken token = A_0.PeekToken();
        if (!token.TextEquals(","))
        {
          break;
        }
        A_0.ReadToken();
      }
    }
  }
  /// <summary>
  /// UPSERT node: parsing and copying come from InsertBase, and only the keyword differs.
  /// </summary>
  internal class UpsertStatement2 : InsertBase
  {
    public UpsertStatement2(SqlDialect2 A_0) : base(A_0)
    {
      this.keyword = "UPSERT";
    }

    public UpsertStatement2(TokenReader A_0, SqlDialect2 A_1) : base(A_0, A_1)
    {
      this.keyword = "UPSERT";
    }

    /// <summary>
    /// Overridden so the clone is an UpsertStatement2 and not a base instance.
    /// </summary>
    public override object GetValue ()
    {
      UpsertStatement2 statement = new UpsertStatement2(null);
      statement.CopyFrom(this);
      return statement;
    }
  }
  /// <summary>
  /// USE node holding the database name read after the keyword.
  /// </summary>
  internal class UseStatement : IQueryNode
  {
    private string databaseName;

    public UseStatement(TokenReader A_0, SqlDialect2 A_1) : base(A_1)
    {
      A_0.Consume("USE");
      NodeParser.S(this, A_0);
      // The token right after USE, once NodeParser.S has run, supplies the name.
      this.databaseName = A_0.ReadToken().text;
      // Throws with the reader position when the name text is null or when no token remains after
      // the name.
      if (!A_0.HasMoreTokens() || this.databaseName == null)
      {
        throw A_0.CreateError(ErrorFactory2.h("Syntax error near [{0}]", new object[]
        {
          A_0.GetPosition()
        }));
      }
    }

    private UseStatement(SqlDialect2 A_0) : base(A_0)
    {
    }

    /// <summary>
    /// Has no child nodes, so nothing is visited.
    /// </summary>
    public override void Accept (IVisitor A_0)
    {
    }

    public string GetDatabaseName ()
    {
      string name = this.databaseName;
      return name;
    }

    public override object GetValue ()
    {
      UseStatement statement = new UseStatement(null);
      statement.CopyFrom(this);
      return statement;
    }

    protected override void CopyFrom (IQueryNode A_0)
    {
      base.CopyFrom(A_0);
      UseStatement statement = (UseStatement)A_0;
      this.databaseName = statement.databaseName;
    }
  }
  /// <summary>
  /// Policy that is applicable only to table-name references (plain or fully qualified) and
  /// rewrites only DISTINCT references whose column name passes NodeParser.h. Rewrite drops the
  /// alias.
  /// </summary>
  internal sealed class IdentifierRewriter : ColumnFilter
  {
    public QueryField Rewrite (QueryField A_0, RefKind A_1)
    {
      QueryField result = new QueryField(A_0.GetSchemaName(), A_0.GetTableName(), A_0.GetColumnName());
      return result;
    }

    public bool ShouldRewrite (QueryField A_0, RefKind A_1)
    {
      bool result = A_1 == RefKind.DISTINCT && NodeParser.h(A_0.GetColumnName());
      return result;
    }

    public bool CanRewrite (QueryField A_0, RefKind A_1)
    {
      bool result = A_1 == RefKind.TABLE_NAME || A_1 == RefKind.FQ_TABLE_NAME;
      return result;
    }
  }
  /// <summary>
  /// Policy that applies to and rewrites every reference, copying all four name parts including the
  /// alias.
  /// </summary>
  internal sealed class PassThroughRewriter2 : ColumnFilter
  {
    public QueryField Rewrite (QueryField A_0, RefKind A_1)
    {
      QueryField result = new QueryField(A_0.GetSchemaName(), A_0.GetTableName(), A_0.GetColumnName(), A_0.GetAlias());
      return result;
    }

    public bool ShouldRewrite (QueryField A_0, RefKind A_1)
    {
      bool result = true;
      return result;
    }

    public bool CanRewrite (QueryField A_0, RefKind A_1)
    {
      bool result = true;
      return result;
    }
  }
  /// <summary>
  /// Policy that applies to every reference and rewrites all kinds except PRIMARY_KEY, keeping the
  /// alias.
  /// </summary>
  internal sealed class NonDeleteRewriter : ColumnFilter
  {
    public QueryField Rewrite (QueryField A_0, RefKind A_1)
    {
      QueryField result = new QueryField(A_0.GetSchemaName(), A_0.GetTableName(), A_0.GetColumnName(), A_0.GetAlias());
      return result;
    }

    public bool ShouldRewrite (QueryField A_0, RefKind A_1)
    {
      bool result = A_1 != RefKind.PRIMARY_KEY;
      return result;
    }

    public bool CanRewrite (QueryField A_0, RefKind A_1)
    {
      bool result = true;
      return result;
    }
  }
  /// <summary>
  /// Value holder: the raw object plus a type code and kind, a culture for number text, date format
  /// options, an optional mapping and a lazily cached date value.
  /// </summary>
  internal sealed class ColumnMeta : IValueSource
  {
    /// <summary>
    /// Default date pattern with milliseconds and UTC offset; the two other options are null.
    /// </summary>
    public static readonly ConnectionInfo DefaultDateTimeFormat = new ConnectionInfo("yyyy-MM-dd'T'HH:mm:ss.fffzzz", null, null);
    private int typeCode;
    private ValueKind2 kind;
    private ColumnMapping mapping;
    private object rawValue;
    private CultureInfo culture;
    private DateTimeValue dateTimeValue;
    private ConnectionInfo formatOptions = null;
    /// <summary>
    /// Shared singletons returned by GetNull, GetEmpty, GetTrue and GetFalse, so every caller gets
    /// the same instance.
    /// </summary>
    private static ColumnMeta nullValue = new ColumnMeta(ValueKind2.NULL, "NULL");
    private static ColumnMeta emptyValue = new ColumnMeta(ValueKind2.STRING, "");
    private static ColumnMeta trueValue = new ColumnMeta(ValueKind2.BOOLEAN, "TRUE");
    private static ColumnMeta falseValue = new ColumnMeta(ValueKind2.BOOLEAN, "FALSE");

    public ColumnMeta(ValueKind2 A_0, string A_1) : this(A_0, A_1, CultureInfo.InvariantCulture)
    {
    }

    /// <summary>
    /// Sets the type code from the text: for NUMBER, "42" gives 11 (int), "5000000000" gives 12
    /// (long), "0x1F" gives 12 (the hex path always yields long), and "1.5" fails to parse and
    /// gives 8. BOOLEAN gives 3 and any other kind gives 16. formatOptions stays null here, so
    /// FormatValue skips date patterns.
    /// </summary>
    public ColumnMeta(ValueKind2 A_0, string A_1, CultureInfo A_2)
    {
      this.kind = A_0;
      if (A_0 == ValueKind2.NUMBER)
      {
        object obj;
        try
        {
          obj = ColumnMeta.ParseNumber(A_1, A_2);
          if (obj is int)
          {
            this.typeCode = 11;
          }
          else
          {
            if (obj is long)
            {
              this.typeCode = 12;
            }
            else
            {
              this.typeCode = 8;
            }
          }
        }
        catch (Exception)
        {
          this.typeCode = 8;
        }
      }
      else
      {
        if (A_0 == ValueKind2.BOOLEAN)
        {
          this.typeCode = 3;
        }
        else
        {
          this.typeCode = 16;
        }
      }
      this.rawValue = A_1;
      this.culture = A_2;
    }

    public ColumnMeta(int A_0, object A_1, ConnectionInfo A_2) : this(A_0, A_1, A_2, CultureInfo.InvariantCulture, null)
    {
    }

    public ColumnMeta(int A_0, object A_1, ConnectionInfo A_2, ColumnMapping A_3) : this(A_0, A_1, A_2, CultureInfo.InvariantCulture, A_3)
    {
    }

    /// <summary>
    /// The kind is derived from the code and the value; null format options are replaced by
    /// DefaultDateTimeFormat.
    /// </summary>
    public ColumnMeta(int A_0, object A_1, ConnectionInfo A_2, CultureInfo A_3, ColumnMapping A_4)
    {
      this.typeCode = A_0;
      this.kind = ColumnMeta.KindFromTypeCode(A_0, A_1);
      this.rawValue = A_1;
      this.culture = A_3;
      if (A_2 != null)
      {
        this.formatOptions = A_2;
      }
      else
      {
        this.formatOptions = ColumnMeta.DefaultDateTimeFormat;
      }
      this.mapping = A_4;
    }

    private ColumnMeta()
    {
    }

    public int GetTypeCode ()
    {
      int code = this.typeCode;
      return code;
    }

    public ValueKind2 GetKind ()
    {
      ValueKind2 valueKind = this.kind;
      return valueKind;
    }

    public ColumnMapping GetFormatProvider ()
    {
      ColumnMapping columnMapping = this.mapping;
      return columnMapping;
    }

    public object GetRawValue ()
    {
      object value = this.rawValue;
      return value;
    }

    public string FormatDefault (string A_0)
    {
      string formatted = this.FormatWithCulture(A_0, this.culture);
      return formatted;
    }

    public string FormatWithCulture (string A_0, CultureInfo A_1)
    {
      string formatted = ColumnMeta.FormatValue(this.rawValue, A_0, this.formatOptions, A_1);
      return formatted;
    }

    /// <summary>
    /// A null value returns the fallback A_1. A DateTimeValue with options is formatted by the
    /// pattern that dateTime.Fw() selects: 0 uses l, 1 uses Y and 2 uses x, each falling back to l
    /// when null; other results fall through to ToString. float, double and decimal use the
    /// culture's number format, so 1.5 under a German culture gives "1,5".
    /// </summary>
    public static string FormatValue (object A_0, string A_1, ConnectionInfo A_2, CultureInfo A_3)
    {
      string text;
      if (A_0 != null)
      {
        if (A_2 != null && A_0 is DateTimeValue)
        {
          DateTimeValue dateTime = (DateTimeValue)A_0;
          int num = dateTime.Fw();
          if (num == 0)
          {
            return dateTime.rD(A_2.l);
          }
          if (num == 1)
          {
            return dateTime.rD((A_2.Y != null) ? A_2.Y : A_2.l);
          }
          if (num == 2)
          {
            return dateTime.rD((A_2.x != null) ? A_2.x : A_2.l);
          }
        }
        if (A_3 != null && (A_0 is float || A_0 is double || A_0 is decimal))
        {
          IFormatProvider numberFormat = A_3.NumberFormat;
          text = ((IFormattable)A_0).ToString(null, numberFormat);
        }
        else
        {
          text = A_0.ToString();
        }
      }
      else
      {
        text = A_1;
      }
      return text;
    }

    /// <summary>
    /// A raw DateTimeValue is returned directly and is not cached. A string accepted by
    /// StringUtil.yv returns the caller's fallback A_0. Otherwise the formatted text is parsed once
    /// with DateTimeValue.L, and the result is cached for later calls.
    /// </summary>
    public DateTimeValue GetNode (DateTimeValue A_0)
    {
      DateTimeValue result;
      if (this.dateTimeValue == null)
      {
        if (this.rawValue is DateTimeValue)
        {
          result = (DateTimeValue)this.rawValue;
          return result;
        }
        if (this.rawValue is string && StringUtil.yv((string)this.rawValue))
        {
          result = A_0;
          return result;
        }
        string text = this.FormatDefault(null);
        this.dateTimeValue = DateTimeValue.L(text);
      }
      result = this.dateTimeValue;
      return result;
    }

    /// <summary>
    /// Conversions parse the formatted text with the node's culture and pass A_0 to StringUtil as
    /// the fallback.
    /// </summary>
    public int ToInt (int A_0)
    {
      int value = StringUtil.Z(this.FormatDefault(null), A_0, this.culture);
      return value;
    }

    public double ToDouble (double A_0)
    {
      double value = StringUtil.E(this.FormatDefault(null), A_0, this.culture);
      return value;
    }

    /// <summary>
    /// The text is null only when the raw value is null, which returns A_0. Otherwise the type code
    /// picks int (11), long (12) or double for anything else, each with a zero fallback rather than
    /// A_0.
    /// </summary>
    public object ToNumber (object A_0)
    {
      string text = this.FormatDefault(null);
      object result;
      if (text == null)
      {
        result = A_0;
      }
      else
      {
        if (this.typeCode == 11)
        {
          result = StringUtil.Z(text, 0, this.culture);
        }
        else
        {
          if (this.typeCode == 12)
          {
            result = StringUtil.FW(text, 0L, this.culture);
          }
          else
          {
            result = StringUtil.E(text, 0.0, this.culture);
          }
        }
      }
      return result;
    }

    public bool ToBool (bool A_0)
    {
      bool value = StringUtil.QX(this.FormatDefault(null), A_0);
      return value;
    }

    public static ColumnMeta GetNull ()
    {
      ColumnMeta value = ColumnMeta.nullValue;
      return value;
    }

    public static ColumnMeta GetEmpty ()
    {
      ColumnMeta value = ColumnMeta.emptyValue;
      return value;
    }

    public static ColumnMeta GetTrue ()
    {
      ColumnMeta value = ColumnMeta.trueValue;
      return value;
    }

    public static ColumnMeta GetFalse ()
    {
      ColumnMeta value = ColumnMeta.falseValue;
      return value;
    }

    /// <summary>
    /// A null or DBNull value is NULL whatever the code. Codes 26 and 27, and 5, 6 and 17, map to
    /// DATETIME; unlisted codes map to UNKNOWN.
    /// </summary>
    private static ValueKind2 KindFromTypeCode (int A_0, object A_1)
    {
      ValueKind2 result;
      if (A_1 == null)
      {
        result = ValueKind2.NULL;
      }
      else
      {
        if (System.DBNull.Value.Equals(A_1))
        {
          result = ValueKind2.NULL;
        }
        else
        {
          if (A_0 == 26 || A_0 == 27)
          {
            result = ValueKind2.DATETIME;
          }
          else
          {
            switch (A_0)
            {
              case 16:
                result = ValueKind2.STRING;
                break;
              case 3:
                result = ValueKind2.BOOLEAN;
                break;
              case 2:
              case 7:
              case 8:
              case 10:
              case 11:
              case 12:
              case 15:
              case 21:
                result = ValueKind2.NUMBER;
                break;
              case 5:
              case 6:
              case 17:
                result = ValueKind2.DATETIME;
                break;
              case 1:
                result = ValueKind2.OBJECT;
                break;
              default:
                result = ValueKind2.UNKNOWN;
                break;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Text starting with "0x" is read as base-16 long. Other text is read as long with the
    /// culture's format, or the invariant one, and narrowed to int when it fits: "-2147483648"
    /// gives int and "2147483648" gives long. Non-integer or null text throws, and the caller
    /// catches it.
    /// </summary>
    private static object ParseNumber (string A_0, CultureInfo A_1)
    {
      object result;
      if (A_0.StartsWith("0x"))
      {
        result = Convert.ToInt64(A_0, 16);
      }
      else
      {
        IFormatProvider formatProvider = CultureInfo.InvariantCulture.NumberFormat;
        if (A_1 != null)
        {
          formatProvider = A_1.NumberFormat;
        }
        long num = Convert.ToInt64(A_0, formatProvider);
        if (num >= -2147483648L && num <= 2147483647L)
        {
          result = Convert.ToInt32(A_0, formatProvider);
        }
        else
        {
          result = num;
        }
      }
      return result;
    }

    public object GetValue ()
    {
      ColumnMeta meta = new ColumnMeta();
      meta.CopyFrom(this);
      return meta;
    }

    /// <summary>
    /// The cached date is rebuilt as a new DateTimeValue from g(); every other field is copied by
    /// reference.
    /// </summary>
    private void CopyFrom (ColumnMeta A_0)
    {
      this.typeCode = A_0.typeCode;
      this.kind = A_0.kind;
      this.rawValue = A_0.rawValue;
      this.mapping = A_0.mapping;
      this.dateTimeValue = ((A_0.dateTimeValue == null) ? null : new DateTimeValue(A_0.dateTimeValue.g()));
      this.formatOptions = A_0.formatOptions;
      this.culture = A_0.culture;
    }
  }
  /// <summary>
  /// "*" column, optionally qualified by a table.
  /// </summary>
  internal sealed class ColumnProjection : ResultColumn, IVisitable
  {
    public ColumnProjection() : base("*")
    {
    }

    public ColumnProjection(QueryField A_0) : base(A_0, "*")
    {
    }

    /// <summary>
    /// Returns true only for the exact text "*".
    /// </summary>
    public override bool Equals (string A_0)
    {
      return !StringUtil.yv(A_0) && A_0.Equals("*");
    }

    public override bool IsDeferred ()
    {
      bool result = false;
      return result;
    }

    /// <summary>
    /// Evaluates to the shared NULL singleton.
    /// </summary>
    public override ColumnMeta EvaluateNull ()
    {
      ColumnMeta value = ColumnMeta.GetNull();
      return value;
    }

    /// <summary>
    /// Passes the table to the constructor so the clone keeps its qualifier before CopyFrom runs.
    /// </summary>
    public override object Clone ()
    {
      ColumnProjection projection = new ColumnProjection(this.Table);
      projection.CopyFrom(this);
      return projection;
    }
  }
  /// <summary>
  /// Node that wraps a single name string and has no children to visit.
  /// </summary>
  internal class IdentifierNode : IQueryNode
  {
    private string name;

    public IdentifierNode(string A_0, SqlDialect2 A_1) : base(A_1)
    {
      this.name = A_0;
    }

    private IdentifierNode(SqlDialect2 A_0) : base(A_0)
    {
    }

    public string GetSchemaOrName ()
    {
      string value = this.name;
      return value;
    }

    public override void Accept (IVisitor A_0)
    {
    }

    public override object GetValue ()
    {
      IdentifierNode node = new IdentifierNode(null);
      node.CopyFrom(this);
      return node;
    }

    protected override void CopyFrom (IQueryNode A_0)
    {
      base.CopyFrom(A_0);
      IdentifierNode node = (IdentifierNode)A_0;
      this.name = node.name;
    }
  }
}
