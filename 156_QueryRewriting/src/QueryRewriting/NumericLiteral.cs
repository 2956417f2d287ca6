using System;

namespace QueryRewriting {
  internal sealed class NumericLiteral : Si {
    /// <summary>
    /// The constant.
    /// </summary>
    private readonly SqlValue constant;

    /// <summary>
    /// Stores information about the constant type.
    /// </summary>
    private TypeDescriptor constantType;

    /// <summary>
    /// The cached value converter.
    /// </summary>
    private IValueConverter2 converter;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="value">The constant value.</param>
    public NumericLiteral(SqlValue value) {
      constant=value;
    }

    /// <summary>
    /// Returns the value of the constant expression.
    /// </summary>
    /// <param name="context">Cache. A new instance should be created for
    /// every ResultSet.</param>
    /// <param name="row">The ResultSet to read the specific row from.</param>
    public override object Evaluate(ContextBase context,IItemCollection row) {
      ValueKind kind;
      TypeDescriptor type;
      IValueConverter2 valueConverter;

      // A missing constant and a NULL-kind constant both evaluate to NULL.
      if (constant==null)
        return null;

      kind=constant.c();
      if (ValueKind.Null==kind)
        return null;
      type=ResolveType(context);

      // Literal constants reuse one converter stored on this node; other kinds go through the
      // context's secondary table.
      if (kind==ValueKind.Literal) {
        if (this.converter==null) {
          this.converter=new ValueConverter3();
        }
        valueConverter=this.converter;
      } else {
        valueConverter=context.GetSecondaryTable();
      }

      return valueConverter.ConvertWithDefault(constant.k(),type.f,-1,null);
    }

    /// <summary>
    /// Returns the type of the column.
    /// </summary>
    public override TypeDescriptor ResolveType(ContextBase context) {
      int typeCode;
      String precisionText,scaleText,text;
      Decimal number;
      int precision,scale;
      int[] sizes;

      if (constantType==null) {
        // A type carried by the constant itself takes precedence over any inferred type.
        if (constant.H()!=null) {
          constantType=constant.H();
        } else {
          typeCode=constant.I();
          precisionText=null;
          scaleText=null;

          if (typeCode==7) {
            if (constant.k() is String) {
              text=(String)constant.k();
              // For string decimals, explicit precision and scale are set only when there are more
              // than 15 digits; shorter values use the mapper defaults.
              if (StringUtil2.CZ(text)==false) {
                number=context.GetSecondaryTable().ConvertToDecimal(text,(Decimal)0);
                precision=GetPrecision(number);
                if (precision > 15) {
                  scale=GetScale(number);
                  // Precision is raised to at least the scale. Example: 0.005 has one mantissa
                  // digit and a scale of 3, so the precision becomes 3.
                  if (precision < scale) precision=scale;

                  precisionText=StringUtil2.CS(precision);
                  scaleText=StringUtil2.CS(scale);
                }
              }
            } else if (constant.k() is Decimal) {
              number=(Decimal)constant.k();
              precision=GetPrecision(number);
              scale=GetScale(number);
              if (precision < scale) precision=scale;
              precisionText=StringUtil2.CS(precision);
              scaleText=StringUtil2.CS(scale);
            }
          }
          sizes=TypeMapper.i(context.GetHost(),typeCode,null,precisionText,scaleText,false);
          constantType=new TypeDescriptor(typeCode,sizes[0],sizes[1],sizes[2]);
        }
      }

      return constantType;
    }

    /// <summary>
    /// Returns true if the expression will always return the same result.
    /// </summary>
    public override bool IsConstant() {
      return true;
    }

    /// <summary>
    /// Returns the scale of the decimal value.
    /// </summary>
    private static int GetScale(decimal value) {
      int[] bits=decimal.GetBits(value);
      // Bits 16 to 23 of the flags word hold the decimal scale, from 0 to 28.
      return (bits[3] >> 16) & 0xff;
    }

    /// <summary>
    /// Returns the number of digits of the decimal value.
    /// </summary>
    private static int GetPrecision(Decimal value) {
      int[] bits;
      Decimal mantissa;
      int digits;
      decimal remaining;

      bits=decimal.GetBits(value);
      // The 96-bit unsigned mantissa is rebuilt from its three 32-bit words.
      mantissa=(Decimal)(uint)bits[2] * 4294967296M * 4294967296M +
             (Decimal)(uint)bits[1] * 4294967296M + (Decimal)(uint)bits[0];
      if (value!=0) {
        digits=0;
        // Counts the digits of the mantissa, not the digits before the point. Example: 12.34 has
        // mantissa 1234 and so gives 4; zero gives 1.
        for (remaining=mantissa;remaining >= 1;remaining/=10) {
          ++digits;
        }
      }
      else
        digits=1;
      return digits;
    }

    /// <summary>
    /// The NULL constant.
    /// </summary>
    public static NumericLiteral Default=new NumericLiteral(SqlValue.Mn());
  }
}
