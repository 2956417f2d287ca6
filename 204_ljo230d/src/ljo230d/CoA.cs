/*
 * Parses and holds an UPDATE statement. After the target table, it takes one of two forms: a
 * parenthesized column list matched position by position against a subselect, or comma-separated
 * assignments with an optional FROM list and a WHERE clause. WO clones by creating an empty
 * instance and letting kl deep-copy each member.
 */
namespace ljo230d {
  /// Represents an UPDATE statement.
  public class Coa : CQS {
    private CoN _selectStatement = null;
    private CQa<CQx> _columns = null;
    private CQz _where = null;
    private Cxx _setClause = null;
    private CQa<Col> _fromTables = new CQa<Col>();

    public Coa(EF ctx) : base(ctx) { }

    public Cxx P() {
      Cxx d;
      d = _setClause;
      return d;
    }

    public Coa(CoG parser, EF ctx) : base(ctx) {
      parser.F();
      ParseTable(parser);
      CoJ v;
      v = parser.x();
      if (v.K("SET")) {
        parser.F();
        v = parser.x();
      }
      if (v.K("(")) {
        parser.F();
        _columns = CBW.N(parser, (CQS)this);
        parser.U(CoJ.H.m);
        if (parser.x().K("=")) {
          parser.F();
        }
        if (CBW.d(parser)) {
          _selectStatement = CBW.UX(parser, ctx);
          // The counts must match: targets (a, b) against a one-column subselect give 1 != 2, and
          // parsing fails.
          if (_selectStatement.WD().B() != _columns.B()) {
            throw parser.o(CWK.P("SQL column count does not match.", new object[0]));
          }
          for (int index = 0; index < _columns.B(); index++) {
            // Targets pair with subselect columns by position, so a '*' on either side at any
            // index rejects the statement.
            if (_columns.Q(index).L().Equals("*") || _selectStatement.WD().Q(index).L().Equals("*")) {
              throw CWK.P("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
            }
          }
        }
      } else {
        ParseAssignments(parser);
        _setClause = CBW.F(parser, (CQS)this);
        v = parser.x();
        if (v.K("FROM")) {
          parser.F();
          CoI fromClause;
          fromClause = new CoI(null);
          CBW.VV(ctx, fromClause, parser);
          _fromTables = fromClause.o();
        }
        // Only the assignment form reads a WHERE clause here; the parenthesized form leaves _where
        // null until kt or kR sets it.
        _where = CBW.Up(parser, this);
        CBW.H(this, parser);
      }
    }

    /// <summary>
    /// Visits the statement, the target cln, each target column in order, then _where; the finally
    /// block disposes the enumerator even when a visit throws.
    /// </summary>
    public override void kp(CED visitor) {
      visitor.kC((CQS)this);
      visitor.kC(cln);
      CQE<CQx> itemDeparseValueIterator;
      itemDeparseValueIterator = _columns.K();
      try {
        while (itemDeparseValueIterator.MoveNext()) {
          CQx column;
          column = itemDeparseValueIterator.Current;
          visitor.kC(column);
        }
      }
      finally {
        if (itemDeparseValueIterator != null) {
          ((System.IDisposable)itemDeparseValueIterator).Dispose();
        }
      }
      visitor.kC(_where);
    }

    public override CQa<CQx> WD() {
      CQa<CQx> r;
      if (_columns != null) {
        r = _columns;
      } else {
        r = base.WD();
      }
      return r;
    }

    public override void kE(CQa<CQx> columns) {
      _columns = columns;
    }

    public override CQz Wb() {
      CQz where;
      where = _where;
      return where;
    }

    public override void kt(CQz where) {
      _where = where;
    }

    /// <summary>
    /// With no WHERE, the condition becomes the WHERE; otherwise an existing a = 1 and a new b = 2
    /// become a CtN of the old one, Cxm.AND and the new one.
    /// </summary>
    public override void kR(CQz where) {
      if (_where == null) {
        _where = where;
      } else {
        _where = new CtN(_where, Cxm.AND, where);
      }
    }

    public CoN K() {
      CoN s;
      s = _selectStatement;
      return s;
    }

    public CQa<Col> e() {
      CQa<Col> tables;
      tables = _fromTables;
      return tables;
    }

    public override object WO() {
      Coa ItemCloneUpdateExpression;
      object col;
      ItemCloneUpdateExpression = new Coa((EF)null);
      ItemCloneUpdateExpression.kl(this);
      col = ItemCloneUpdateExpression;
      return col;
    }

    protected override void kl(CQS source) {
      base.kl(source);
      Coa myc;
      myc = (Coa)source;
      this._selectStatement = myc._selectStatement == null ? null : (CoN)myc._selectStatement.WO();
      this._columns = myc._columns == null ? null : (CQa<CQx>)myc._columns.WO();
      this._where = myc._where == null ? null : (CQz)myc._where.WO();
      this._fromTables = (CQa<Col>)myc._fromTables.WO();
      this._setClause = myc._setClause == null ? null : (Cxx)myc._setClause.WO();
    }

    /// <summary>
    /// Throws when vE.qq holds for the table name. Otherwise it stores the name in clm and builds
    /// cln with the table's two qualifiers, using the name as both column name and alias.
    /// </summary>
    private void ParseTable(CoG parser) {
      Col table;
      table = CBW.Ut(parser, clk);
      if (vE.qq(table.U())) {
        throw parser.o(CWK.P("Expected table name but statement ended prematurely.", new object[0]));
      }
      clm = table.U();
      cln = new Col(table.e(), table.g(), clm, clm);
    }

    /// <summary>
    /// Reads assignments until the token after one is not a comma. Each becomes a new Ctt built
    /// from its P() part's Xf() and L() plus its own K(); the casts throw InvalidCastException if
    /// other types come back.
    /// </summary>
    private void ParseAssignments(CoG parser) {
      _columns = new CQa<CQx>();
      while (true) {
        Ctu headRewriteThisAssignParts;
        headRewriteThisAssignParts = (Ctu)CBW.a(parser, (CQS)this);
        Ctt tail;
        tail = (Ctt)headRewriteThisAssignParts.P();
        Ctt rebaseNestedColumn;
        rebaseNestedColumn = new Ctt(tail.Xf(), tail.L(), headRewriteThisAssignParts.K());
        _columns.Add(rebaseNestedColumn);
        CoJ next;
        next = parser.x();
        if (!next.K(",")) {
          break;
        }
        parser.F();
      }
    }
  }
}
