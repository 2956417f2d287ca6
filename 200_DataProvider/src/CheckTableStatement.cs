/*
 * Models a table-check statement, rendered by ToSql as CHECKCACHE, that checks one table,
 * optionally against another table or a nested query. It carries flags for WITH REPAIR and SKIP
 * DELETED/MODIFIED, plus optional START and END bounds. It is built either by the table
 * constructor followed by the setters, or by parsing a token stream, where each recognized clause
 * sets one field and the START/END expressions pass through ValidateClause first.
 * GetEffectiveTable chooses which table the check applies to, and Clone rebuilds the statement
 * from its fields plus the base state.
 */
namespace DataProvider {
  using System;



public class CheckTableStatement : ColumnSchemaRow {
  private Expression startClause;
  private Expression endClause;
  private QualifiedName checkTable;
  private bool repair = false;
  private bool hasAgainst = false;
  private bool deleted = false;
  private bool modified = false;
  /// <summary>
  /// Sets the base table fields directly from the given name without parsing; the clauses are set
  /// through the setters.
  /// </summary>
  public CheckTableStatement(SqlDialect dialect, QualifiedName table) : base(dialect) {
    cjp = table;
    cjo = table.GetName();
  }
  public void SetStartClause(Expression clause) {
    startClause = clause;
  }
  public void SetEndClause(Expression clause) {
    endClause = clause;
  }
  public void SetCheckTable(QualifiedName table) {
    this.checkTable = table;
  }
  public void SetRepair(bool value) {
    repair = value;
  }
  public void SetDeleted(bool value) {
    deleted = value;
  }
  public void SetModified(bool value) {
    modified = value;
  }
  /// <summary>
  /// Parses immediately; the stream must be positioned on the statement keyword, which Parse skips.
  /// </summary>
  public CheckTableStatement(TokenStream tokens, SqlDialect dialect) : base(dialect) {
    Parse(tokens);
  }
  public bool IsRepair() {
    var result = repair;
    return result;
  }
  public bool IsDeleted() {
    var result = deleted;
    return result;
  }
  public bool IsModified() {
    var result = modified;
    return result;
  }
  public Expression GetStartClause() {
    var result = startClause;
    return result;
  }
  public Expression GetEndClause() {
    var result = endClause;
    return result;
  }
  public QualifiedName GetCheckTable() {
    var result = this.checkTable;
    return result;
  }
  /// <summary>
  /// Returns the AGAINST target when one was given. For a nested-query target it returns the GX()
  /// result of that target's source; otherwise it returns the AGAINST name itself. Without AGAINST
  /// it falls back to the checked table.
  /// </summary>
  public QualifiedName GetEffectiveTable() {
    var result = this.checkTable != null ?
      this.checkTable.HasSource() ? this.checkTable.GetSource().GX() : this.checkTable
    : cjp;
    return result;
  }
  public virtual string ToSql() {
    var result = "CHECKCACHE ";
    return result;
  }
  private void Parse(TokenStream tokens) {
    // Skips the leading keyword, reads the table name and rebuilds it as a fresh qualified name
    // from its catalog, schema and name parts.
    tokens.NextToken();
    var name = NameRules.K(tokens);
    var token = tokens.PeekToken();
    cjp = QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), name.GetName()).U();
    // Each pass handles one clause and then peeks at the next token; clauses may come in any
    // order, and a repeated clause overwrites the earlier value.
    do {
      if (token.MatchesText("AGAINST")) {
        tokens.NextToken();
        hasAgainst = true;
        token = tokens.PeekToken();
        // An opening parenthesis starts a nested query, stored as a query-based name; otherwise a
        // plain table name follows.
        if (token.Equals(Token.OpenParen)) {
          var query = NameRules.rg(
            tokens, cjm
          );
          this.checkTable = QualifiedName.BeginNestedQuery(query).tV();
        } else {
          name = NameRules.K(tokens);
          this.checkTable = QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), name.GetName()).U();
        }
        token = tokens.PeekToken();
      } else if (token.MatchesText("WITH")) {
        tokens.NextToken();
        // Only WITH REPAIR is recognized here.
        tokens.Expect("REPAIR");
        repair = true;
        token = tokens.PeekToken();
      } else if (token.MatchesText("SKIP")) {
        tokens.NextToken();
        // Consumes the word after SKIP; anything other than DELETED or MODIFIED is rejected with
        // that token's text.
        token = tokens.NextToken();
        if (token.MatchesText("DELETED")) {
          deleted = true;
        } else if (token.MatchesText("MODIFIED")) {
          modified = true;
        } else {
          throw tokens.CreateError(
            "Invalid token: " + token.Text
          );
        }
        token = tokens.PeekToken();
      } else if (token.MatchesText("START")) {
        tokens.NextToken();
        // The bound is validated before it is stored, so a rejected expression leaves the earlier
        // value in place.
        var start = NameRules.v(tokens, this);
        ValidateClause(tokens, start);
        startClause = start;
        token = tokens.PeekToken();
      } else if (token.MatchesText("END")) {
        tokens.NextToken();
        var end = NameRules.v(tokens, this);
        ValidateClause(tokens, end);
        endClause = end;
        token = tokens.PeekToken();
      } else {
        throw tokens.CreateError("Invalid token: " + token.Text);
      }
    } while (!tokens.HasMoreTokens() && !token.Equals(Token.Empty));
  }
  private void ValidateClause(TokenStream tokens, Expression clause) {
    // For a plain value, its raw text is passed to DateTimeParser.q.
    if (clause is ValueExpression) {
      DateTimeParser.q(clause.GetResult().GetRawValue().ToString());
    } else if (clause is FunctionCall) {
      var call = (FunctionCall) clause;
      if (call != null) {
        using (var arguments = ((FunctionCall) clause).GP().GetEnumerator()) {
          for (; arguments.MoveNext();) {
            var argument = arguments.Current;
            if (!(argument is ConstantWrapper || argument is ValueExpression || argument is FunctionCall || argument is global::FunctionCall)) {
              // The error text shows the clause's value when it can be resolved, and is empty
              // otherwise.
              var text = clause.IsResolved() ?
                clause.GetResult().GetRawValue().ToString() : "";
              throw tokens.CreateError("Invalid token: " + text);
            }
          }
        }
      }
    } else {
      // Any other expression kind is rejected outright.
      var text = clause.IsResolved() ?
        clause.GetResult().GetRawValue().ToString() : "";
      throw tokens.CreateError("Invalid token: " + text);
    }
  }
  public override object Clone() {
    // The copy gets a null dialect and shares the clause expressions and the AGAINST name with
    // this instance; CopyFrom then fills in the base state.
    CheckTableStatement copy = new CheckTableStatement(null, cjp);
    copy.SetDeleted(deleted);
    copy.SetRepair(repair);
    copy.SetStartClause(startClause);
    copy.SetEndClause(endClause);
    copy.SetCheckTable(this.checkTable);
    copy.SetModified(modified);
    copy.CopyFrom(this);
    object result = copy;
    return result;
  }
  protected override void CopyFrom(ColumnSchemaRow source) {
    CheckTableStatement other = (CheckTableStatement) source;
    base.CopyFrom(source);
  }
  /// <summary>
  /// Does nothing, so visitors never reach the clause expressions.
  /// </summary>
  public override void Accept(IVisitor visitor) {
  }

}
}
