using System;
using System.Data;
using System.Text;

namespace App.ConnectionMetadata {
  /// <summary> Concrete implementation of scalar function cast. </summary>
  internal class CastFunction : FunctionBase {

    private bool m_allowsNulls;
    private DateValue.DateParseOptions m_parseOptions;

    /// <summary> Constructs a new instance of CastFunction. </summary>
    public CastFunction() : this(false) {}

    /// <summary> Constructs a new instance of CastFunction. </summary>
    /// <param name="allowsNulls"> Indicates whether the function allows null values. </param>
    public CastFunction(bool allowsNulls) : base("CAST", -99, 2, 255) {
      m_allowsNulls = allowsNulls;
    }

    /// <summary> Executes a scalar function. </summary>
    /// <param name="context"> The environment to evaluate variables and expressions. </param>
    /// <param name="args"> Function parameters to evaluate. </param>
    /// <returns> The final evaluated result. </returns>
    public override object Evaluate(EvalContext context, object[] args) {
      ValueConverter converter = context.Rj();
      object result;

      bool e = args == null || !(args.Length > 1);
      if (!e) {

        // Extracts the target type and the scale.
        int targetType = ResolveTypeCode(args);
        int scale = ReadScale(args);
        object value = args[0];
        string text;
        CacheEntry stamp;

        e = value != null;
        if (!e) {
          result = null;
        } else if (targetType == 5) {
          // Handles the conversion to DATE type.
          e = value is CacheEntry;
          if (!e) {
            text = converter.AU(value);
            value = converter.pi(text, 6, 0);
          }
          stamp = (CacheEntry)value;
          result = DateTimeFactory.w(stamp.Q(), stamp.N(), stamp.d());
        } else if (targetType == 17) {
          // Handles the conversion to TIMESTAMP type.
          bool asTime = u(context.Rs(), ColumnType.MapTimestampToTime, false);
          e = !(value is DateValue) && !(value is CacheEntry);
          if (!e) {
            result = ConvertTimestamp(value, scale, asTime);
          } else {
            text = converter.AU(value);
            try {
              object parsed = context.RW().MG(text, 17, scale, null);
              result = ConvertTimestamp(parsed, scale, asTime);
            } catch (Exception) {
              stamp = (CacheEntry)converter.pi(text, 6, scale);
              result = ConvertTimestamp(stamp, scale, asTime);
            }
          }
        } else if (targetType == 6) {
          // Handles the conversion to TIME type.
          e = !(value is CacheEntry);
          if (!e) {
            stamp = (CacheEntry)value;
            e = stamp.mU() != 2;
            if (!e) {
              value = new CacheEntry(1900, 1, 1, stamp.mm(), stamp.mp(), stamp.mK(), stamp.mJ());
            }
          } else {
            e = !(value is DateValue);
            if (!e) {
              DateValue time = (DateValue)value;
              value = new CacheEntry(1900, 1, 1, time.MO(), time.MM(), time.Mp(), time.MU());
            } else {
              bool isTime = false;
              e = !(value is string);
              if (!e) {
                try {
                  DateValue.Mi((string)value, GetParseOptions());
                  isTime = true;
                } catch (Exception) {
                }
              }
              value = context.RW().Gp(value, null);
              e = !isTime;
              if (!e) {
                stamp = (CacheEntry)value;
                value = new CacheEntry(1900, 1, 1, stamp.mm(), stamp.mp(), stamp.mK(), stamp.mJ());
              }
            }
          }
          scale = -1;
          e = args.Length < 3;
          if (!e) {
            scale = FunctionBase.l.Eq(args[2], -1);
          }
          e = scale <= 7;
          if (!e) {
            result = value;
          } else if (scale > -1) {
            long fraction = ((CacheEntry)value).B();
            int divisor = (int)Math.Pow(10d, 7 - scale);
            result = new CacheEntry(fraction / divisor * divisor);
          } else if (scale == -1) {
            result = value;
          } else {
            throw ExceptionFactory.w("CAST", "The scale value '{0}' is invalid in CAST function.", new object[] { scale });
          }
        } else if (targetType == 7) {
          // Handles the conversion to DECIMAL type.
          int precision = ReadPrecision(args);
          e = scale <= precision;
          if (!e) {
            throw ExceptionFactory.w("CAST", "The scale should be less than or equal to the precision.", new object[0]);
          }
          e = precision <= -1;
          if (!e) {
            text = converter.AU(value);
            e = text != null && !text.Equals("");
            if (!e) {
              result = new decimal(0);
            } else {
              // Counts the digits before the decimal point.
              bool positive = true;
              e = text[0] != '-';
              if (!e) {
                positive = false;
              }
              int length = text.Length;
              int digits = 0;
              bool beforePoint = true;
              int index = positive ? 0 : 1;
              while (index < length) {
                char ch = text[index];
                e = ch != '.';
                if (!e) {
                  // A single leading zero is not counted as a digit.
                  e = digits != 1 || index - 1 < 0 || text[index - 1] != '0';
                  if (!e) {
                    digits = 0;
                  }
                  beforePoint = false;
                } else {
                  e = !beforePoint;
                  if (!e) {
                    digits++;
                  }
                }
                index++;
              }

              e = precision < digits;
              if (!e) {
                decimal number = (decimal)context.Rb().MG(text, targetType, scale, null);

                e = scale != -1;
                if (!e) {
                  scale = 0;
                }

                e = scale <= precision - digits;
                if (!e) {
                  throw ExceptionFactory.w("CAST", "The scale '{0}' specified in the CAST function is invalid.", new object[] { scale });
                }

                e = !KeywordValidator.sy(context.Rs().EU("AppendZeroSuffixToDecimal"), true);
                if (!e) {
                  result = Math.Round(number, scale);
                } else {
                  result = number;
                }
              } else {
                throw ExceptionFactory.w("CAST", "The precision '{0}' specified in the CAST function is invalid.", new object[] { precision });
              }
            }
          } else {
            text = converter.AU(value);
            result = converter.pi(text, targetType, scale);
          }
        } else if (targetType == 12) {
          // Handles the conversion to LONG type.
          double number = Convert.ToDouble(value);
          result = Convert.ToInt64(Math.Floor(number));
        } else if (targetType == 11) {
          // Handles the conversion to INTEGER type.
          e = !(value is bool);
          if (!e) {
            result = ((bool)value) ? 1 : 0;
          } else {
            double number = Convert.ToDouble(value);
            result = Convert.ToInt32(Math.Floor(number));
          }
        } else if (targetType == 10) {
          // Handles the conversion to SMALLINT type.
          e = !(value is bool);
          if (!e) {
            result = (short)(((bool)value) ? 1 : 0);
          } else {
            double number = Convert.ToDouble(value);
            result = Convert.ToInt16(Math.Floor(number));
          }
        } else if (targetType == 16) {
          // Handles the conversion to STRING type.
          e = !(value is CacheEntry);
          if (!e) {
            stamp = (CacheEntry)value;
            e = 1 != stamp.mU();
            if (!e) {
              result = stamp.Mb("yyyy-MM-dd");
            } else {
              e = 2 != stamp.mU();
              if (!e) {
                e = stamp.mJ() == 0;
                if (!e) {
                  result = stamp.Mb("HH:mm:ss.fff");
                } else {
                  result = stamp.Mb("");
                }
              } else {
                result = converter.AU(stamp);
              }
            }
          } else {
            // Note, the value may be an encoded byte array.
            e = !(value is byte[]);
            if (!e) {
              result = Encoding.GetEncoding(1252).GetString((byte[])value);
            } else {
              result = converter.AU(value);
            }
          }
        } else if (targetType == 9) {
          // Handles the conversion to GUID type.
          text = converter.AU(value).Trim();
          e = text.Length != 32;
          if (!e) {
            string part1 = StringUtil.m(text, 0, 8), part2 = StringUtil.m(text, 8, 12),
              part3 = StringUtil.m(text, 12, 16), part4 = StringUtil.m(text, 16, 20),
              part5 = StringUtil.a(text, 20);
            text = part1 + "-" + part2 + "-" + part3 + "-" + part4 + "-" + part5;
          }
          result = text;
        } else if (targetType == 1) {
          // Handles the conversion through the provider.
          result = context.RW().pC(value, null, null);
        } else {
          // Handles the rest scalar datatypes.
          text = converter.AU(value);
          result = converter.pi(text, targetType, scale);
        }
      } else {
        result = null;
      }
      return result;
    }

