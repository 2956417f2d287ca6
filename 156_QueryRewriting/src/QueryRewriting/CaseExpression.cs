/*
 * Evaluates CASE in two forms: with an operand, each WHEN condition is compared for equality with
 * the operand's value; without one, each clause evaluates itself and signals a miss with
 * CaseExpression2.NoMatchSentinel. The first hit wins, then the ELSE value, then null. When
 * GetExpression reports a constant, Evaluate instead reads an already computed value from the row,
 * located by looking up btn in the context. Non-null results are converted to the type that
 * ResolveType settles from the clauses and ELSE, cached in resultType.
 */
using System;

namespace QueryRewriting {
  /// <summary>
  /// Implements a searched CASE expression.
  /// </summary>
  internal sealed class CaseExpression : QGb {
    private readonly IQueryExecutor operand;

    private readonly IQueryExecutor elseResult;

    private readonly ResultList<CaseExpression2> whenClauses;

    private TypeDescriptor resultType;

    public CaseExpression(AliasedColumn alias,IQueryExecutor caseOperand,ResultList<CaseExpression2> clauses,IQueryExecutor elseValue) : base(alias,"CASE",null) {
      operand=caseOperand;
      whenClauses=clauses;
      elseResult=elseValue;
    }

    public override object Evaluate(ContextBase context,IItemCollection row) {
      IExpression expression;
      ColumnInfo2 column;
      object value;
      TypeDescriptor type;

      expression=GetExpression(context);
      // The constant path needs btn to be registered in the context as a column. A missing entry
      // raises a query error rather than falling back to EvaluateCase.
      if (expression.IsConstant()) {
        column=context.FindFunction(btn);
        if (column==null)
          throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.QueryError, "Unable to find the '{0}' column in the ResultSet.", new object[] { btn.t() });

        return row.GetItemAt(column.S());
      }

      value=EvaluateCase(context,row);

      if (value==null) return null;
      type=ResolveType(context);

      return context.GetPrimaryTable().ConvertWithDefault(value,type.f,type.e,null);
    }

    public override TypeDescriptor ResolveType(ContextBase context) {
      int index;
      TypeDescriptor type;

      if (this.resultType!=null) {
        return this.resultType;
      }

      // The first clause's type is taken as is, and a later clause replaces it only when
      // TypeCodeTable.MatchesTypeCode accepts the current and new codes. With clause types A then
      // B, the result is B when A.f and B.f match and stays A otherwise.
      for (index=0;index < whenClauses.ra();++index) {
        type=whenClauses.LB(index).ResolveType(context);

        if (this.resultType!=null && !TypeCodeTable.MatchesTypeCode(this.resultType.f,type.f)) continue;

        this.resultType=type;
      }

      // An empty clause list leaves resultType null and ends here.
      if (this.resultType==null) {
        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.QueryError, "Unable to read the WHEN expression.", new object[0]);
      }

      if (elseResult!=null) {
        type=elseResult.GetResultSet(context);
        if (TypeCodeTable.MatchesTypeCode(this.resultType.f,type.f)) {
          this.resultType=type;
        }
      }

      return this.resultType;
    }

    public override bool IsConstant() {
      int index;
      CaseExpression2 clause;

      if (operand!=null) {
        if (!operand.IsReady())
          return false;
      }
      for (index=0;index < whenClauses.ra();++index) {
        clause=whenClauses.LB(index);
        if (!clause.IsConstant())
          return false;
      }
      // Without an ELSE branch the expression is never reported constant, whatever the operand and
      // clauses say.
      if (elseResult==null || !elseResult.IsReady())
        return false;
      return true;
    }

    private object EvaluateCase(ContextBase context,IItemCollection row) {
      bool hasOperand;
      object operandValue,value,matches;
      int index;
      CaseExpression2 clause;

      if (operand!=null) {
        operandValue=operand.Execute(context,row);
        hasOperand=true;
      }
      else {
        operandValue=null;
        hasOperand=false;
      }

      if (whenClauses!=null) {
        for (index=0;index < whenClauses.ra();++index) {
          clause=whenClauses.LB(index);

          if (hasOperand) {
            value=clause.GetCondition().Execute(context,row);
            matches=context.GetQueryFormatter().Pn(operandValue,value,ConditionOperator.Equal);
            // A null comparison result counts as no match, so the loop moves on to the next
            // clause.
            if (matches!=null && (Boolean)matches) {
              return clause.GetResult().Execute(context,row);
            }
          }
          else {
            value=clause.Evaluate(context,row);
            if (value==CaseExpression2.NoMatchSentinel)
              continue;
            return value;
          }
        }
      }

      if (elseResult!=null) {
        return elseResult.Execute(context,row);
      }

      return null;
    }
  }
}
