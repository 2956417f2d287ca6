/*
 * Evaluates EXPR in two forms. With three arguments it parses an operator token and combines the
 * other two arguments as SQL literals through ColumnPair.M. With fewer arguments it parses the
 * first argument as expression text with ExpressionNode.Parse and evaluates it to a string. In
 * both forms the result goes through ValueConverter.Ka when the evaluation context yields a
 * ResolvedInfo. BindArguments works out a result type code before evaluation. It calls the same
 * ParseOperator, so an unknown operator token fails in both places.
 */
using System;

namespace QueryRewriting
{
  class ExpressionFunction:ScalarFunctionBase
  {
    /// <summary>
    /// Set only by the constructors and reported unchanged by IsDistinct.
    /// </summary>
    private bool distinct ;

    //==========================================================================
    public ExpressionFunction():this(false)
    {
    }

    //==========================================================================
    public ExpressionFunction(bool a):base("EXPR", -99, 1, 3)
    {
      distinct=a;
    }

    //==========================================================================
    public override bool IsDistinct()
    {
      bool b_ = distinct ;
      return b_;
    }

    //==========================================================================
    public static BinaryOperator ParseOperator(string a)
    {
      BinaryOperator op ;
      // Matching is exact and case-sensitive, so a token such as " +" with a space throws the
      // invalid-syntax error carrying the token text. Any token outside these seven throws the
      // same error.
      if(a.Equals("||"))
        op = BinaryOperator.Concat ;
      else
        if(a.Equals("+"))
          op = BinaryOperator.Add ;
      else
        if(a.Equals("-"))
          op = BinaryOperator.Subtract ;
      else
        if(a.Equals("*"))
          op = BinaryOperator.Multiply ;
      else
        if(a.Equals("/"))
          op = BinaryOperator.Divide ;
      else
        if(a.Equals("%"))
          op = BinaryOperator.Modulo ;
      else
        if(a.Equals("&"))
          op = BinaryOperator.BitwiseAnd ;
      else
        throw FunctionErrors.CreateException("Function","Function '{0}': Invalid expression syntax {1}.","EXPR",a);

      return op ;
    }

    //==========================================================================
    public override bool IsNullPropagating()
    {
      bool b_ = true ;
      return b_;
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      LiteralValue left = null, right;
      ResolvedInfo info;
      ValidateArgumentCount(b);

      object value = null;
      if(b.Length==3)
      {
        // A null operator argument becomes the empty string. ParseOperator then rejects it with
        // the syntax error instead of Equals failing on a null receiver.
        string opText = b[0]!=null?""+b[0]:"";
        BinaryOperator c_ = ParseOperator(opText) ;
        // When IsValidArgument returns true, the operand becomes a Null-kind literal instead of
        // being converted, so both operands reach ColumnPair.M as LiteralValue objects.
        if(IsValidArgument(b[1]))
          left = new LiteralValue(LiteralKind.Null,null);
        else
          left = SqlHelpers.ToSqlLiteral(b[1]);

        if(IsValidArgument(b[2]))
          right = new LiteralValue(LiteralKind.Null,null);
        else
          right = SqlHelpers.ToSqlLiteral(b[2]);

        LiteralValue combined = ColumnPair.M(c_, left, right) ;
        // A combined literal whose r() is LiteralKind.Null becomes a C# null result; any other
        // kind is unwrapped with N().
        if(combined.r()==LiteralKind.Null)
          value = null;
        else
        {
          value = combined.N();
        }

      }
      else
      {
        if (b[0] is string)
        {
          string text = (string)b[0];
          // Text for which StringUtil.uu is true is returned without parsing.
          if(StringUtil.uu(text))
            value = text;
          else
            try
            {
              value = ExpressionNode.Parse(text).EvaluateToString(null);
            }
            catch (EvaluationException nw1)
            {
              // The marker stays empty when the error position is 0 or less. Otherwise it shows
              // the text between two StringUtil.axt strings, then GetPosition()-1 spaces and a
              // caret, so position 4 gives three spaces then "^".
              string marker = "";
              if(nw1.GetPosition()>0)
              {
                marker += StringUtil.axt+text+StringUtil.axt;
                int d_=0;
                while(d_<nw1.GetPosition()-1)
                {
                  marker += " ";
                  d_++;
                }
                marker += "^";
              }

              throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid expression syntax {1}.", "EXPR", marker);
            }
        }
        else
        value = b[0];
      }

      info = a.o();
      object result;
      if(info!=null)
      {
        result = ScalarFunctionBase.ValueConverter.Ka(value,info.w,info.B,null);
      }
      else
        result = value;

      return result;
    }

    //==========================================================================
    public override global::ExpressionNode BindArguments(global::ExpressionNode[] a)
    {

      int typeCode = -99 ;
      BinaryOperator b_ ;

      // The type code stays -99 unless there are three arguments and the operator argument has a
      // non-null lm(), or there is one argument with a non-null lS(). A two-argument call always
      // keeps -99.
      if(a.Length==3&&a[0].lm()!=null)
      {
        try
        {
          b_ = ParseOperator(a[0].lm().W(null)) ;
        }
        catch(System.Exception st)
        {
          throw new CodedException("",StringUtil.hR(st));
        }

        if(b_==BinaryOperator.Concat)
          typeCode=16 ;
        else
          if(b_==BinaryOperator.Add)
        {
          // For Add the code becomes 16 if either operand reports 16. Both operands' lm().Y() are
          // checked first, then each operand's lS().q(). For example, operands reporting 8 and 16
          // give 16, and two operands reporting 8 give 8.
          if((a[1].lm()!=null&&a[1].lm().Y()==16)||(a[2].lm()!=null&&a[2].lm().Y()==16))
            typeCode=16 ;
          else
            if(a[1].lS()!=null&&a[1].lS().q()==16)
            typeCode=16 ;
          else
            if(a[2].lS()!=null&&a[2].lS().q()==16)
            typeCode=16 ;
          else
            typeCode=8 ;
        }
        else
          typeCode=8 ;
      }
      else
        if(a.Length==1&&a[0].lS()!=null)
        typeCode = a[0].lS().q();

      global::ExpressionNode c_  = new FunctionExpression(new ErrorInfo(-1,"","","","",GetName(),GetName(),typeCode,0,0,0,0,false,false,false,true,true,false,false,null,
          null,null),null);

      return c_;
    }
  }
}