    /// <summary> Validates the function definition encapsulated by this class containing name, arguments and datatype. </summary>
    /// <param name="parameters"> Function operands to be validated. </param>
    /// <returns> The metadata of the result provided by the function. </returns>
    public override FunctionArgument BindArguments(FunctionArgument[] parameters) {
      int count = parameters.Length;
      object[] spec = new object[parameters.Length];

      // Extracts the nullability of the value to be converted.
      bool nullable = false;
      bool e = count < 1 || parameters[0].GetDescriptor() == null;
      if (!e) {
        nullable = parameters[0].GetDescriptor().jv();
      }

      // Extracts the target type name.
      e = count < 2 || parameters[1].GetReference() == null;
      if (!e) {
        spec[1] = parameters[1].GetReference().v();
      }

      // Extracts the first size argument.
      e = count < 3 || parameters[2].GetReference() == null;
      if (!e) {
        spec[2] = parameters[2].GetReference().v();
      }

      // Extracts the second size argument.
      e = count < 4 || parameters[3].GetReference() == null;
      if (!e) {
        spec[3] = parameters[3].GetReference().v();
      }

      int type = ResolveTypeCode(spec);

      // Extracts the precision and scale of the column to be created based on function parameters.
      int precision = ReadPrecision(spec);
      e = precision >= 0;
      if (!e) {
        precision = ScaleDefaults.Q(type);
      }
      int scale = ReadScale(spec);
      e = scale >= 0;
      if (!e) {
        scale = ScaleDefaults.N(type);
      }
      int length = ScaleDefaults.P(type, precision);
      ColumnDescriptor2 column = new ColumnDescriptor2(-1, "", "", "", "", "CAST", "CAST", type, 0, precision, length, scale, false, false, false, true, true, nullable, false, null, null, null);

      FunctionArgument result = new FunctionResult(column, null);
      return (result);
    }

