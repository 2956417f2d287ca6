using System;
using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>INSERT statement parsed representation.</summary>
internal class InsertStatement : EnZ {
/// <summary>
/// Parses INSERT INTO table [(columns)] followed by one of four sources: DEFAULT VALUES, a SELECT,
/// an EXEC, or one or more parenthesized VALUES rows. source holds the SELECT or EXEC part.
/// </summary>
protected EnZ source;
  private EIT<EIJ> columns;
  private EIq rowSource;
  private ERS values;
  protected string keyword = "INSERT";
  private bool defaultValues = false;
  private EIT<EID[]> valueRows = new EIT<EID[]>();
  public InsertStatement(cIP context) : base(context) {
  }
  /// <summary>Accepts visitor.</summary>
  public override void vn(Enw visitor) {
    visitor.vu(this);
    if (columns != null) {
      foreach (EIJ field in columns)
      {
        field.vn(visitor);
      }
    }
    // The target table epi is visited last, after the listed columns.
    visitor.vu(epi);
  }
  /// <summary>Gets 'insert into' fields.</summary>
  public override EIT<EIJ> Xz() {
    EIT<EIJ> result;
    if (columns != null) {
      result = columns;
    } else {
      // Without an explicit column list, the base list is returned instead.
      result = base.Xz();
    }
    return result;
  }
  /// <summary>Sets list of output columns for SELECT statement source.</summary>
  public override void vy(EIT<EIJ> fields) {
    columns = fields;
  }
  /// <summary>Sets literal value columns for VALUES source.</summary>
  public void B(EIT<EID[]> rows) {
    valueRows = rows;
  }
  /// <summary>Gets literal value columns for VALUES source.</summary>
  public EIT<EID[]> O() {
    // With no parsed rows but a column list, one row is built from each column's PI() and stored.
    // Later calls return that same row. Three columns give one row of three values.
    if (valueRows.M() == 0 && columns != null) {
      EID[] row = new EID[columns.M()];
      for (int index = 0; index < row.Length; index++) {
        row[index] = columns.w(index).PI();
      }
      valueRows.Add(row);
    }
    return valueRows;
  }
  /// <summary>Gets keyword that initiates a statement ('INSERT').</summary>
  public string M() {
      return keyword;
  }
  /// <summary>Gets 'values' part of statement.</summary>
  public ERS L() {
      return this.values;
  }
  /// <summary>Creates a new statement out of SQL tokens.</summary>
  public InsertStatement(Eqb tokens,cIP context): base(context) {
    tokens.B();
    Q(tokens);
    EqE next = tokens.i();
    if (next.V("DEFAULT")) {
      tokens.B();
      tokens.f("VALUES");
      this.defaultValues = true;
    } else {
      if (next.Equals(EqE.T)) {
        tokens.M(EqE.T.p);
        columns = Emw.s(tokens,this);
        tokens.M(EqE.K.p);
      } else {
        columns = new EIT<EIJ>();
      }
      EqE sourceToken = tokens.i();
      if (sourceToken.V("SELECT")) {
        source = Emw.gg(tokens,context);
        // The count check is skipped when no column list was given or when the source's c() is
        // true. For example, (a, b) with a three-column SELECT fails here.
        if (columns.M() > 0 && source.Xz().M() != columns.M() && !(((ERR)(object)source).c())) {
          throw tokens.Y(EVb.e("SQL column count does not match."));
        }
      } else if (sourceToken.V("EXEC")) {
        source = new EoP(tokens,context);
      } else {
          this.values = Emw.Q(tokens, this);
          if (!tokens.B().V("VALUES")) {
            throw tokens.Y(EVb.e("Expected 'VALUES'. Found: {0}",tokens.Q()));
          }
          // Rows are separated by commas; parsing stops at the first row not followed by one.
          while(true) {
            EDh<EID> row = new EDh<EID>();
            ParseValueRow(tokens,row);
            valueRows.Add(row.R(typeof(EID)));
            EqE separator = tokens.i();
            if (separator.V(",")) {
              tokens.B();
              continue;
            }
            break;
          }
          Emw.R(this,tokens);
        }
      }
    }
  /// <summary>Gets row source SELECT statement or INPROC module.</summary>
  public override EIq Pk() {
      return this.rowSource;
  }
  /// <summary>Sets row source SELECT statement or INPROC module.</summary>
  public override void vq(EIq value) {
      this.rowSource = value;
  }
  /// <summary>Sets the row source, or combines it with the existing one.</summary>
  public override void vo(EIq value) {
      if (this.rowSource == null) {
        this.rowSource = value;
      }
      else {
        // A second condition is joined to the existing one with AND rather than replacing it.
        this.rowSource = new EIl(this.rowSource,Eou.And,value);
      }
  }
  /// <summary>Creates a deep copy of the statement.</summary>
  public override object XS() {
    // Copies get a null context; vI fills in every other member.
    InsertStatement copy = new InsertStatement(((cIP)(null)));
    copy.vI(this);
    return copy;
  }
  /// <summary>Sets variant independent members of the statement.</summary>
  protected override void vI(EnZ other) {
    base.vI(other);
    InsertStatement original = (InsertStatement)(other);
    keyword = original.keyword;
    source = ((original.source == null) ? ((EnZ)(null)) : ((ERR)(original.source.XS())));
    columns = ((original.columns == null) ? null : ((EIT<EIJ>)(original.columns.XS())));
    valueRows = ((original.valueRows == null) ? null : ((EIT<EID[]>)(original.valueRows.XS())));
    defaultValues = original.defaultValues;
    this.rowSource = ((original.rowSource == null) ? ((EIq)(null)) : ((EIq)(original.rowSource.XS())));
    this.values = ((original.values == null) ? ((ERS)(null)) : ((ERS)(original.values.XS())));
  }
  /// <summary>Parses 'INSERT INTO' clause.</summary>
  public virtual void Q(Eqb tokens) {
    tokens.M("INTO");
    ERZ table = Emw.j(tokens, epf);
    if (cwn.sH(table.x())) {
      throw tokens.Y(EVb.e("Expected table name but statement ended prematurely."));
    }
    eph = table.x();
    // The table name fills both the name slot and the alias slot.
    epi = new ERZ(table.e(), table.V(), eph, eph);
  }
  /// <summary>Parses literal value columns.</summary>
  private void ParseValueRow(Eqb tokens, EDh<EID> row) {
    if(!tokens.B().V("(")) {
      throw tokens.Y(EVb.e("Expected '('. Found: {0}",tokens.Q()));
    }
    int index = 0;
    while(true) {
      // With a column list, the number of values must equal the number of columns. Too many fails
      // here, too few after the closing parenthesis. Without a column list any count is accepted.
      if (columns.M() > 0 && index >= columns.M()) {
        throw tokens.Y(EVb.e("VALUES clause does not match with columns list."));
      }
      EID value = Emw.U(tokens,this);
      if (value == null) {
        throw tokens.Y(EVb.e("Expected value but statement ended prematurely."));
      }
      // An Eow given as a value is turned into a string literal of its K() text.
      if (((object)(value))is Eow) {
        value = new EqJ(Eqn.String, ((Eow)((object)(value))).K());
      }
      row.Add(value);
      if (columns.M() > 0) {
        // Each listed column must be an Eow. It is replaced by one carrying the parsed value, so
        // the column list is changed in place.
        Eow column = (Eow)(object)columns.w(index);
        column = new Eow(column.K(),value);
        columns.K(index,(EIJ)(column));
      }
      index++;
      if (tokens.i().V(",")) {
        tokens.B();
      }
      else {
        break;
      }
    }
    tokens.M(EqE.K.p);
    if (columns.M() > 0 && index < columns.M()) {
      throw tokens.Y(EVb.e("VALUES clause does not match with columns list."));
    }
  }
  /// <summary>Gets source SELECT statement or EXEC module (when exists), <code>null</code> otherwise.</summary>
  public ERR e() {
      return (ERR)((object)(source));
  }
  /// <summary>Sets source SELECT statement or EXEC module (when exists), <code>null</code> otherwise.</summary>
  public void a(ERR value) {
      source = value;
  }
  /// <summary>Gets a flag indicating whether source of rows is a DEFAULT VALUES list.</summary>
  public bool p() {
      return defaultValues;
  }
}
}
