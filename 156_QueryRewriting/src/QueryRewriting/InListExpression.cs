/*
 * Evaluates IN, NOT IN, ALL and ANY predicates, plus a plain two-operand comparison, using
 * three-valued logic in which null means unknown. The list constructor stores the left values and
 * a list of right rows. Evaluate computes the left values once per call and dispatches on their
 * count and the operator to one of four scanners, which share RowEquals and RowMatchesAny for
 * row-wise checks. Every comparison goes through context.GetQueryFormatter().Pn, and a deciding
 * result ends a scan early. An unknown result is remembered and returned only if nothing decides.
 */
using System;

namespace QueryRewriting {
  internal sealed class InListExpression : Si {
    /// <summary>
    /// The left operand. This value can be null.
    /// </summary>
    private readonly IQueryExecutor leftOperand;

    /// <summary>
    /// The right operand.
    /// </summary>
    private readonly IQueryExecutor rightOperand;

    /// <summary>
    /// The operator.
    /// </summary>
    private readonly ConditionOperator operatorKind;

    /// <summary>
    /// The left operands. This value can be null.
    /// </summary>
    private readonly ResultList<IQueryExecutor> leftOperands;

    /// <summary>
    /// The right operands.
    /// </summary>
    private readonly ResultList<ResultList<IQueryExecutor>> rightOperands;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="left">The left operand. This value can be null.</param>
    /// <param name="op">The operator.</param>
    /// <param name="right">The right operand.</param>
    public InListExpression(IQueryExecutor left,ConditionOperator op,IQueryExecutor right) {
      // This form leaves both lists null, so Evaluate always takes the direct Pn path.
      leftOperand=left;
      this.operatorKind=op;
      rightOperand=right;
      leftOperands=null;
      rightOperands=null;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public InListExpression(ResultList<IQueryExecutor> left,ConditionOperator op,ResultList<ResultList<IQueryExecutor>> right) {
      leftOperand=null;
      rightOperand=null;
      this.operatorKind=op;
      leftOperands=left;
      rightOperands=right;
    }

    /// <summary>
    /// Evaluates the expression.
    /// </summary>
    /// <param name="context">Interface exposing the ResultSet − Cache.</param>
    /// <param name="row">The ResultSet.</param>
    public override object Evaluate(ContextBase context,IItemCollection row) {
      object[] values;
      int index;
      object value,left,right;

      // Only the list form with one of the four list operators is dispatched here; anything else
      // continues to the direct comparison below.
      if (leftOperands!=null && rightOperands!=null) {
        if (this.operatorKind == ConditionOperator.All ||
           this.operatorKind == ConditionOperator.Any ) {
          values=new object[leftOperands.ra()];
          for (index=0;index < leftOperands.ra();++index) {
            values[index]=leftOperands.LB(index).Execute(context,row);
          }
          // A single left value is compared against the items of the first right row only. Two or
          // more left values are compared row by row.
          if (leftOperands.ra()==1 && rightOperands!=null) {
            return EvaluateQuantified(context,row,values);
          } else
            return EvaluateRowQuantified(context,row,values);
        }
        else if (this.operatorKind == ConditionOperator.In ||
              this.operatorKind == ConditionOperator.NotIn) {
          values=new object[leftOperands.ra()];
          for (index=0;index < leftOperands.ra();++index) {
            values[index]=leftOperands.LB(index).Execute(context,row);
          }
          if (leftOperands.ra()==1) {
            value=values[0];
            // A null left value makes IN and NOT IN unknown at once, before any list item is
            // evaluated.
            if (value==null) return null;
            return EvaluateList(context,row,value);
          } else
            return EvaluateRowList(context,row,values);
        }
      }

      // A null leftOperand reaches Pn as a null left value.
      left=leftOperand==null ? null : leftOperand.Execute(context,row);
      right=rightOperand.Execute(context,row);

      return context.GetQueryFormatter().Pn(left,right,this.operatorKind);
    }

    /// <summary>
    /// Returns information about the type of the result.
    /// </summary>
    public override TypeDescriptor ResolveType(ContextBase context) {
      return TypeDescriptor.p;
    }

    /// <summary>
    /// Returns true if the expression will always produce the same result.
    /// </summary>
    public override bool IsConstant() {
      int index;
      ResultList<IQueryExecutor> items;
      int itemIndex;

      // In the list form, every left value and every item of every right row must be ready. The
      // single operands are ignored there.
      if (leftOperands!=null) {
        for (index=0;index < leftOperands.ra();++index) {
          if (!leftOperands.LB(index).IsReady())
            return false;
        }
        if (rightOperands!=null) {
          for (index=0;index < rightOperands.ra();++index) {
            items=rightOperands.LB(index);
            for (itemIndex=0;itemIndex < items.ra();++itemIndex) {
              if (!items.LB(itemIndex).IsReady())
                return false;
            }
          }
        }
        return true;
      }

      if (leftOperand!=null && !leftOperand.IsReady())
        return false;
      if (rightOperand!=null && !rightOperand.IsReady())
        return false;
      return true;
    }

    /// <summary>
    /// With ALL, a row that does not match makes the result false at once; otherwise any unknown
    /// row gives null, and all matching rows give true. With ANY the roles flip, and the first
    /// matching row gives true. For ALL over the rows (match, unknown, match) the result is null,
    /// and an empty right list gives true for ALL and false for ANY.
    /// </summary>
    private object EvaluateRowQuantified(ContextBase context,IItemCollection row,object[] values) {
      bool hasNull;
      int index;
      object matches;

      hasNull=false;
      if (this.operatorKind == ConditionOperator.All) {
        for (index=0;index < rightOperands.ra();++index) {
          matches=RowMatchesAny(context,row,values,rightOperands.LB(index));
          if (matches==null) {
            hasNull=true;
          } else if (!(Boolean)matches) {
            return false;
          }
        }
        if (hasNull)
          return null;
        return true;
      }

      for (index=0;index < rightOperands.ra();++index) {
        matches=RowMatchesAny(context,row,values,rightOperands.LB(index));
        if (matches==null) {
          hasNull=true;
        } else if ((Boolean)matches) {
          return true;
        }
      }
      if (hasNull)
        return null;
      return false;
    }

    /// <summary>
    /// IN returns true at the first row RowEquals accepts, null if no row matched but one was
    /// unknown, and false otherwise; an empty list gives false.
    /// </summary>
    private object EvaluateRowList(ContextBase context,IItemCollection row,object[] values) {
      bool hasNull;
      int index;
      object matches;

      hasNull=false;
      if (this.operatorKind == ConditionOperator.In) {
        for (index=0;index < rightOperands.ra();++index) {
          matches=RowEquals(context,row,values,rightOperands.LB(index));
          if (matches==null) {
            hasNull=true;
          } else if ((Boolean)matches) {
            return true;
          }
        }
        if (hasNull)
          return null;
        return false;
      }

      // The NOT IN loop returns false when RowEquals gives true, that is, when a row
      // matches.
      for (index=0;index < rightOperands.ra();++index) {
        matches=RowEquals(context,row,values,rightOperands.LB(index));
        if (matches==null) {
          hasNull=true;
        } else if ((Boolean)matches) {
          return false;
        }
      }
      if (hasNull)
        return null;
      return true;
    }

    /// <summary>
    /// Every item of every right row is scanned as one flat list, and the first equal item decides:
    /// true for IN, false for NOT IN. If the comparisons yield false, null, false, the result is
    /// null for both operators. If all yield false, the result is false for IN and true for NOT IN.
    /// </summary>
    private object EvaluateList(ContextBase context,IItemCollection row,object value) {
      bool hasNull;
      int index;
      ResultList<IQueryExecutor> items;
      int itemIndex;
      object matches;

      hasNull=false;
      for (index=0;index < rightOperands.ra();++index) {
        items=rightOperands.LB(index);
        for (itemIndex=0;itemIndex < items.ra();++itemIndex) {
          matches=context.GetQueryFormatter().Pn(value,items.LB(itemIndex).Execute(context,row),ConditionOperator.Equal);
          if (matches==null) {
            hasNull=true;
          } else if ((Boolean)matches) {
            if (this.operatorKind == ConditionOperator.In)
              return true;
            return false;
          }
        }
      }

      if (hasNull)
        return null;

      return this.operatorKind == ConditionOperator.In ? false : true;
    }

    /// <summary>
    /// Compares the single left value with each item of the first right row, passing the ALL or ANY
    /// operator itself to Pn. ALL stops at the first false and ANY at the first true. An unknown
    /// seen along the way turns the otherwise final answer into null.
    /// </summary>
    private object EvaluateQuantified(ContextBase context,IItemCollection row,object[] values) {
      bool hasNull;
      object value;
      ResultList<IQueryExecutor> items;
      int itemIndex;
      object matches;

      hasNull=false;
      value=values[0];
      if (this.operatorKind == ConditionOperator.All) {
        items=rightOperands.LB(0);
        for (itemIndex=0;itemIndex < items.ra();++itemIndex) {
          matches=context.GetQueryFormatter().Pn(value,items.LB(itemIndex).Execute(context,row),ConditionOperator.All);
          if (matches==null) {
            hasNull=true;
          }
          else if (!((Boolean)matches)) {
            return false;
          }
        }
        if (hasNull)
          return null;
        return true;
      } else {
        items=rightOperands.LB(0);
        for (itemIndex=0;itemIndex < items.ra();++itemIndex) {
          matches=context.GetQueryFormatter().Pn(value,items.LB(itemIndex).Execute(context,row),ConditionOperator.Any);
          if (matches==null) {
            hasNull=true;
          }
          else if ((Boolean)matches) {
            return true;
          }
        }
        if (hasNull)
          return null;
        return false;
      }
    }

    private object RowMatchesAny(ContextBase context,IItemCollection row,object[] values,ResultList<IQueryExecutor> items) {
      bool hasNull;
      int index;
      object left,right,matches;

      // A missing row, or one whose item count differs from the number of left values, is a
      // definite false rather than unknown: two left values against a three-item row give false.
      if (items==null || items.ra()!=values.Length)
        return false;

      hasNull=false;
      for (index=0;index < values.Length;++index) {
        left=values[index];
        right=items.LB(index).Execute(context,row);
        // Each position is compared with the ANY operator. The row matches only if every position
        // does, and an unknown position makes the row unknown unless another position is false.
        matches=context.GetQueryFormatter().Pn(left,right,ConditionOperator.Any);
        if (matches==null) {
          hasNull=true;
        } else if (!((Boolean)matches)) {
          return false;
        }
      }
      return hasNull ? null : (Object)true;
    }

    private object RowEquals(ContextBase context,IItemCollection row,object[] values,ResultList<IQueryExecutor> items) {
      bool hasNull;
      int index;
      object left,right,matches;

      // The same rules as RowMatchesAny apply, but each position uses Equal, so the row equals the
      // left values only when every pair compares equal.
      if (items==null || items.ra()!=values.Length)
        return false;

      hasNull=false;
      for (index=0;index < values.Length;++index) {
        left=values[index];
        right=items.LB(index).Execute(context,row);
        matches=context.GetQueryFormatter().Pn(left,right,ConditionOperator.Equal);
        if (matches==null) {
          hasNull=true;
        } else if (!((Boolean)matches)) {
          return false;
        }
      }
      return hasNull ? null : (Object)true;
    }
  }
}
