/*
 * Parses MERGE INTO target USING source ON condition, each table with an optional AS alias, then a
 * series of WHEN MATCHED THEN DELETE or UPDATE SET branches and WHEN NOT MATCHED THEN INSERT (...)
 * VALUES (...) branches, kept in order as MergeAction objects. The target fills the inherited epi
 * and eph fields and the source fills sourceTable; vl resolves table references against both. vI
 * rebuilds each action according to its ERK kind.
 */
using System;
using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>MERGE statement parsed representation.</summary>
internal class MergeStatement : EnZ {
  private ERZ sourceTable;
  private EIq condition;
  private EIT<MergeAction> actions = new EIT<MergeAction>();
  public MergeStatement(cIP context): base(context) {
  }

  /// <summary>Creates a new statement out of SQL tokens.</summary>
  public MergeStatement(Eqb tokens,cIP context): base(context) {
    if (tokens.p()) {
      throw tokens.Y(EVb.e("Empty statement."));
    }
    tokens.B();
    tokens.M("INTO");
    ERZ target = Emw.j(tokens,epf);
    eph = target.x();
    // Without AS the alias defaults to the table name, so epi gets both a name and an alias.
    epi = new ERZ(target.e(),target.V(),target.x(),ParseAlias(tokens,target.x()));
    if (cwn.sH(epi.x())) {
      throw tokens.Y(EVb.e("Expected table name but statement ended prematurely."));
    }
    tokens.M("USING");
    ERZ source = Emw.j(tokens,epf);
    sourceTable = new ERZ(source.e(),source.V(),source.x(),ParseAlias(tokens,source.x()));
    if (cwn.sH(sourceTable.x())) {
      throw tokens.Y(EVb.e("Expected table name but statement ended prematurely."));
    }
    tokens.M("ON");
    condition = ParseCondition(tokens,this);
    ParseActions(tokens);
  }

  public void j(EIT<MergeAction> value) {
      this.actions = value;
  }

  /// <summary>Gets source (<code>USING</code>) table name.</summary>
  public ERZ V() {
      return sourceTable;
  }

  /// <summary>Gets join conditions.</summary>
  public EIq R() {
      return condition;
  }

  public EIT<MergeAction> Y() {
      return this.actions;
  }