    /// <summary> Indicates whether this function allows null values. </summary>
    /// <returns> The value given to the constructor. </returns>
    public override bool AllowsNulls() {
      return m_allowsNulls;
    }

    /// <summary> Indicates whether this function is deterministic. </summary>
    /// <returns> Always <c>true</c>. </returns>
    public override bool IsDeterministic() {
      return true;
    }

    /// <summary> Reads the target type, precision and scale of a CAST call. </summary>
    /// <param name="call"> The function call holding the target type specification. </param>
    /// <returns> The target type, the precision and the scale. </returns>
    public static int[] ReadTypeSpec(FunctionCall call) {
      ParameterList<IParameterValueSource> parameters = call.r();

      // Constructs function parameter list for setup.
      object[] spec = new object[parameters.Q()];

      // Extracts the type name and the size arguments.
      bool e = parameters.Q() < 2;
      if (!e) {
        spec[1] = parameters.S(1).KW().m((string)null);
      }
      e = parameters.Q() < 3;
      if (!e) {
        spec[2] = parameters.S(2).KW().X(-1);
      }
      e = parameters.Q() < 4;
      if (!e) {
        spec[3] = parameters.S(3).KW().X(-1);
      }
      return (new int[] {ResolveTypeCode(spec), ReadPrecision(spec), ReadScale(spec)});
    }

