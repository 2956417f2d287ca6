/*
 * Resolves and applies the result type of a general expression node. ResolveType prefers a column
 * the context already holds for btn; otherwise it derives the type from the operands, using
 * TypeCoercionTable for three-argument operators. It then builds the descriptor through the
 * connection cache or TypeMapper.i. The result is cached in returnType, and Evaluate converts
 * every value that base.Evaluate yields to it.
 */
using System;

namespace QueryRewriting {
  internal sealed class ScalarExpression : QGb {
    /// <summary>
    /// Stores information about the return type of the method.
    /// </summary>
    private TypeDescriptor returnType;

    /// <summary>
    /// Constructor
    /// </summary>
    public ScalarExpression(AliasedColumn alias,ResultList<IQueryExecutor> arguments) : base(alias,"EXPR",arguments) {
    }

    /// <summary>
    /// Returns information about the return type of the method.
    /// </summary>
    public override TypeDescriptor ResolveType(ContextBase context) {
      IConnectionHost host;
      int typeCode;
      int? length, precision, scale;
      ColumnInfo2 column;
      int argumentCount;
      object operatorName;
      ExpressionKind kind;
      TypeDescriptor leftType,rightType;
      MetadataReaderBase reader;
      int maxPrecision,maxScale;
      int[] sizes;

      if (this.returnType==null) {
        host=context.GetHost();
        // typeCode keeps -99 when no branch below assigns it, for instance when no column is found
        // and c() is neither 1 nor 3.
        typeCode=-99;
        length=null;
        precision=null;
        scale=null;
        column=context.FindFunction(btn);
        if (column!=null) {
          typeCode=column.m();
          length=column.l();
          precision=column.H();
          scale=column.U();
        } else {
          argumentCount=c();
          // With three arguments, F(0) evaluated without a row gives the operator name. A Concat
          // kind forces code 16 and leaves precision and scale null.
          if (argumentCount==3) {
            operatorName=F(0).Execute(context,null);
            kind=wGz.J((String)operatorName);
            if (kind==ExpressionKind.Concat) {
              typeCode=16;
            } else {
              leftType=F(1).GetResultSet(context);
              rightType=F(2).GetResultSet(context);
              typeCode=TypeCoercionTable.GetResultType(leftType.f,rightType.f);
              // Precision and scale are set only when TypeMapper.F or TypeMapper.U accepts the
              // combined code. They come from the operands those same checks accept, taking the
              // larger of each when both do: left I 10, e 2 and right I 18, e 0 give 18 and 2.
              // When only the left operand is accepted it alone is used; otherwise the right one
              // is.
              if (TypeMapper.F(typeCode) || TypeMapper.U(typeCode)) {
                bool leftIsNumeric=TypeMapper.F(leftType.f) || TypeMapper.U(leftType.f);
                bool rightIsNumeric=TypeMapper.F(rightType.f) || TypeMapper.U(rightType.f);

                if (leftIsNumeric && rightIsNumeric) {
                  precision=(leftType.I > rightType.I) ? leftType.I : rightType.I;
                  scale=(leftType.e > rightType.e) ? leftType.e : rightType.e;
                } else if (leftIsNumeric) {
                  precision=leftType.I; scale=leftType.e;
                } else {
                  precision=rightType.I; scale=rightType.e;
                }

                if (host is Connection) {
                  reader=((Connection)host).GetConnectionCache();
                  maxPrecision=reader.GetMaxLength(typeCode);
                  maxScale=reader.GetCharacterSetId(typeCode);
                  // These keep the smaller of the computed value and the connection's per-type
                  // value, so the result never exceeds the connection's figures.
                  precision=(precision < maxPrecision ? precision : maxPrecision);
                  scale=(scale < maxScale ? scale : maxScale);
                }
              }
            }
          } else if (argumentCount == 1) {
            typeCode=F(0).GetResultSet(context).f;
          }
        }
        if (host is Connection) {
          this.returnType=((Connection)host).GetConnectionCache().QueryRows(typeCode,length,precision,scale);
        } else {
          sizes=TypeMapper.i(context.GetHost(),typeCode,null,null,null,false);
          this.returnType=new TypeDescriptor(typeCode,sizes[0],sizes[1],sizes[2]);
        }
      }
      return this.returnType;
    }

    /// <summary>
    /// Evaluates the expression.
    /// </summary>
    /// <param name="context">Caching interface.</param>
    /// <param name="row">The ResultSet.</param>
    public override object Evaluate(ContextBase context,IItemCollection row) {
      // Unlike in the ABS and CASE nodes, a null value also goes on to ConvertWithDefault here.
      object value=base.Evaluate(context,row);
      TypeDescriptor type=ResolveType(context);
      object result=context.GetPrimaryTable().ConvertWithDefault(value,type.f,type.e,null);
      return result;
    }
  }
}
