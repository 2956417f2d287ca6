namespace ljo230d {

  /// Represents a column or value within a SQL expression or statement.
  /// The column name is held as up to three name parts, the last one being the name itself.
  public sealed class Col : CEr, CEG {
    /// <summary>
    /// Marker stored as the name of a column that carries a literal value; el() compares the name
    /// against it, so any real column with this exact name would also read as a literal.
    /// </summary>
    private static readonly string CAST_VALUE = "____";
    private readonly string[] _qualifiedName;
    private readonly string _firstQualifier; // first part of the qualified name
    private readonly string _secondQualifier; // second part of the qualified name
    private readonly string _name; // last part of the qualified name
    private readonly string _alias; // the alias of the column
    private readonly Ctz _asType;
    private readonly Col _innerColumn;
    private readonly CoN _nestedQuery;
    private readonly CoP _remap;
    private readonly CtP _aggregateFunction;
    private readonly CxK _mathExpression;

    private Cov _visitor;

    /// <summary>
    /// The remap's name serves as both the column name and its alias.
    /// </summary>
    public Col(CoP remap) : this(null, null, remap.F(), remap.F(), null, null, null, remap, null, null) { }

    /// Constructs an unqualified column whose alias is its name.
    public Col(string column_name) : this(null, null, column_name, column_name, null, null, null, null, null, null) { }

    /// Constructs an unqualified column with an alias.
    public Col(string column_name, string alias_name) : this(null, null, column_name, alias_name, null, null, null, null, null, null) { }

    /// Constructs a qualified column whose alias is its name.
    public Col(string first_qualifier, string second_qualifier, string column_name) : this(first_qualifier, second_qualifier, column_name, column_name, null, null, null, null, null, null) { }

    /// Constructs a qualified column with an alias.
    public Col(string first_qualifier, string second_qualifier, string column_name, string alias_name) : this(first_qualifier, second_qualifier, column_name, alias_name, null, null, null, null, null, null) { }

    /// Nested select with a column name and an alias.
    public Col(CoN statement, string column_name, string alias_name) : this(null, null, column_name, alias_name, null, null, statement, null, null, null) { }

    /// Nested select with an alias.
    public Col(CoN statement, string alias_name) : this(null, null, "NESTED_QUERY", alias_name, null, null, statement, null, null, null) { }

    /// Qualified column with a type.
    public Col(string first_qualifier, string second_qualifier, string column_name, string alias_name, Ctz type) : this(first_qualifier, second_qualifier, column_name, alias_name, type, null, null, null, null, null) { }

    /// Nested join.
    public Col(string alias_name, Col inner) : this(null, null, "NESTED_JOIN", alias_name, null, inner, null, null, null, null) { }

    /// Qualified column over an inner column.
    public Col(string first_qualifier, string second_qualifier, string column_name, string alias_name, Col inner) : this(first_qualifier, second_qualifier, column_name, alias_name, null, inner, null, null, null, null) { }

    /// <summary>
    /// Same as the full constructor with no aggregate function and no math expression.
    /// </summary>
    public Col(string first_qualifier, string second_qualifier, string column_name, string alias_name, Ctz type, Col inner, CoN nested_query, CoP remap) : this(first_qualifier, second_qualifier, column_name, alias_name, type, inner, nested_query, remap, null, null) { }

    /// <summary>
    /// The three name parts are packed into a new array, so the name always sits at index 2.
    /// </summary>
    public Col(string first_qualifier, string second_qualifier, string column_name, string alias_name, Ctz type, Col inner, CoN nested_query, CoP remap, CtP aggregate_function, CxK expression) : this(new string[] { first_qualifier, second_qualifier, column_name }, column_name, alias_name, type, inner, nested_query, remap, aggregate_function, expression) { }

    /// All other constructors delegate here.
    public Col(string[] qualifiedName, string name, string alias, Ctz type, Col inner, CoN nested_query, CoP remap, CtP aggregate_function, CxK expression) {
      _qualifiedName = qualifiedName;
      // Overwrites index 2 with the name, so a caller's array is changed in place and must hold at
      // least three slots.
      _qualifiedName[2] = name;
      _firstQualifier = qualifiedName[0];
      _secondQualifier = qualifiedName[1];
      _name = name;
      _alias = alias;
      _asType = type;
      _innerColumn = inner;
      _nestedQuery = nested_query;
      _remap = remap;
      _aggregateFunction = aggregate_function;
      _mathExpression = expression;
    }

    /// <summary>
    /// Builds a literal-value column: the marker becomes the name and the value is kept as the
    /// alias.
    /// </summary>
    public static Col P(string v) {
      Col c = new Col(CAST_VALUE, v);
      return c;
    }

    public object WO() {
      // The name array, remap, aggregate function and expression are shared with the copy; only
      // the type, inner column and nested query are copied through WO().
      Col col = new Col(_qualifiedName, _name, _alias, _asType == null ? null : (Ctz)_asType.WO(),
                        _innerColumn == null ? null : (Col)_innerColumn.WO(), _nestedQuery == null ? null : (CoN)_nestedQuery.WO(),
                        _remap, _aggregateFunction, _mathExpression);
      // The copy keeps the same visitor reference as this column.
      col._visitor = _visitor;
      object obj = col;
      return obj;
    }

    /// Returns the first part of the qualified name, or <code>null</code>.
    public string e() {
      string t = _firstQualifier;
      return t;
    }

    /// Returns the second part of the qualified name, or <code>null</code>.
    public string g() {
      string c = _secondQualifier;
      return c;
    }

    /// Returns the name of the column.
    public string U() {
      string a = _name;
      return a;
    }

    /// Returns the alias of the column.
    public string J() {
      string n = _alias;
      return n;
    }

    public Ctz o() {
      Ctz type = _asType;
      return type;
    }

    /// Returns the inner column this column is defined over.
    public Col N() {
      Col col = _innerColumn;
      return col;
    }

    /// Returns the nested query of this column.
    public CoN B() {
      CoN coN = _nestedQuery;
      return coN;
    }

    /// Returns the remapping of a column name.
    public CoP i() {
      CoP coP = _remap;
      return coP;
    }

    /// Returns the name parts joined with ".".
    public string d() {
      string qualifiedColumnName = this.K('\0');
      return qualifiedColumnName;
    }

    /// Returns the name parts joined with ".", each enclosed in the given character.
    public string K(char c) {
      string t = U(c, c);
      return t;
    }

    /// Returns the name parts joined with ".", each enclosed in the given characters.
    public string U(char cStart, char cEnd) {
      string cn;
      // An unqualified column is quoted as its name alone, without walking the name parts.
      bool qualified = _firstQualifier != null || _secondQualifier != null;
      if (!qualified) {
        cn = this.QuoteName(cStart, cEnd);
      } else {
        Car<string> parts = new Car<string>();
        for (int index = 0; index < _qualifiedName.Length; index++) {
          // Name parts for which vE.qq is true are left out, so no empty segment or doubled dot is
          // produced.
          if (vE.qq(_qualifiedName[index])) {
            continue;
          }
          Imm part = new Imm();
          // A '\0' delimiter means no quoting on that side.
          if (cStart != '\0') {
            part.OG(cStart);
          }
          part.OG(_qualifiedName[index]);
          if (cEnd != '\0') {
            part.OG(cEnd);
          }
          // Indexes 0 to 2 are appended in order; any part past the third goes through parts.N
          // with the index shifted down by three.
          if (index < 3) {
            parts.Add(part.ToString());
          } else {
            parts.N(index - 3, part.ToString());
          }
        }
        cn = vE.UN(".", parts);
      }
      return cn;
    }

    private string QuoteName(char cStart, char cEnd) {
      string r;
      r = cStart != '\0' ? string.Concat(cStart, _name, cEnd) : _name;
      return r;
    }

    /// Returns the name of the column, or its alias where the name is not usable.
    public string H() {
      string c;
      c = this.U();
      // Falls back to the alias only when CBW.w rejects the name and an alias exists; otherwise
      // the name is returned even when rejected.
      if (!CBW.w(c)) {
        if (_alias != null) {
          c = _alias;
        }
      }
      return c;
    }

    /// Returns the qualified column name parts.
    public string[] c() {
      string[] arr = _qualifiedName;
      return arr;
    }

    /// Returns the innermost column behind inner columns and nested queries.
    public Col T() {
      // Inner columns are followed before nested queries; a nested query that gives no column
      // leaves this column as the result.
      Col col;
      if (_innerColumn != null) {
        col = _innerColumn.T();
      } else {
        col = this;
        if (_nestedQuery != null) {
          Col queryColumn = _nestedQuery.Wn();
          if (queryColumn != null) {
            col = queryColumn.T();
          }
        }
      }
      return col;
    }

    /// <summary>
    /// Returns the name of the innermost column along the inner-column chain only, without looking
    /// into nested queries.
    /// </summary>
    public string P() {
      string s;
      if (_innerColumn != null) {
        s = _innerColumn.P();
      } else {
        s = this.U();
      }
      return s;
    }

    public CtP ek() {
      CtP p = _aggregateFunction;
      return p;
    }

    /// Returns the math expression for this column.
    public CxK ee() {
      CxK d = _mathExpression;
      return d;
    }

    public void kp(CED p) {
      p.kC(this);
    }

    /// Returns whether this column is defined by a nested query.
    public bool ey() {
      bool ne;
      ne = _nestedQuery != null;
      return ne;
    }

    /// Returns whether this column is defined over an inner column.
    public bool eg() {
      bool b;
      b = _innerColumn != null;
      return b;
    }

    /// Returns whether this column has a remapping.
    public bool eU() {
      bool b;
      b = _remap != null;
      return b;
    }

    /// Returns whether this column has no nested query, no inner column and no type.
    public bool eJ() {
      bool ip;
      ip = !this.ey() && !this.eg() && !this.eo();
      return ip;
    }

    /// Returns whether this column holds a literal value.
    public bool el() {
      bool ip;
      ip = vE.pF(this._name, Col.CAST_VALUE);
      return ip;
    }

    /// Returns whether this column has a type.
    public bool eo() {
      bool ip;
      ip = this.o() != null;
      return ip;
    }

    /// Returns whether this column has an aggregate function.
    public bool eX() {
      bool b;
      b = _aggregateFunction != null;
      return b;
    }

    /// Returns whether the alias differs from the column name.
    public bool eR() {
      bool b;
      // A missing name with an alias present also counts as differing; the comparison is
      // case-sensitive.
      b = this.U() == null && this.J() != null;
      b = b || (this.U() != null && this.J() != null && !this.U().Equals(this.J()));
      return b;
    }
  }
}