    /// <summary> Resolves the target type code of a CAST call. </summary>
    /// <param name="operands"> The expression to be evaluated and its target datatype specification. </param>
    /// <returns> Target datatype specified. </returns>
    public static int ResolveTypeCode(object[] operands) {
      // Handles data type generically as arbitrary normalization may exist (e.g., 'timestamp' vs. 'datetime').
      string typeName = KeywordValidator.Wi((string)operands[1]);

      string canonical;
      bool e = !typeName.Equals("varchar") && !typeName.Equals("string") && !typeName.Equals("nvarchar") && !typeName.Equals("nchar") && !typeName.Equals("char") && !typeName.Equals("text") && !typeName.Equals("ntext");
      if (!e) {
        canonical = "string";
      } else {
        e = !typeName.Equals("tinyint");
        if (!e) {
          canonical = "tinyint";
        } else {
          e = !typeName.Equals("short") && !typeName.Equals("smallint") && !typeName.Equals("int16");
          if (!e) {
            canonical = "short";
          } else {
            e = !typeName.Equals("int") && !typeName.Equals("integer") && !typeName.Equals("int32");
            if (!e) {
              canonical = "int";
            } else {
              e = !typeName.Equals("long") && !typeName.Equals("bigint") && !typeName.Equals("int64");
              if (!e) {
                canonical = "long";
              } else {
                e = !typeName.Equals("real");
                if (!e) {
                  canonical = "float";
                } else {
                  e = !typeName.Equals("double") && !typeName.Equals("float");
                  if (!e) {
                    canonical = "double";
                  } else {
                    e = !typeName.Equals("decimal") && !typeName.Equals("numeric") && !typeName.Equals("number");
                    if (!e) {
                      canonical = "decimal";
                    } else {
                      e = !typeName.Equals("bool") && !typeName.Equals("boolean") && !typeName.Equals("bit");
                      if (!e) {
                        canonical = "boolean";
                      } else {
                        e = !typeName.StartsWith("datetime") && !typeName.Equals("timestamp");
                        if (!e) {
                          canonical = "datetime";
                        } else {
                          e = !typeName.StartsWith("date");
                          if (!e) {
                            canonical = "date";
                          } else {
                            e = !typeName.Equals("time");
                            if (!e) {
                              canonical = "time";
                            } else {
                              e = !typeName.Equals("guid") && !typeName.Equals("uuid");
                              if (!e) {
                                canonical = "uuid";
                              } else {
                                e = !typeName.Equals("binary");
                                if (!e) {
                                  canonical = "binary";
                                } else {
                                  e = !typeName.Equals("varbinary");
                                  if (!e) {
                                    canonical = "varbinary";
                                  } else {
                                    e = !typeName.Equals("longvarbinary");
                                    if (!e) {
                                      throw ExceptionFactory.w("sql:function", "{0} is not supported as a target type for CAST.", new object[] { typeName });
                                    }
                                    throw ExceptionFactory.w("sql:function", "Unknown datatype: {0}.", new object[] { typeName });
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      return (DataTypeMapper.I(canonical));
    }

    /// <summary> Gets the precision of the target data type specified. </summary>
    /// <param name="operands"> CAST function parameters, which consists of the value to be converted, the target data type and its size arguments. </param>
    /// <returns> The precision of the target data type. </returns>
    public static int ReadPrecision(object[] operands) {
      int precision;
      try {
        bool e = operands.Length >= 3;
        precision = e ? FunctionBase.l.Eq(operands[2], -1) : -1;
      } catch (Exception ex) {
        throw new Exception(ExceptionFormatter.H(ex));
      }
      return precision;
    }

    /// <summary> Gets the scale of the target data type specified. </summary>
    /// <param name="operands"> CAST function parameters, which consists of the value to be converted, the target data type and its size arguments. </param>
    /// <returns> The scale of the target data type. </returns>
    public static int ReadScale(object[] operands) {
      int scale;
      try {
        // Gets the target data type specified in the function.
        int type = ResolveTypeCode(operands);

        // Extracts the scale from the function.
        bool e = type != 6 && type != 17;
        if (!e) {
          e = operands.Length < 3;
          if (!e) {
            return FunctionBase.l.Eq(operands[2], -1);
          }
        } else {
          e = operands.Length < 4;
          if (!e) {
            return FunctionBase.l.Eq(operands[3], -1);
          }
        }
        scale = -1;
      } catch (Exception ex) {
        throw new Exception(ExceptionFormatter.H(ex));
      }
      return scale;
    }

    /// <summary> Converts a value to a timestamp, or to a time of day, applying the scale. </summary>
    /// <param name="operand"> The value to be converted. </param>
    /// <param name="scale"> The scale of the value to be converted. </param>
    /// <param name="asTime"> Whether the value is converted to a time of day. </param>
    /// <returns> Converted value. </returns>
    private object ConvertTimestamp(object operand, int scale, bool asTime) {
      object result;
      int divisor;

      bool e = !(operand is CacheEntry);
      if (!e) {
        CacheEntry stamp = (CacheEntry)operand;
        e = !asTime;
        if (!e) {
          e = scale != -1;
          if (!e) {
            result = DateValue.w(stamp.mm(), stamp.mp(), stamp.mK(), (int)(stamp.B() % 10000000L) * 100);
          } else if (scale > -1) {
            int nanos = (int)(stamp.B() % 10000000L) * 100;
            e = scale > 9;
            if (!e) {
              divisor = (int)Math.Pow(10d, 9 - scale);
              nanos = nanos / divisor * divisor;
            }
            result = DateValue.w(stamp.mm(), stamp.mp(), stamp.mK(), nanos);
          } else {
            throw ExceptionFactory.w("CAST", "The scale value '{0}' is invalid in CAST function.", new object[] { scale });
          }
        } else {
          e = scale != -1;
          if (!e) {
            operand = DateTimeFactory.w(stamp.mm(), stamp.mp(), stamp.mK(), stamp.mJ());

            // Preserve remaining fraction, otherwise it's lost.
            long remainder = stamp.B() % 10000L;
            e = remainder == 0L;
            if (!e) {
              ((CacheEntry)operand).k(remainder);
            }
            result = operand;
          } else if (scale > -1) {
            int ticks = (int)(stamp.B() % 10000000L);
            e = scale >= 7;
            if (!e) {
              divisor = (int)Math.Pow(10d, 7 - scale);
              ticks = ticks / divisor * divisor;
            }
            operand = DateTimeFactory.w(stamp.mm(), stamp.mp(), stamp.mK(), ticks / 10000);
            e = ticks % 10000 <= 0;
            if (!e) {
              ((CacheEntry)operand).k((long)(ticks % 10000));
            }
            result = operand;
          } else {
            throw ExceptionFactory.w("CAST", "The scale value '{0}' is invalid in CAST function.", new object[] { scale });
          }
        }
      } else {
        e = scale != -1;
        if (!e) {
          result = operand;
        } else if (scale > -1) {
          DateValue time = (DateValue)operand;
          int nanos = (int)time.ME();
          e = scale > 9;
          if (!e) {
            divisor = (int)Math.Pow(10d, 9 - scale);
            nanos = nanos / divisor * divisor;
          }
          result = DateValue.w(time.MO(), time.MM(), time.Mp(), nanos);
        } else {
          throw ExceptionFactory.w("CAST", "The scale value '{0}' is invalid in CAST function.", new object[] { scale });
        }
      }
      return result;
    }

    /// <summary> Gets the options used to recognize time literals. </summary>
    /// <returns> The cached parse options. </returns>
    private DateValue.DateParseOptions GetParseOptions() {
      bool e = m_parseOptions != null;
      if (!e) {
        m_parseOptions = DateValue.L();
        m_parseOptions.G = false;
      }
      return m_parseOptions;
    }
  }
}
