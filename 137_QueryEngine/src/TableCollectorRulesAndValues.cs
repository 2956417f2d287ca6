/*
 * Collects table references from parsed SQL statements and models the constant values used in
 * them. TableCollector walks a TableInfo and its nested statements. At each CollectStep it asks an
 * IColumnMapper rule (LeafCollectRule, AllCollectRule or NonEmptyCollectRule) whether to add a
 * reshaped copy of the reference to a shared NodeList, and whether to descend into the nested
 * statement. MarkerStyle holds a raw value with a numeric type code, a DataKind, a culture and a
 * format, and converts it to text, numbers, booleans or time values on demand; BoolConstant wraps
 * one as an expression node. ChainedCollector runs one step, records any exception, then hands the
 * same input to its parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace QueryEngine
{
  /// <summary>
  /// This is the narrowest rule. A reference is added only at the Table step, and only when
  /// SqlParser.k accepts its A() value. Only Subquery and Derived statements are walked into.
  /// </summary>
  internal sealed class LeafCollectRule : IColumnMapper
  {
    public TableInfo ReshapeReference(TableInfo a, CollectStep b)
    {
      // Unlike the other two rules, the copy is built from three parts only, so C() is not passed
      // to the new TableInfo.
      TableInfo d = new TableInfo(a.I(), a.V(), a.A());
      return d;
    }

    public bool CanEliminate(TableInfo a, CollectStep b)
    {
      bool d = CollectStep.Table == b && SqlParser.k(a.A());
      return d;
    }

    public bool CanRetain(TableInfo a, CollectStep b)
    {
      bool d = CollectStep.Subquery == b || CollectStep.Derived == b;
      return d;
    }
  }

  /// <summary>
  /// This is the permissive rule: every reference at every step is added, and every nested
  /// statement is walked.
  /// </summary>
  internal sealed class AllCollectRule : IColumnMapper
  {
    public TableInfo ReshapeReference(TableInfo a, CollectStep b)
    {
      // The collector stores this new TableInfo, not the reference it was given.
      TableInfo d = new TableInfo(a.I(), a.V(), a.A(), a.C());
      return d;
    }

    public bool CanEliminate(TableInfo a, CollectStep b)
    {
      bool d = true;
      return d;
    }

    public bool CanRetain(TableInfo a, CollectStep b)
    {
      bool d = true;
      return d;
    }
  }

  /// <summary>
  /// Adds references at every step except Projection and walks every nested statement.
  /// TableCollector never asks for the Projection step, so under it this rule acts like
  /// AllCollectRule.
  /// </summary>
  internal sealed class NonEmptyCollectRule : IColumnMapper
  {
    public TableInfo ReshapeReference(TableInfo a, CollectStep b)
    {
      TableInfo d = new TableInfo(a.I(), a.V(), a.A(), a.C());
      return d;
    }

    public bool CanEliminate(TableInfo a, CollectStep b)
    {
      bool d = !(b == CollectStep.Projection);
      return d;
    }

    public bool CanRetain(TableInfo a, CollectStep b)
    {
      bool d = true;
      return d;
    }
  }

  /// <summary>
  /// Holds one constant value with its numeric type code (dbType), its DataKind, a culture and a
  /// format, and converts the value on request. The typed getters all start from Format(null), so
  /// they work on the text form of the value each time they are called.
  /// </summary>
  internal sealed class MarkerStyle : ValueBase
  {
    /// <summary>
    /// The int-code constructors use this when no FormatSpec is given. The string constructor
    /// leaves format null, which skips the time-value branch of FormatObject.
    /// </summary>
    public static readonly FormatSpec DefaultFormat = new FormatSpec("yyyy-MM-dd\'T\'HH:mm:ss.fffzzz", null, null);
    /// <summary>
    /// These are shared singletons returned by GetNull, GetEmpty, GetTrue and GetFalse; each call
    /// hands back the same instance.
    /// </summary>
    private static MarkerStyle NullValue = new MarkerStyle(DataKind.Null, "NULL");
    private static MarkerStyle EmptyValue = new MarkerStyle(DataKind.String, "");
    private static MarkerStyle TrueValue = new MarkerStyle(DataKind.Boolean, "TRUE");
    private static MarkerStyle FalseValue = new MarkerStyle(DataKind.Boolean, "FALSE");
    private int dbType;
    private DataKind kind;
    private ValueContext context;
    private object rawValue;
    private System.Globalization.CultureInfo culture;
    /// <summary>
    /// Cache filled by ResolveReference and deep-copied by CopyValues.
    /// </summary>
    private TimeValueBox timeValue;

    public MarkerStyle(DataKind a, string b) : this(a, b, System.Globalization.CultureInfo.InvariantCulture)
    {
    }
    private FormatSpec format = (FormatSpec)null;

    /// <summary>
    /// For a Number literal, the type code follows the parsed width. "42" parses to an int and
    /// gives 11, and "3000000000" exceeds int range and gives 12. "0x1F" takes the hex path as a
    /// long and gives 12. "1.5" makes Convert.ToInt64 throw, so the catch sets 8, and a null text
    /// also throws and ends at 8. Booleans get 3, and every other kind gets 16.
    /// </summary>
    public MarkerStyle(DataKind a, string b, System.Globalization.CultureInfo f)
    {
      this.kind = a;
      if (a == DataKind.Number)
      {
        try
        {
          object g = MarkerStyle.ParseInteger((string)b, f);
          if (g is int)
            this.dbType = 11;
          else if (g is long)
            this.dbType = 12;
          else
            this.dbType = 8;
        }
        catch (Exception)
        {
          this.dbType = 8;
        }
      }
      else if (a == DataKind.Boolean)
        this.dbType = 3;
      else
        this.dbType = 16;
      // The text itself is kept as the raw value, so Format returns it through ToString.
      this.rawValue = (object)b;
      this.culture = f;
    }

    public MarkerStyle(int a, object b, FormatSpec f)
      : this(a, b, f, System.Globalization.CultureInfo.InvariantCulture, (ValueContext)null)
    {
    }

    public MarkerStyle(int a, object b, FormatSpec f, ValueContext g)
      : this(a, b, f, System.Globalization.CultureInfo.InvariantCulture, g)
    {
    }

    /// <summary>
    /// Here the kind is derived from the code and the value rather than passed in. A null format
    /// falls back to DefaultFormat, so time values get a pattern.
    /// </summary>
    public MarkerStyle(int a, object b, FormatSpec f, System.Globalization.CultureInfo g, ValueContext h)
    {
      this.dbType = a;
      this.kind = MarkerStyle.GetKindFor(a, b);
      this.rawValue = b;
      this.culture = g;
      if (f != null)
        this.format = f;
      else
        this.format = MarkerStyle.DefaultFormat;
      this.context = h;
    }

    private MarkerStyle()
    {
    }

    public int GetKind()
    {
      int a = this.dbType;
      return a;
    }

    public DataKind GetValueType()
    {
      DataKind a = this.kind;
      return a;
    }

    public ValueContext GetContext()
    {
      ValueContext a = this.context;
      return a;
    }

    public object GetRaw()
    {
      object a = this.rawValue;
      return a;
    }

    /// <summary>
    /// Formats with this value's own culture. The argument is returned only when the raw value is
    /// null.
    /// </summary>
    public string Format(string a)
    {
      string b = MarkerStyle.FormatObject((object)this.rawValue, a, this.format, this.culture);
      return b;
    }

    /// <summary>
    /// Same as Format, but the caller's culture replaces the stored one; this changes the output
    /// only for float, double and decimal values.
    /// </summary>
    public string FormatWithCulture(string a, System.Globalization.CultureInfo b)
    {
      string f = MarkerStyle.FormatObject((object)this.rawValue, a, this.format, b);
      return f;
    }

    /// <summary>
    /// Null input yields the fallback b. A TimeValueBox with a FormatSpec is rendered by box.oK,
    /// with a pattern chosen by box.Jl(): 0 uses f.a, 1 uses f.E and 2 uses f.l. The last two fall
    /// back to f.a when null, and any other Jl() result falls through to the generic path below.
    /// </summary>
    public static string FormatObject(
      object a,
      string b,
      FormatSpec f,
      System.Globalization.CultureInfo g)
    {
      string str;
      if (a != null)
      {
        if (f != null && a is TimeValueBox)
        {
          TimeValueBox box = (TimeValueBox) a;
          switch (box.Jl())
          {
            case 0:
              str = box.oK(f.a);
              return str;
            case 1:
              str = box.oK(f.E != null ? f.E : f.a);
              return str;
            case 2:
              str = box.oK(f.l != null ? f.l : f.a);
              return str;
          }
        }
        // Only float, double and decimal use the culture, with a null format string. So 1.5 under
        // a culture whose decimal separator is a comma comes out as "1,5". Every other type,
        // integers included, uses plain ToString.
        if (g != null && (a is float || a is double || a is Decimal))
        {
          IFormatProvider numberFormat = g.NumberFormat;
          str = ((IFormattable) a).ToString((string) null, numberFormat);
        }
        else
          str = a.ToString();
      }
      else
        str = b;
      return str;
    }

    /// <summary>
    /// A raw TimeValueBox is returned directly and not cached. A string raw value for which
    /// StringUtil.wF is true returns the fallback a. Otherwise the formatted text is parsed once by
    /// TimeValueBox.M and cached, and later calls return the cached box.
    /// </summary>
    public TimeValueBox ResolveReference(TimeValueBox a)
    {
      if (this.timeValue == null)
      {
        if (this.rawValue is TimeValueBox)
          return (TimeValueBox) this.rawValue;
        if (this.rawValue is string && StringUtil.wF((string) this.rawValue))
          return a;
        string ourStringValue = this.Format((string) null);
        this.timeValue = TimeValueBox.M(ourStringValue);
      }
      return this.timeValue;
    }

    public int GetInt(int a)
    {
      int num = StringUtil.d(this.Format((string) null), a, this.culture);
      return num;
    }

    public double GetDouble(double a)
    {
      double num = StringUtil.I(this.Format((string) null), a, this.culture);
      return num;
    }

    /// <summary>
    /// The branch follows dbType. Code 11 goes to StringUtil.d, which yields an int as GetInt
    /// shows. Code 12 goes to StringUtil.M, and any other code goes to StringUtil.I, which yields a
    /// double. Each gets 0 of its type as second argument rather than a. The argument a is returned
    /// only when the formatted text is null.
    /// </summary>
    public object GetObject(object a)
    {
      string ourStringValue = this.Format((string) null);
      object obj;
      if (ourStringValue == null)
        obj = a;
      else if (this.dbType == 11)
        obj = (object) StringUtil.d(ourStringValue, 0, this.culture);
      else if (this.dbType == 12)
        obj = (object) StringUtil.M(ourStringValue, 0L, this.culture);
      else
        obj = (object) StringUtil.I(ourStringValue, 0.0, this.culture);
      return obj;
    }

    public bool GetBool(bool a)
    {
      bool flag = StringUtil.Ax(this.Format((string) null), a);
      return flag;
    }

    public static MarkerStyle GetNull()
    {
      MarkerStyle a = MarkerStyle.NullValue;
      return a;
    }

    public static MarkerStyle GetEmpty()
    {
      MarkerStyle a = MarkerStyle.EmptyValue;
      return a;
    }

    public static MarkerStyle GetTrue()
    {
      MarkerStyle a = MarkerStyle.TrueValue;
      return a;
    }

    public static MarkerStyle GetFalse()
    {
      MarkerStyle a = MarkerStyle.FalseValue;
      return a;
    }

    /// <summary>
    /// Null and DBNull values map to DataKind.Null before the code is examined, so (16,
    /// DBNull.Value) gives Null rather than String. Codes 26 and 27 are checked ahead of the switch
    /// and give DateTime, and unlisted codes give Unknown.
    /// </summary>
    private static DataKind GetKindFor(int a, object b)
    {
      DataKind kindValue;
      if (b == null)
        kindValue = DataKind.Null;
      else if (DBNull.Value.Equals(b))
        kindValue = DataKind.Null;
      else if (a == 26 || a == 27)
      {
        kindValue = DataKind.DateTime;
      }
      else
      {
        switch (a)
        {
          case 1:
            kindValue = DataKind.Binary;
            break;
          case 2:
          case 7:
          case 8:
          case 10:
          case 11:
          case 12:
          case 15:
          case 21:
            kindValue = DataKind.Number;
            break;
          case 3:
            kindValue = DataKind.Boolean;
            break;
          case 5:
          case 6:
          case 17:
            kindValue = DataKind.DateTime;
            break;
          case 16:
            kindValue = DataKind.String;
            break;
          default:
            kindValue = DataKind.Unknown;
            break;
        }
      }
      return kindValue;
    }

    /// <summary>
    /// Text starting with a lowercase "0x" is read in base 16 and returned as a long. Other text is
    /// first read as a long, then returned as an int when it fits, so "-5" gives an int and
    /// "2147483648" a long. A null culture leaves the invariant number format in place, and parse
    /// failures throw to the caller.
    /// </summary>
    private static object ParseInteger(string a, System.Globalization.CultureInfo b)
    {
      object obj;
      if (a.StartsWith("0x"))
      {
        obj = (object) Convert.ToInt64(a, 16);
      }
      else
      {
        IFormatProvider format = (IFormatProvider) System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
        if (b != null)
          format = (IFormatProvider) b.NumberFormat;
        long num = Convert.ToInt64(a, format);
        obj = num < (long) int.MinValue || num > (long) int.MaxValue ? (object) num : (object) Convert.ToInt32(a, format);
      }
      return obj;
    }

    /// <summary>
    /// Uses the private constructor so that no type code or kind is re-derived; CopyValues fills
    /// every field.
    /// </summary>
    public object Clone()
    {
      MarkerStyle a = new MarkerStyle();
      a.CopyValues(this);
      object a1 = (object) a;
      return a1;
    }

    private void CopyValues(MarkerStyle a)
    {
      this.dbType = a.dbType;
      this.kind = a.kind;
      this.rawValue = a.rawValue;
      this.context = a.context;
      // The cached time value gets its own TimeValueBox built from timeValue.d(). The raw value,
      // context, format and culture are assigned by reference.
      this.timeValue = a.timeValue == null ? (TimeValueBox) null : new TimeValueBox(a.timeValue.d());
      this.format = a.format;
      this.culture = a.culture;
    }
  }

  /// <summary>
  /// Constant expression node holding an optional MarkerStyle value, a name, a flag and an alias.
  /// With no value, GetValue returns the NULL marker while HasValue reports false, and GetKind
  /// returns -99.
  /// </summary>
  internal sealed class BoolConstant : Expr
  {
    /// <summary>
    /// These are shared constants built on the shared MarkerStyle singletons, so GetNull, GetTrue
    /// and GetFalse return the same objects on every call.
    /// </summary>
    private static readonly BoolConstant NullConstant = new BoolConstant(MarkerStyle.GetNull());
    private static readonly BoolConstant TrueConstant = new BoolConstant(MarkerStyle.GetTrue());
    private static readonly BoolConstant FalseConstant = new BoolConstant(MarkerStyle.GetFalse());
    private MarkerStyle value;
    private readonly string name;
    private readonly bool flagged;
    private readonly string alias;

    /// <summary>
    /// Every constructor chains down to the four-argument one; the name, the flag (false) and the
    /// alias (null) are filled in where not supplied.
    /// </summary>
    public BoolConstant(DataKind b, string e)
      : this((string) null, new MarkerStyle(b, e))
    {
    }

    public BoolConstant(string b)
      : this(b, (MarkerStyle) null)
    {
    }

    public BoolConstant(MarkerStyle b)
      : this((string) null, b)
    {
    }

    public BoolConstant(string b, MarkerStyle e)
      : this(b, false, e)
    {
    }

    public BoolConstant(string b, bool e, MarkerStyle f)
      : this(b, e, f, (string) null)
    {
    }

    public BoolConstant(string b, bool e, MarkerStyle f, string g)
    {
      this.value = f;
      this.name = b;
      this.flagged = e;
      this.alias = g;
    }

    public bool IsFlagged()
    {
      bool o = this.flagged;
      return o;
    }

    /// <summary>
    /// Never returns null, because an unset value yields the shared NULL marker.
    /// </summary>
    public override MarkerStyle GetValue()
    {
      MarkerStyle b;
      if (this.value == null)
        b = MarkerStyle.GetNull();
      else
        b = this.value;
      return b;
    }

    public override bool HasValue()
    {
      bool b = this.value != null;
      return b;
    }

    /// <summary>
    /// True only for a non-null, non-empty name.
    /// </summary>
    public bool HasName()
    {
      bool b = this.name != null && !this.name.Equals("");
      return b;
    }

    public string GetName()
    {
      string b = this.name;
      return b;
    }

    public object GetRawValue()
    {
      object b;
      if (this.value != null)
        b = this.value.GetRaw();
      else
        b = (object) null;
      return b;
    }

    public string GetFormatted()
    {
      string b;
      if (this.value != null)
        b = this.value.Format((string) null);
      else
        b = (string) null;
      return b;
    }

    public int GetKind()
    {
      int b;
      if (this.value != null)
        b = this.value.GetKind();
      else
        b = -99;
      return b;
    }

    /// <summary>
    /// The format comes from StringUtil.AS, given the template's j() value and "@{0}". Its single
    /// argument is the name passed through LikeMatcher.F(name, 1), or an empty string when the name
    /// is null or empty. StringUtil.wn then combines the two.
    /// </summary>
    public string Render(ReplParamTemplate t)
    {
      string s = StringUtil.AS(t.j(), "@{0}");
      string str1 = "";
      if (this.name != null && this.name.Length > 0)
        str1 = LikeMatcher.F(this.name, 1);
      string format = s;
      string[] args = new string[1]{ str1 };
      string str2 = StringUtil.wn(format, args);
      return str2;
    }

    public void SetValue(MarkerStyle a)
    {
      this.value = a;
    }

    public override object Clone()
    {
      // The copy keeps the name, flagged and alias; CopyFrom gives it a cloned value.
      BoolConstant copy = new BoolConstant(this.name, this.flagged, (MarkerStyle) null, this.alias);
      copy.CopyFrom((Expr) this);
      object o = (object) copy;
      return o;
    }

    /// <summary>
    /// The returned constant has the new name, flag false and no alias; only the value is carried
    /// over, as a clone.
    /// </summary>
    public BoolConstant WithName(string b)
    {
      BoolConstant named = new BoolConstant(b, (MarkerStyle) null);
      named.CopyFrom((Expr) this);
      BoolConstant result = named;
      return result;
    }

    /// <summary>
    /// The value is replaced by a MarkerStyle.Clone copy, or by null when the source has none;
    /// name, flag and alias are left untouched. Passing an Expr that is not a BoolConstant throws
    /// InvalidCastException at the cast.
    /// </summary>
    protected override void CopyFrom(Expr b)
    {
      BoolConstant other = (BoolConstant) b;
      this.value = other.value == null ? (MarkerStyle) null : (MarkerStyle) other.value.Clone();
    }

    public static BoolConstant GetNull()
    {
      BoolConstant constant = BoolConstant.NullConstant;
      return constant;
    }

    public static BoolConstant GetTrue()
    {
      BoolConstant constant = BoolConstant.TrueConstant;
      return constant;
    }

    public static BoolConstant GetFalse()
    {
      BoolConstant constant = BoolConstant.FalseConstant;
      return constant;
    }
  }

  /// <summary>
  /// Stands for the star projection: it matches only "*" text, has no value, and reports the NULL
  /// marker as its value.
  /// </summary>
  internal sealed class ProjectionClause : ColumnExpression, mOr
  {
    public ProjectionClause()
      : base("*")
    {
    }

    public ProjectionClause(TableInfo a)
      : base(a, "*")
    {
    }

    public override bool Equals(string a)
    {
      // The StringUtil.wF check runs first, and then only an exact, case-sensitive "*" matches, so
      // "**" or " *" do not.
      bool flag = !StringUtil.wF(a) && a.Equals("*");
      return flag;
    }

    public override bool HasValue()
    {
      int num = 0;
      return num != 0;
    }

    public override MarkerStyle GetValue()
    {
      MarkerStyle nullValue = MarkerStyle.GetNull();
      return nullValue;
    }

    public override object Clone()
    {
      // Passes the inherited y to the table constructor, then lets CopyFrom copy the rest.
      ProjectionClause clause = new ProjectionClause(this.y);
      clause.CopyFrom((Expr) this);
      object obj = (object) clause;
      return obj;
    }
  }

  /// <summary>
  /// Database object that carries only a name. Accept does nothing, so visitors never see inside
  /// it.
  /// </summary>
  internal class NamedTable : DbObject
  {
    private string name;

    public NamedTable(string a, EmptyDialect b)
      : base(b)
    {
      this.name = a;
    }

    private NamedTable(EmptyDialect a)
      : base(a)
    {
    }

    public string GetName()
    {
      string a = this.name;
      return a;
    }

    public override void Accept(IVisitor a)
    {
    }

    /// <summary>
    /// Builds with a null dialect through the private constructor; base.CopyFrom copies the base
    /// state, and the name is copied last.
    /// </summary>
    public override object Clone()
    {
      NamedTable a1 = new NamedTable((EmptyDialect) null);
      a1.CopyFrom((DbObject) this);
      object a2 = (object) a1;
      return a2;
    }

    protected override void CopyFrom(DbObject a)
    {
      base.CopyFrom(a);
      NamedTable other = (NamedTable) a;
      this.name = other.name;
    }
  }

  /// <summary>
  /// Visitor that fills the given list with references chosen by the mapper. CanEliminate decides
  /// whether a reshaped copy of a reference is added at a step; CanRetain decides whether a nested
  /// statement is walked.
  /// </summary>
  internal sealed class TableCollector : IVisitor
  {
    private readonly NodeList<TableInfo> tables;
    private readonly IColumnMapper mapper;

    public TableCollector(NodeList<TableInfo> b, IColumnMapper d)
    {
      this.tables = b;
      this.mapper = d;
    }

    /// <summary>
    /// One of three branches handles the reference itself. IN() leads to the Subquery step and IV()
    /// to Derived. Otherwise IA() picks the Aliased or Table step, and each routine in the Iw()/Y()
    /// chain is then offered at the Table step. After that, a joined table from ID() is traversed
    /// recursively. Last, a foreign key definition is offered at the Hinted step unless it is null
    /// or StringUtil.wF is true for its name.
    /// </summary>
    public void Traverse(TableInfo b)
    {
      if (b.IN())
      {
        if (this.mapper.CanEliminate(b, CollectStep.Subquery))
          this.tables.Add(this.mapper.ReshapeReference(b, CollectStep.Subquery));
        if (this.mapper.CanRetain(b, CollectStep.Subquery))
        {
          ColumnSet a = b.L();
          // Nested tables go into a fresh list through a new collector with the same mapper, and Q
          // appends them afterwards, so the outer list is not touched during the nested walk.
          NodeList<TableInfo> nested = new NodeList<TableInfo>();
          TableCollector collector = new TableCollector(nested, this.mapper);
          try
          {
            a.Accept((IVisitor) collector);
          }
          catch (Exception ex)
          {
            // Any failure in the nested walk is rethrown as a CdcException tagged
            // "TableCollector", and the nested results are then not appended.
            throw new CdcException("TableCollector", StringUtil.jE(ex));
          }
          this.tables.Q(nested);
        }
      }
      else if (b.IV())
      {
        if (this.mapper.CanEliminate(b, CollectStep.Derived))
          this.tables.Add(this.mapper.ReshapeReference(b, CollectStep.Derived));
        if (this.mapper.CanRetain(b, CollectStep.Derived))
        {
          ColumnSet statement = b.H();
          NodeList<TableInfo> nestedTables = new NodeList<TableInfo>();
          TableCollector nestedCollector = new TableCollector(nestedTables, this.mapper);
          try
          {
            statement.Accept((IVisitor) nestedCollector);
          }
          catch (Exception ex)
          {
            throw new CdcException("TableCollector", StringUtil.jE(ex));
          }
          this.tables.Q(nestedTables);
        }
      }
      else
      {
        if (!b.IA() && this.mapper.CanEliminate(b, CollectStep.Table))
          this.tables.Add(this.mapper.ReshapeReference(b, CollectStep.Table));
        if (b.IA() && this.mapper.CanEliminate(b, CollectStep.Aliased))
          this.tables.Add(this.mapper.ReshapeReference(b, CollectStep.Aliased));
        for (RoutineDef routine = b.Iw(); routine != null; routine = routine.Y())
        {
          TableInfo table = routine.T();
          if (this.mapper.CanEliminate(table, CollectStep.Table))
            this.tables.Add(this.mapper.ReshapeReference(table, CollectStep.Table));
        }
      }
      if (b.ID())
      {
        ProjectionItem item = b.R();
        TableInfo joined = item.U();
        this.Traverse(joined);
      }
      ForeignKeyDefinition definition = b.II();
      if (definition == null || StringUtil.wF(definition.GetName()))
        return;
      // The referenced table is built from the definition's name alone via TableInfo.M, and it is
      // added only if the mapper allows the Hinted step.
      TableInfo referenced = TableInfo.M(definition.GetName());
      if (!this.mapper.CanEliminate(referenced, CollectStep.Hinted))
        return;
      this.tables.Add(this.mapper.ReshapeReference(referenced, CollectStep.Hinted));
    }

    public void Traverse(DbObject b)
    {
    }

    public void Traverse(Expression b)
    {
    }

    /// <summary>
    /// Unlike Traverse(TableInfo), a nested statement here is visited by this same collector, so
    /// its tables go straight into the current list. The mapper is asked with a temporary TableInfo
    /// that wraps the statement with a null second argument. Filters that are neither LiteralNode
    /// nor CastNode2 are ignored.
    /// </summary>
    public void Traverse(CaptureFilter b)
    {
      if (b is LiteralNode)
      {
        ColumnSet statement = ((LiteralNode) b).Value();
        if (!this.mapper.CanRetain(new TableInfo(statement, (string) null), CollectStep.Subquery))
          return;
        try
        {
          statement.Accept((IVisitor) this);
        }
        catch (Exception ex)
        {
          throw new CdcException("TableCollector", StringUtil.jE(ex));
        }
      }
      else
      {
        if (!(b is CastNode2) || !this.mapper.CanRetain(new TableInfo(((CastNode2) b).Column(), (string) null), CollectStep.Subquery))
          return;
        try
        {
          ((CastNode2) b).Column().Accept((IVisitor) this);
        }
        catch (Exception ex)
        {
          throw new CdcException("TableCollector", StringUtil.jE(ex));
        }
      }
    }

    /// <summary>
    /// Replaces each collected entry whose A() matches this reference's name, as compared by
    /// StringUtil.Ay, with a new TableInfo built from b.Source() and the old A() and C(). The scan
    /// runs backwards over the count taken at the start, and each replacement is appended at the
    /// end. So entries still to be checked keep their positions, and new entries are never
    /// re-examined: [x, y] with only x matching becomes [y, x'].
    /// </summary>
    public void Traverse(TableReference b)
    {
      string str = b.Name();
      int num1 = this.tables.fv();
      for (int index = num1 - 1; index >= 0; --index)
      {
        TableInfo table = this.tables.A(index);
        if (StringUtil.Ay(table.A(), str))
        {
          this.tables.RemoveAt(index);
          this.tables.Add(new TableInfo(b.Source(), table.A(), table.C()));
        }
      }
    }
  }

  /// <summary>
  /// Adds nothing to ConstraintDefinition; it only forwards both arguments to the base constructor.
  /// </summary>
  internal class TableCollectorScope : ConstraintDefinition
  {
    public TableCollectorScope(mvY a, NodeList<Expression> b)
      : base(a, b)
    {
    }
  }

  /// <summary>
  /// Holds a column and a source expression, both set once in the constructor and exposed
  /// read-only.
  /// </summary>
  internal sealed class CollectorPair
  {
    private readonly mYc column;
    private readonly Expr source;

    public CollectorPair(mYc a, Expr b)
    {
      this.column = a;
      this.source = b;
    }

    public mYc GetColumn()
    {
      mYc a = this.column;
      return a;
    }

    public Expr GetSource()
    {
      Expr a = this.source;
      return a;
    }
  }

  /// <summary>
  /// One step in a chain of normalizers. Run performs this step's Handle, then passes the same
  /// object and connection source to the parent, so a chain entered at a leaf runs the leaf first
  /// and the root last.
  /// </summary>
  internal abstract class ChainedCollector : INormalizer
  {
    protected internal readonly ChainedCollector parent;
    protected internal readonly IList<Exception> errors;

    public abstract void Handle(DbObject p0, IConnectionSource p1);

    protected internal ChainedCollector(ChainedCollector a, IList<Exception> b)
    {
      this.parent = a;
      this.errors = b;
    }

    /// <summary>
    /// Exceptions from Handle are not rethrown; they are appended to errors when that list exists.
    /// The parent then runs in finally unless Normalizer.V returns true for the caught exception,
    /// which is null when Handle succeeded.
    /// </summary>
    public void Run(DbObject a, IConnectionSource b)
    {
      Exception eExcept = (Exception) null;
      try
      {
        this.Handle(a, b);
      }
      catch(Exception eRoachTicket)
      {
        eExcept = eRoachTicket;
        if (this.errors != null)
          this.errors.Add(eRoachTicket);
      }
      finally
      {
        if (this.parent != null && !Normalizer.V(eExcept))
          this.parent.Run(a, b);
      }
    }
  }
}
