/*
 * Rewrites query expression trees before they pass on to the base ExtensionExpressionRewriter. For
 * function calls, it renames ODBC escape functions such as "fn UCASE" and turns SQL_TSI_ interval
 * names into string arguments. For binary comparisons, it can optionally unwrap time casts
 * compared with a fixed-date literal. It then replaces relative date literals, which
 * DateLiteralModifierFactory resolves, with comparisons against the start and end timestamps of
 * the period they name. SetConnection must be called before either JI override runs, because both
 * read the connection field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using evdefen.api.extended;
using evdefen.util;
using evdefen.schema;
using evdefen.exceptions;
using evdefen.security;
using evdefen.db;

namespace EvdeFen.Raldebex.GoogleCalendar {
    /// <summary>
    /// Extended ExtensionExpressionRewriter which converts ODBC function names and date literals.
    /// </summary>
  internal class DateLiteralExpressionRewriter : ExtensionExpressionRewriter {

    /// <summary>
    /// Read by both JI overrides and handed to DateLiteralModifierFactory for every literal lookup;
    /// Copy does not carry it over to the new instance.
    /// </summary>
    protected internal IProviderConnection connection;

    /// <summary>
    /// Set IProviderConnection of this object.
    /// </summary>
    ///
    /// <param name="connection">IProviderConnection object</param>
    public void SetConnection(IProviderConnection connection) {
      this.connection = connection;
    }
    
    /// <summary>
    /// Modify an ExtensionExpression.
    /// </summary>
    /// <returns> the modified IExpression object.</returns>
	/// 
    /// <param name="iexp">Target ExtensionExpression object.</param>
    protected override IExpression JI(IExpression iexp) {
      
      // The renaming only runs when the connection check with Eyq.RewriteFunctions passes, iexp is
      // a FunctionExpression and its a() is true; anything else goes straight to the base
      // rewriter.
      if(connection.qo(Eyq.RewriteFunctions, true) && iexp is FunctionExpression && ((FunctionExpression)iexp).a()) {
        String name = iexp.Token;
        String fn = "";
        IList<IExpression> pr = ((FunctionExpression)iexp).Parameters;

        // A token without the "fn " prefix leaves fn empty, so the expression is not rebuilt. A
        // prefixed name outside the list, such as "fn CONCAT", keeps fn = "CONCAT" and is rebuilt
        // with the prefix stripped.
        if(name.StartsWith("fn ")) {
          fn = name.Substring("fn ".Length);
          if(StringUtility.Equals("UCASE", fn))
            fn = "UPPER";
          else if(StringUtility.Equals("LCASE", fn))
            fn = "LOWER";
          else if(StringUtility.Equals("TIMESTAMPADD", fn)) {
            fn = "DATEADD";
            // Rewrites the interval argument inside pr in place, so the changed list is what the
            // rebuilt expression below receives.
            ModifyDateArgument(pr);
          }
          else if(StringUtility.Equals("TIMESTAMPDIFF", fn)) {
            fn = "DATEDIFF";
            ModifyDateArgument(pr);
          }
        }

        if(!StringUtility.IsNullOrEmpty(fn)) {
          // Rebuilt with the same parameter list pr, so argument changes made above carry over.
          iexp = new FunctionExpression(fn, iexp.V(), pr, ((FunctionExpression)iexp).Name);
        }
      }

      return base.JI(iexp);
    }

    /// <summary> 
    /// Modify an BinaryExpression. 
    /// </summary>
    /// <returns> the modified IBooleanExpression object.</returns>
    /// <param name="ibool">Target BinaryExpression object.</param>
    protected override IBooleanExpression JI(IBooleanExpression ibool) {
      if(ibool is BinaryExpression) {
        // The time-cast unwrapping runs first, and its result, which is always a BinaryExpression,
        // is then checked for date literals.
        if(connection != null && connection.qn("EnablePowerBICriteriaModifier", false))
          ibool = ModifyTimeCast((BinaryExpression)ibool);
        ibool = ModifyDateExpression((BinaryExpression)ibool);
      }

      return base.JI(ibool);
    }

    /// <summary>
    /// Replaces date literals compared with "<", ">" or "=" by comparisons with the range of timestamps they stand for.
    /// </summary>
    /// <returns> the modified IBooleanExpression object. If no date literal is found, it returns the argument itself.</returns>
    /// <param name="ibool">Target BinaryExpression object.</param>
    protected internal virtual IBooleanExpression ModifyDateExpression(BinaryExpression ibool) {
      
      // The period bounds from a modifier are half-open: start is the first instant of the period
      // and end is the first instant after it. That is why some operators change below, for
      // example from < to <=.
      BinaryExpressionOperator op = ibool.Operator;
      IExpression left = ibool.Left;
      IExpression right = ibool.Right;
      
      IExpression left2 = null;
      IExpression right2 = null;
      
      bool LT = false;
      bool RT = false;
      
      // Stays null for operators other than <, > and =, and when neither side is a known date
      // literal; the original expression is then returned.
      IBooleanExpression newExp = null;
      
      if(op == BinaryExpressionOperator.LessThan) {
        
        if (left is FunctionExpression) { // ex. TODAY < [date] -> end of TODAY <= [date]
          DateLiteralModifier t = DateLiteralModifierFactory.GetModifier((FunctionExpression) left, connection);
      	  if(t != null) {
      	    left2 = t.GetEnd();
      	    LT = true;
      	  }
        }
        if (right is FunctionExpression) { // ex. [date] < TODAY -> [date] < start of TODAY
          DateLiteralModifier t = DateLiteralModifierFactory.GetModifier((FunctionExpression) right, connection);
      	  if(t != null) {
      	    right2 = t.GetStart();
      	    RT = true;
      	  }
        }
        
        // For a literal on the left, TODAY < x holds exactly when x is at or after the end bound,
        // so the operator becomes <=. With literals on both sides, the left end bound is compared
        // with the right start bound.
        if (LT && !RT) {
          newExp = new BinaryExpression(left2, BinaryExpressionOperator.LessThanOrEqual, ibool.Leading, right, ibool.Parameters);
        }
        else if (!LT && RT) {
          newExp = new BinaryExpression(left, op, ibool.Leading, right2, ibool.Parameters);
        }
        else if (LT && RT) {
          newExp = new BinaryExpression(left2, BinaryExpressionOperator.LessThanOrEqual, ibool.Leading, right2, ibool.Parameters);
        }
      }
      else if(op == BinaryExpressionOperator.GreaterThan) {
        
        if (left is FunctionExpression) { // ex. TODAY > [date] -> start of TODAY > [date]
          DateLiteralModifier t = DateLiteralModifierFactory.GetModifier((FunctionExpression) left, connection);
      	  if(t != null) {
      	    left2 = t.GetStart();
      	    LT = true;
      	  }
        }
        if (right is FunctionExpression) { // ex. [date] > TODAY -> [date] >= end of TODAY
          DateLiteralModifier t = DateLiteralModifierFactory.GetModifier((FunctionExpression) right, connection);
      	  if(t != null) {
      	    right2 = t.GetEnd();
      	    RT = true;
      	  }
        }
        
        // For a literal on the left, TODAY > x holds when x is before the start bound, so > is
        // kept. For a literal on the right, x > TODAY needs x at or after the end bound, hence >=.
        if (LT && !RT) {
          newExp = new BinaryExpression(left2, op, ibool.Leading, right, ibool.Parameters);
        }
        else if (!LT && RT) {
          newExp = new BinaryExpression(left, BinaryExpressionOperator.GreaterThanOrEqual, ibool.Leading, right2, ibool.Parameters);
        }
        else if (LT && RT) {
          newExp = new BinaryExpression(left2, BinaryExpressionOperator.GreaterThanOrEqual, ibool.Leading, right2, ibool.Parameters);
        }
      }
      else if(op == BinaryExpressionOperator.Equal) {
        
        // In the equality case, left2 and right2 hold the start and end bounds rather than the two
        // sides. For example, [date] = THIS_MONTH becomes [date] >= start of this month AND [date]
        // < start of next month.
        if (left is FunctionExpression) { // ex. TODAY = [date] -> [date] >= start of TODAY AND [date] < end of TODAY
          DateLiteralModifier t = DateLiteralModifierFactory.GetModifier((FunctionExpression) left, connection);
      	  if(t != null) {
      	    left2 = t.GetStart();
      	    right2 = t.GetEnd();
      	    LT = true;
      	  }
        }
        if (right is FunctionExpression) { // ex. [date] = TODAY -> [date] >= start of TODAY AND [date] < end of TODAY
          DateLiteralModifier t = DateLiteralModifierFactory.GetModifier((FunctionExpression) right, connection);
      	  if(t != null) {
      	    left2 = t.GetStart();
      	    right2 = t.GetEnd();
      	    RT = true;
      	  }
        }
        
        if (LT && !RT) {
          newExp = new LogicalExpression(
            new BinaryExpression(right, BinaryExpressionOperator.GreaterThanOrEqual, ibool.Leading, left2, ibool.Parameters),
            LogicalOperator.And,
            new BinaryExpression(right, BinaryExpressionOperator.LessThan, ibool.Leading, right2, ibool.Parameters));
        }
        else if (!LT && RT) {
          newExp = new LogicalExpression(
            new BinaryExpression(left, BinaryExpressionOperator.GreaterThanOrEqual, ibool.Leading, left2, ibool.Parameters),
            LogicalOperator.And,
            new BinaryExpression(left, BinaryExpressionOperator.LessThan, ibool.Leading, right2, ibool.Parameters));
        }
        else if (LT && RT) {
          // Comparing two date literals for equality has no single-column range to build, so it
          // throws instead of returning the original expression.
          throw new Exception(EVb.e("Equals is not supported in date literals.", new object[0]));
        }
      }

      if (newExp != null)
        return newExp;
      else
        return ibool;
    }

    /// <summary>
    /// Creates a new rewriter of the same type as the specified one.
    /// </summary>
    ///
    /// <returns> a new object of the type of the specified object, or null. </returns>
    ///
    /// <param name="exWR"> Target DateLiteralExpressionRewriter object. </param>
    public static DateLiteralExpressionRewriter Copy(DateLiteralExpressionRewriter exWR) {
      
      if (exWR == null)
        return null;

      // Activator.CreateInstance needs a public parameterless constructor on the runtime type,
      // otherwise it throws. The new instance has no connection, so SetConnection must be called
      // on it.
      DateLiteralExpressionRewriter newEWR = (DateLiteralExpressionRewriter)Activator.CreateInstance(exWR.GetType());

      return newEWR;
    }
    
    //It converts CAST(x AS TIME) compared with '1899-12-30 hh:mm:ss' literals into comparisons of x with CAST('hh:mm:ss' AS TIME) for PowerBI.
    private static BinaryExpression ModifyTimeCast(BinaryExpression ibool) {
      
      IExpression left = ibool.Left;
      IExpression right = ibool.Right;
      
      // Only CAST calls on the left side that are compared with a single literal or a
      // parenthesised list, such as an IN list, are considered.
      if (left is FunctionExpression && StringUtility.Equals("CAST", left.Token) && (right is LiteralExpression || right is ExpressionParen)){
        
        FunctionExpression f = (FunctionExpression)left;
        // The cast is unwrapped only when there are at least two parameters and the first element
        // of cuJ.j(f) equals 6. Left then becomes the cast's operand, so the column is compared
        // without the cast.
        if(f.Parameters.Count >= 2 && cuJ.j(f)[0] == 6) {
      	  
          left =  f.Parameters[0];
      	  
          // A literal such as '<fixed date> 13:45:00' becomes CAST('13:45:00' AS TIME). A literal
          // without the fixed date prefix reaches the else branch below, and the original
          // comparison is returned.
          if (right is LiteralExpression && ((LiteralExpression)right).Value.StartsWith("1899-12-30 ")){
            IList<IExpression> r =  new List<IExpression>();
            r.Add(new LiteralExpression(LiteralType.String, ((LiteralExpression)right).Value.Substring("1899-12-30 ".Length)));
            r.Add(new LiteralExpression(LiteralType.String, "TIME"));
            right = new FunctionExpression("CAST", r);
          } else if (right is ExpressionParen ) {
            ExpressionParen r = (ExpressionParen)right;
            IExpression[] d = new IExpression[r.Parameters.Length];
            
            // The list is all-or-nothing: if any element lacks the prefix, the untouched original
            // comparison is returned, even though some elements were already converted.
            for(int i = 0 ; i < r.Parameters.Length ; i++) {
              IExpression p = r.Parameters[i];
              if (p is LiteralExpression && ((LiteralExpression)p).Value.StartsWith("1899-12-30 ")){
                IList<IExpression> q =  new List<IExpression>();
                q.Add(new LiteralExpression(LiteralType.String, ((LiteralExpression)p).Value.Substring("1899-12-30 ".Length)));
                q.Add(new LiteralExpression(LiteralType.String, "TIME"));
                d[i] = new FunctionExpression("CAST", q);
              }
              else
                return ibool;
            }
            right = new ExpressionParen(d);
          } else
            return ibool;
          
          // A new comparison is built only once both sides have been rewritten; the operator,
          // Leading and Parameters are copied from the original.
          ibool = new BinaryExpression(left, ibool.Operator, ibool.Leading, right, ibool.Parameters);
        }
      } 
      
      return ibool;
    }
    
    /// <summary>
    /// Replaces the first argument in place when it is an identifier such as SQL_TSI_MONTH, which
    /// becomes the string literal 'month'. Null or empty lists, non-identifier first arguments and
    /// unrecognised SQL_TSI_ names are left unchanged.
    /// </summary>
    private void ModifyDateArgument(IList<IExpression> Parameters) {
      if(Parameters != null && Parameters.Count > 0 && Parameters[0] is IdentifierExpression) {
        
        String toDormat = ((IdentifierExpression)Parameters[0]).Value;
        String dateformat = "";
        
        if(StringUtility.Equals(toDormat, "SQL_TSI_FRAC_SECOND"))
          dateformat = "millisecond"; 
        else if (StringUtility.Equals(toDormat, "SQL_TSI_SECOND"))
          dateformat = "second";
        else if (StringUtility.Equals(toDormat, "SQL_TSI_MINUTE"))
          dateformat = "minute";
        else if (StringUtility.Equals(toDormat, "SQL_TSI_HOUR"))
          dateformat = "hour";
        else if (StringUtility.Equals(toDormat, "SQL_TSI_DAY"))
          dateformat = "day";
        else if (StringUtility.Equals(toDormat, "SQL_TSI_WEEK"))
          dateformat = "week";
        else if (StringUtility.Equals(toDormat, "SQL_TSI_MONTH"))
          dateformat = "month";
        else if (StringUtility.Equals(toDormat, "SQL_TSI_QUARTER"))
          dateformat = "quarter";
        else if (StringUtility.Equals(toDormat, "SQL_TSI_YEAR"))
          dateformat = "year";

        if(!StringUtility.IsNullOrEmpty(dateformat)) {
          Parameters[0] = new LiteralExpression(LiteralType.String, dateformat);
        }

      }
    }
  }
}
