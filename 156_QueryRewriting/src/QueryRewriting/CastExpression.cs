/*
 * Resolves the CAST result type from its arguments: F(1) must yield a type name, and F(2) and
 * F(3), when present, supply extra size values. The name picks a type code and decides whether
 * those values act as length, precision or scale. The descriptor then comes from the connection
 * cache when the host is a Connection, or from TypeMapper.i otherwise. It is cached in resultType,
 * so the arguments are read only on the first call, and IsConstant opts out for an "inf" or "-inf"
 * literal in F(0).
 */
using System;

namespace QueryRewriting {
  /// <summary>
  /// Implements the Cast function.
  /// </summary>
  internal sealed class CastExpression : QGb {
    private TypeDescriptor resultType;

    public CastExpression(AliasedColumn alias,ResultList<IQueryExecutor> arguments) : base(alias,"CAST",arguments) {}

    public override TypeDescriptor ResolveType(ContextBase context) {
      int argumentCount,typeCode;
      object firstArgument,secondArgument,length,precision,scale;
      string typeName;
      IConnectionHost host;
      TypeDescriptor descriptor;
      int[] sizes;

      if (this.resultType==null) {
        argumentCount=c();
        firstArgument=null;
        secondArgument=null;
        // Arguments are executed with a null row, so they must not depend on a row. When c() is 3,
        // only firstArgument is set and secondArgument stays null.
        if (argumentCount >= 4) {
          firstArgument=F(2).Execute(context,null);
          secondArgument=F(3).Execute(context,null);
        }
        else if (argumentCount >= 3) {
          firstArgument=F(2).Execute(context,null);
        }

        if (argumentCount >= 2) {
          typeName=(String)F(1).Execute(context,null);
          length=null;
          precision=null;
          scale=null;
          // Branches are tried in order and the first match sets typeCode. Most names route
          // firstArgument to a single slot; only the real, double/float and decimal groups also
          // use secondArgument, as scale.
          if (StringUtil2.um(typeName,"varchar") || StringUtil2.um(typeName,"string") ||
                StringUtil2.um(typeName,"nvarchar") || StringUtil2.um(typeName,"nchar") ||
                StringUtil2.um(typeName,"char") || StringUtil2.um(typeName,"text") ||
                StringUtil2.um(typeName,"ntext")) {
            typeCode=16;
            length=firstArgument;
          }
          else if (StringUtil2.um(typeName,"tinyint")) {
            typeCode=14;
            precision=firstArgument;
          } else if (StringUtil2.um(typeName,"short") || StringUtil2.um(typeName,"smallint") ||
                       StringUtil2.um(typeName,"int16")) {
            typeCode=10;
            precision=firstArgument;
          }
          else if (StringUtil2.um("int",typeName) || StringUtil2.um("integer",typeName) ||
                     StringUtil2.um("int32",typeName)) {
            typeCode=11;
            precision=firstArgument;
          }
          else if (StringUtil2.um(typeName,"long") || StringUtil2.um(typeName,"bigint") ||
                     StringUtil2.um(typeName,"int64")) {
            typeCode=12;
            precision=firstArgument;
          }
          else if (StringUtil2.um(typeName,"real")) {
            typeCode=15;
            precision=firstArgument;
            scale=secondArgument;
          }
          else if (StringUtil2.um(typeName,"double") || StringUtil2.um(typeName,"float")) {
            typeCode=8;
            precision=firstArgument;
            scale=secondArgument;
          }
          else if (StringUtil2.um(typeName,"decimal") || StringUtil2.um(typeName,"numeric") ||
                     StringUtil2.um(typeName,"number")) {
            typeCode=7;
            precision=firstArgument;
            scale=secondArgument;
            // With only a precision given, scale defaults to 0: if c() is 3 and F(2) gives 10, the
            // descriptor is requested with precision 10 and scale 0.
            if (precision!=null && scale==null)
              scale=0;
          }
          else if (StringUtil2.um(typeName,"bool") || StringUtil2.um(typeName,"boolean") ||
                     StringUtil2.um(typeName,"bit")) {
            typeCode=3;
          }
          else if (StringUtil2.UU(StringUtil2.Ct(typeName),"datetime",true) ||
                     StringUtil2.um(typeName,"timestamp")) {
            typeCode=6;
            scale=firstArgument;
          }
          else if (StringUtil2.UU(StringUtil2.Ct(typeName),"date",true)) {
            typeCode=5;
            scale=firstArgument;
          }
          else if (StringUtil2.um(typeName,"time")) {
            typeCode=17;
            scale=firstArgument;
          }
          else if (StringUtil2.um(typeName,"guid") ||
                     StringUtil2.um(typeName,"uuid")) {
            typeCode=9;
            length=firstArgument;
          }
          else if (StringUtil2.um(typeName,"binary")) {
            typeCode=1;
            length=firstArgument;
          } else if (StringUtil2.um(typeName,"varbinary")) {
            typeCode=1;
            length=firstArgument;
          } else if (StringUtil2.um(typeName,"longvarbinary")) {
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.QueryError,"{0} is not supported as a target type for CAST.",new object[] { typeName });
          } else {
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.QueryError,"Unknown datatype: {0}.",new object[] { typeName });
          }
          host=context.GetHost();
          if (host is Connection) {
            descriptor=((Connection)host).GetConnectionCache().QueryRows(typeCode,length,precision,scale);
            this.resultType=new TypeDescriptor(typeCode,descriptor.S,descriptor.I,descriptor.e);
          } else {
            // TypeMapper.i takes string forms, so each supplied size is passed as its ToString
            // text and an absent one stays null.
            sizes=TypeMapper.i(host,typeCode,length==null ? (String)null : length.ToString(),precision==null ? (String)null : precision.ToString(),scale==null ? (String)null : scale.ToString(),false);
            this.resultType=new TypeDescriptor(typeCode,sizes[0],sizes[1],sizes[2]);
          }
        }

        // resultType can still be null here only when c() is below 2, since every name branch
        // either sets a type or throws.
        if (this.resultType==null) {
          throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.QueryError, "Invalid CASE expression.", new object[0]);
        }
      }
      return this.resultType;
    }

    public override bool IsConstant() {
      LiteralExpression literal;
      String text;

      // A literal F(0) whose text passes StringUtil2.uQ against "inf" or "-inf" makes the cast
      // non-constant. Everything else defers to the base check.
      if (this.c() >= 2 && this.F(0) is LiteralExpression) {
        literal=(LiteralExpression)this.F(0);
        text=(String)literal.Evaluate(null,null);
        if (StringUtil2.uQ(text,"inf") || StringUtil2.uQ(text,"-inf"))
          return false;
      }
      return base.IsConstant();
    }
  }
}