  /// <summary>Accepts visitor.</summary>
  public override void vn(Enw visitor) {
    // Only the two tables, the ON condition and the fields of UPDATE and INSERT actions are
    // visited; the visitor is never handed the statement itself.
    sourceTable.vn(visitor);
    condition.vn(visitor);
	EIT<EIJ> fields;
    foreach (MergeAction action in this.actions) {
	 fields = null;
      if (((object)(action))is MergeUpdateAction) {
        fields = ((MergeUpdateAction)((object)(action))).O();
      }
      else {
        if (((object)(action))is MergeInsertAction) {
          fields = ((MergeInsertAction)((object)(action))).p();
        }
      }
      if (fields != null) {
        foreach (EIJ field in fields)
        {
          field.vn(visitor);
        }
      }
    }
  }
  /// <summary>Creates a deep copy of the statement.</summary>
  public override object XS() {
    MergeStatement copy = new MergeStatement(((cIP)(null)));
    copy.vI(this);
    object result = copy;
    return result;
  }
  /// <summary>Sets variant independent members of the statement.</summary>
  protected override void vI(EnZ other) {
    base.vI(other);
    MergeStatement original = (MergeStatement)(other);
    // Both are cloned without null checks, so the original must have them set.
    sourceTable = ((ERZ)(original.sourceTable.XS()));
    condition = ((EIq)(original.condition.XS()));
    // Actions are appended to the copy's own list, created empty by its field initialiser, with
    // each column or assignment list deep-copied.
    foreach (MergeAction action in original.actions) {
	 MergeAction copy = null;
      if (action.V() == ERK.Update) {
        EIT<EIJ> assignments = ((MergeUpdateAction)((object)(action))).O();
        copy = new MergeUpdateAction(((EIT<EIJ>)(assignments.XS())));
      }
      else {
        if (action.V() == ERK.Insert) {
          EIT<EIJ> columns = ((MergeInsertAction)((object)(action))).p();
          copy = new MergeInsertAction(((EIT<EIJ>)(columns.XS())));
        }
        else {
          if (action.V() == ERK.Delete) {
            copy = new MergeDeleteAction();
          }
        }
      }
      this.actions.Add(copy);
    }
  }
  public override ERZ vl(string name) {
    ERZ source = this.V();
    ERZ target = this.XG();
    // i() of the source, then of the target, is tried before x() of either, so any i() match
    // outranks an x() match and the source wins ties; other names fall through to the base lookup.
    if (cwn.@is(source.i(),name)) {
      return source;
    }
    if (cwn.@is(target.i(),name)) {
      return target;
    }
    if (cwn.@is(source.x(),name)) {
      return source;
    }
    if (cwn.@is(target.x(),name)) {
      return target;
    }
    return base.vl(name);
  }
  /// <summary>Parses WHEN ... THEN actions.</summary>
  private void ParseActions(Eqb tokens) {
    // Each pass must add one action or throw a syntax error.
    while(!tokens.i().j()) {
      if (IsWhenMatched(tokens)) {
        // These three calls pass the words IsWhenMatched just compared, WHEN MATCHED THEN, so the
        // verb comes next.
        tokens.B();
        tokens.B();
        tokens.B();
        EqE verb = tokens.B();
        if (verb.V("DELETE")) {
          this.actions.Add(new MergeDeleteAction());
        } else if (verb.V("UPDATE")) {
          tokens.M("SET");
          EIT<EIJ> assignments = ParseAssignments(tokens,this);
          this.actions.Add(new MergeUpdateAction(assignments));
        } else {
          throw tokens.Y(EVb.e("Syntax error near [{0}]",tokens.f()));
        }
      } else if (IsWhenNotMatched(tokens)) {
          tokens.B();
          tokens.B();
          tokens.B();
          tokens.B();
          tokens.M("INSERT");
          tokens.M("(");
	// ParseValues writes the parsed values into these column entries in place, so the action keeps
	// names and values together.
	EIT<EIJ> columns = Emw.s(tokens,this);
          tokens.M(")");
          tokens.M("VALUES");
          tokens.M("(");
	  ParseValues(tokens, columns, this);
          tokens.M(")");
         this.actions.Add(new MergeInsertAction(columns));
      } else {
          throw tokens.Y(EVb.e("Syntax error near [{0}]",tokens.f()));
      }
    }
  }
  /// <summary>Parses optional AS alias of a table.</summary>
    private static string ParseAlias(Eqb tokens,string tableName) {
      string alias;
    // Only the AS form is recognised: 'Orders AS o' gives 'o', plain 'Orders' gives 'Orders'.
    if (tokens.i().V("AS")) {
      tokens.B();
      alias = tokens.B().p;
    }
    else {
      alias = tableName;
    }
    return alias;
  }
  /// <summary>Parses conditional expression.</summary>
    private static EIq ParseCondition(Eqb tokens,EnZ statement) {
      EID expression = Emw.U(tokens,statement);
    // A false Boolean literal becomes an Enc.False EIu with no operands and a true one is kept;
    // any other expression that is not an EIq is wrapped in an Enc.Is EIu.
    if (((object)(expression))is EqJ && expression.Pl().V() == Eqn.Boolean) {
      if (!expression.Pl().R(true)) {
        expression = new EIu(((EID)(null)),Enc.False,((EID)(null)));
      }
    }
    else {
      if (!(((object)(expression))is EIq)) {
        expression = new EIu(expression,Enc.Is,"PREDICT TRUE",(EID)(new EqJ(EqD.i())));
      }
    }
    EIq result = ((EIq)((object)(expression)));
    return result;
  }
  /// <summary>Parses SET col=expr, ....</summary>
    private static EIT<EIJ> ParseAssignments(Eqb tokens,EnZ statement) {
      EIT<EIJ> assignments = new EIT<EIJ>();
    while(true) {
	 EqE start = tokens.i();
	 EID expression = Emw.U(tokens,statement);
        // Each item is parsed as one expression, so 'Qty = Qty + 1' must come back as an EIu with
        // a column on the left and the Equal operator; 'Qty > 1' fails the second check.
        if (!(((object)(expression))is EIu) || !(((object)(((EIu)((object)(expression))).e()))is Eow)) {
          throw tokens.Y(EVb.e("Expected a column name or ','. Found '{0}' instead.",start.p));
        }
        if (((EIu)((object)(expression))).j() != Enc.Equal) {
          throw tokens.Y(EVb.e("Expected '=' but found '{0}'.",((EIu)((object)(expression))).M()));
        }
	 Eow column = ((Eow)((object)(((EIu)((object)(expression))).e())));
	 EID value = ((EIu)((object)(expression))).s();
        // The new Eow keeps the column's PC() and K() and takes the right-hand side s() as its
        // value.
        assignments.Add(new Eow(column.PC(),column.K(),value));
	 EqE separator = tokens.i();
        if (separator.V(",")) {
          tokens.B();
          continue;
        }
        break;
    }
    return assignments;
  }
  /// <summary>Parses '(v1,v2....vn)'.</summary>
    private static void ParseValues(Eqb tokens,EIT<EIJ> columns,EnZ statement) {
      int index=0;
    while(true) {
      // Checked before each value: an empty column list fails at once and a surplus value fails
      // where it appears, so columns (a,b) with values (1,2,3) throw at index 2; fewer values
      // leave trailing entries as they were.
      if (index >= columns.M()) {
        throw tokens.Y(EVb.e("VALUES clause does not match with columns list."));
      }
	 EID value = Emw.U(tokens,statement);
      if (value == null) {
        throw tokens.Y(EVb.e("Expected value but statement ended prematurely."));
      }
      if (columns.M() > 0) {
	 Eow column = (Eow)(object)columns.w(index);
        column = new Eow(column.PC(),column.K(),value);
        columns.K(index,(EIJ)(column));
      }
      index++;
	 EqE separator = tokens.i();
      if (separator.V(",")) {
        tokens.B();
      }
      else {
        break;
      }
    }
  }
  /// <summary>Determines if the next tokens are WHEN MATCHED THEN.</summary>
    private static bool IsWhenMatched(Eqb tokens) {
      bool matched = false;
    if (tokens != null) {
      if (!(tokens.p())) {
	 int position = tokens.f();
        // The && chain stops at the first mismatch, and the saved position goes to D whatever the
        // outcome; null tokens or p() being true give false.
        if (tokens.B().V("WHEN") && tokens.B().V("MATCHED") && tokens.B().V("THEN")) {
          matched = true;
        }
        tokens.D(position);
      }
    }
	 bool result = matched;
    return result;
  }
  /// <summary>Determines if the next tokens are WHEN NOT MATCHED THEN.</summary>
    private static bool IsWhenNotMatched(Eqb tokens) {
      bool matched = false;
    if (tokens != null) {
      if (!(tokens.p())) {
	 int position = tokens.f();
        if (tokens.B().V("WHEN") && tokens.B().V("NOT") && tokens.B().V("MATCHED") && tokens.B().V("THEN")) {
          matched = true;
        }
        tokens.D(position);
      }
    }
	 bool result = matched;
    return result;
  }
}
}
