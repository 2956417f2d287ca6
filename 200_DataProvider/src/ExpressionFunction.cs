/*
 * Implements EXPR in two forms. With three arguments, it reads them as operator text, left operand
 * and right operand, maps the text through ParseOperator, and folds the operands with
 * BinaryExpression.Fold. With fewer arguments, it parses a string with ExpressionParser or returns
 * any other value as is. Either way, the result is converted to the evaluator's result type when
 * one is set. BuildAggregate derives a result type code from the argument bindings in the same two
 * shapes.
 */
using System;

namespace DataProvider {
  // This just evaluates a wrapped expression.
  class ExpressionFunction : ScalarFunction {
    /// <summary>
    /// IsAggregate returns this flag, and the parameterless constructor sets it to false.
    /// </summary>
    bool expressionOnly;

    public ExpressionFunction()
      : this(false) {
    }

    public ExpressionFunction(bool expressionOnly)
      : base("EXPR", -99, 1, 3) {
      this.expressionOnly = expressionOnly;
    }

    public override bool IsAggregate() {
      return this.expressionOnly;
    }

    /// <summary>
    /// Matches exact strings only, with no trimming or case folding. Any other text throws,
    /// including the empty string used when the operator argument is null.
    /// </summary>
    static public BinaryOperator ParseOperator(string str) {
      if (str.Equals("||")) {
        return BinaryOperator.COARSE;
      }
      else if (str.Equals("+")) {
        return BinaryOperator.PLUS;
      }
      else if (str.Equals("-")) {
        return BinaryOperator.MINUS;
      }
      else if (str.Equals("*")) {
        return BinaryOperator.TIMES;
      }
      else if (str.Equals("/")) {
        return BinaryOperator.DIVIDE;
      }
      else if (str.Equals("%")) {
        return BinaryOperator.MOD;
      }
      else if (str.Equals("&")) {
        return BinaryOperator.CONCAT;
      }

      throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid expression syntax {0}.", new object[] { str }), new object[0]);
    }

    public override bool RequiresRow() {
      return true;
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);
      object result = null;

      if (parms.Length == 3) {
        // have a left, then an op, and then a right expr

        string strOp = parms[0] != null ? parms[0].ToString() : "";
        BinaryOperator op = ParseOperator(strOp);

        SqlValue left = null;

        // Operands that pass IsTrueValue become NUL SqlValues, so Fold always receives two values.
        if (IsTrueValue(parms[1])) {
          left = new SqlValue(ValueKind2.NUL, (string)null);
        }
        else {
          left = SqlTypeMapper.ObjectToValue(parms[1]);
        }

        SqlValue right = null;

        if (IsTrueValue(parms[2])) {
          right = new SqlValue(ValueKind2.NUL, (string)null);
        }
        else {
          right = SqlTypeMapper.ObjectToValue(parms[2]);
        }

        SqlValue node = BinaryExpression.Fold(op, left, right);

        // A NUL fold result is returned as null rather than as a raw value.
        if (node.GetKind() == ValueKind2.NUL) {
          result = null;
        }
        else {
          result = node.GetRawValue();
        }
      }
      else {
        // Calls with two arguments also land here, and only the first argument is used.
        if (parms[0] is string) {
          string toParse = (string)parms[0];

          // Blank text is returned as is, without parsing.
          if (StringUtil2.isNullOrWhiteSpace(toParse)) {
            result = toParse;
          }
          else {
            try {
              result = ExpressionParser.getParser(toParse).parse(null);
            }
            catch (ParseException spe) {
              // convert to display string and locate token
              string strErr = "";

              // The detail repeats the input with StringUtil2.ZERO on each side, then adds
              // errorPos - 1 spaces and a caret, so error position 4 puts the caret after 3
              // spaces. A position of 0 or less leaves the detail empty.
              if (spe.getErrorPos() > 0) {
                strErr += StringUtil2.ZERO + toParse + StringUtil2.ZERO;
                for (int i = 0; i < spe.getErrorPos() - 1; i++) {
                  strErr += " ";
                }

                strErr += "^";
              }

              throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid expression syntax {0}.", new object[] { strErr }), new object[0]);
            }
          }
        }
        else {
          result = parms[0];
        }
      }

      // When a result type is set, the value is converted to its dataType and format; otherwise it
      // is returned unconverted.
      ColumnInfo2 resultType = evaluator.GetResultType();

      if (resultType != null) {
        return Functions.makeValue(result, resultType.dataType, resultType.format, null);
      }

      return result;
    }

    public override IBinding BuildAggregate(IBinding[] types) {
      int origType = -99;

      // The three-binding shape needs a value source on the operator binding, whose text comes
      // from FormatOrDefault.
      if (types.Length == 3 && types[0].GetValueSource() != null) {
        BinaryOperator op;

        try {
          op = ParseOperator(types[0].GetValueSource().FormatOrDefault((string)null));
        }
        catch (Exception e) {
          // Parse failures are rethrown as DetailedException carrying the original message.
          throw new DetailedException("", StringUtil2.getMessage(e));
        }

        if (op == BinaryOperator.COARSE) {
          origType = 16;
        }
        else if (op == BinaryOperator.PLUS) {
          // For +, the result takes type 16 if either operand's value source has type code 16 or
          // either operand expression has original type 16; otherwise it takes 8.
          if ((types[1].GetValueSource() != null && types[1].GetValueSource().GetTypeCode() == 16) ||
              (types[2].GetValueSource() != null && types[2].GetValueSource().GetTypeCode() == 16)) {
            origType = 16;
          }
          else if (types[1].GetExpression() != null && types[1].GetExpression().getOrigType() == 16) {
            origType = 16;
          }
          else if (types[2].GetExpression() != null && types[2].GetExpression().getOrigType() == 16) {
            origType = 16;
          }
          else {
            origType = 8;
          }
        }
        else {
          origType = 8;
        }
      }
      else if (types.Length == 1 && types[0].GetExpression() != null) {
        // A single expression binding passes its original type through. Any other shape keeps -99.
        origType = types[0].GetExpression().getOrigType();
      }

      IBinding result = new FunctionNode(new ExtendedSettings(-1, "", "", "", "", GetName(), GetName(),
                                            origType, 0, 0, 0, 0, false, false, false, true, true, false, false,
                                            null, null, null), null);

      return result;
    }
  }
}
