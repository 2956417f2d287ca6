/*
 * Implements the SQL CAST function. At plan time, BuildNode and GetTypeInfo turn the type name,
 * precision and scale arguments into a type code and a result column description. At run time,
 * Evaluate converts the first argument to that type. Both sides use one argument layout: index 0
 * is the value, 1 the target type name, 2 the precision and 3 the scale. MapTypeName, GetPrecision
 * and GetScale read that layout, and unknown or binary type names throw.
 */
namespace QueryEngine {
    using System.Data;

    internal class CastFunction2 : FunctionBase {
        /// <summary>
        /// Returned by AcceptsNulls; it is set only through the constructor and is false by
        /// default.
        /// </summary>
        private bool isoStr = false;

        public CastFunction2(bool isoStr) : base("CAST", -99, 2, 255) {
            this.isoStr = isoStr;
        }

        public CastFunction2() : this(false) {
        }

        /// <summary>
        /// Dispatches on the type code from MapTypeName. Each branch converts args[0] and returns
        /// the new value, and every branch returns null when the value itself is null.
        /// </summary>
        public override object Evaluate(EvaluationContextBase ctx, object[] args) {
            // With fewer than two arguments there is no target type, so null is returned at the
            // end.
            if (args != null && args.Length > 1) {
                int vt = CastFunction2.MapTypeName(args);
                int scale = CastFunction2.GetScale(args);
                object fval = args[0];
                if (fval == null) {
                    return null;
                } else if (vt == 5) {
                    // A value that is not a datetime is formatted to text and parsed through
                    // ConvertValue with type code 6 before the date parts are taken.
                    if (!(fval is DateTimeValue)) {
                        string str = DataValueConverter.Default.FormatValue(fval);
                        fval = DataValueConverter.Default.ConvertValue(str, 6, 0);
                    }
                    DateTimeValue dt = (DateTimeValue) fval;
                    // Only the three date components are kept, so any time of day is dropped.
                    return DataValueConverter.MakeDate(dt.p(), dt.B(), dt.M());
                } else if (vt == 17) {
                    // ReadLocalZone, read through S with false as its last argument, decides
                    // whether the time parts become a TimeValue or are passed to MakeEpochDate.
                    bool readLocalZone = S(ctx.GetProvider(), SettingKey.ReadLocalZone, false);

                    // A TimeValue is returned unchanged.
                    if (fval is TimeValue) {
                        return fval;
                    } else if (!(fval is DateTimeValue)) {
                        string str = DataValueConverter.Default.FormatValue(fval);
                        DateTimeValue dt = (DateTimeValue) DataValueConverter.Default.ConvertValue(str, 6, 0);
                        if (readLocalZone) {
                            return TimeValue.FromComponents(dt.FV(), dt.FE(),
                                dt.FS(), dt.FI());
                        } else {
                            return DataValueConverter.MakeEpochDate(dt.FV(), dt.FE(),
                                dt.FS(), dt.FI());
                        }
                    } else {
                        DateTimeValue dt = (DateTimeValue) fval;
                        if (readLocalZone) {
                            return TimeValue.FromComponents(dt.FV(), dt.FE(),
                                dt.FS(), dt.FI());
                        } else {
                            return DataValueConverter.MakeEpochDate(dt.FV(), dt.FE(),
                                dt.FS(), dt.FI());
                        }
                    }
                } else if (vt == 6) {
                    // A value that is not a datetime goes through the row converter's lx before it
                    // is truncated.
                    if (!(fval is DateTimeValue)) {
                        fval = ctx.GetRowConverter().lx(fval, null);
                    }

                    // In this branch the fractional-digit count comes from the third argument,
                    // args[2], and it stays -1 when that argument is absent.
                    scale = -1;
                    if (args.Length >= 3) {
                        scale = FunctionBase.ValueCast.lP(args[2], -1);
                    }

                    // Above 7 digits, or at -1, the value is returned untouched. Otherwise the
                    // number from g() is cut down to a multiple of 10^(7 - scale): scale 5 gives a
                    // divisor of 100, so 1234567 becomes 1234500.
                    if (scale > 7) {
                        return fval;
                    } else if (scale > 3) {
                        long tmp = ((DateTimeValue) fval).g();
                        int mod = (int) System.Math.Pow(10d, (double) (7 - scale));
                        long truncated = tmp / mod * mod;

                        return new DateTimeValue(truncated);
                    } else if (scale > -1) {
                        long tmp = ((DateTimeValue) fval).g();
                        int mod = (int) System.Math.Pow(10d,
                            (double) (7 - scale));

                        return new DateTimeValue(tmp / mod * mod);
                    } else {
                        return fval;
                    }
                } else if (vt == 7) { // numeric
                    int precision = CastFunction2.GetPrecision(args);
                    // A scale larger than the precision is rejected before the value is examined,
                    // for example decimal(3,5).
                    if (scale > precision) {
                        throw ErrorFactory.q("CAST",
                            "The scale should be less than or equal to the precision.",
                            new object[0]);
                    } else if (precision > -1) {
                        string str = DataValueConverter.Default.FormatValue(fval);
                        // A null or empty formatted value gives decimal zero.
                        if (str == null || str.Equals("")) {
                            return 0m;
                        } else {
                            bool signed = true;

                            if (str[0] == '-') {
                                signed = false;
                            }

                            int num = str.Length;
                            int beforeDecimalNum = 0;
                            bool beforeDecimal = true;
                            // The scan starts after a leading minus sign, so the sign is not
                            // counted as a digit.
                            int i = signed ? 0 : 1;

                            // count the digits before the decimal point, skipping the sign
                            for (; i < num; i++) {
                                // Every character before the first '.' is counted. "123.45" gives
                                // 3, and "-0.5" gives 0 because a lone leading zero is reset when
                                // the point is reached.
                                char c = str[i];
                                if (c == '.') {
                                    // a single leading zero does not count: "0.40" --> .40
                                    if ((beforeDecimalNum == 1) && (i - 1 >= 0) &&
                                        (str[i - 1] == '0')) {
                                        beforeDecimalNum = 0;
                                    }

                                    beforeDecimal = false;
                                } else if (beforeDecimal != true) {
                                    continue;
                                } else {
                                    beforeDecimalNum++;
                                }
                            }

                            // The whole-number digits must fit in the precision: 1234.5 cast to
                            // decimal(3,1) counts 4 digits and throws.
                            if (precision < beforeDecimalNum) {
                                throw ErrorFactory.q("CAST",
                                    "The precision '{0}' specified in the CAST function is invalid.",
                                    new object[] {
                                        precision
                                    });
                            }

                            // The formatted text is converted with the requested scale, and the
                            // result is cast to decimal.
                            decimal result = (decimal) ctx.GetRowConverter().yj(str, vt,
                                scale, null);

                            // An absent scale counts as 0 for the fit check and the rounding
                            // below.
                            if (scale == -1) {
                                scale = 0;
                            }

                            // The scale must fit in the digits left after the whole part: "123.45"
                            // with precision 5 leaves 2, so a scale of 3 throws.
                            if (scale > (precision - beforeDecimalNum)) {
                                throw ErrorFactory.q("CAST",
                                    "The scale '{0}' specified in the CAST function is invalid.",
                                    new object[] {
                                        scale
                                    });
                            } else {
                                // The value is rounded to the scale only when the provider's
                                // AppendZeroSuffixToDecimal value passes StringUtil.QX. Math.Round
                                // on a decimal rounds midpoints to even, so 2.345 at scale 2 gives
                                // 2.34.
                                if (StringUtil.QX(ctx.GetProvider().Hb(
                                    "AppendZeroSuffixToDecimal"), true)) {
                                    return System.Math.Round(result,
                                        scale);
                                } else {
                                    return result;
                                }
                            }
                        }
                    } else {
                        // Without a precision the value is converted as text with the requested
                        // scale, and no digit checks are made.
                        string str = DataValueConverter.Default.FormatValue(fval);
                        return DataValueConverter.Default.ConvertValue(str, vt, scale);
                    }
                } else if (vt == 12) { // bigint
                    // This branch and the int and smallint branches below floor the value as a
                    // double before converting, so 2.9 gives 2 and -2.5 gives -3. System.Convert
                    // throws OverflowException when the floored value is outside the target range.
                    string str = DataValueConverter.Default.FormatValue(fval);
                    double tmp = System.Convert.ToDouble(fval);
                    return System.Convert.ToInt64(System.Math.Floor(tmp));
                } else if (vt == 11) { // int
                    string str = DataValueConverter.Default.FormatValue(fval);
                    double tmp = System.Convert.ToDouble(fval);
                    return System.Convert.ToInt32(System.Math.Floor(tmp));
                } else if (vt == 10) { // smallint
                    string str = DataValueConverter.Default.FormatValue(fval);
                    double tmp = System.Convert.ToDouble(fval);
                    return System.Convert.ToInt16(System.Math.Floor(tmp));
                } else if (vt == 16) { // char, varchar
                    // A datetime is formatted according to Fw(). A value of 1 gives yyyy-MM-dd. A
                    // value of 2 gives HH:mm:ss.fff when FI() is nonzero and an empty pattern
                    // otherwise. Any other value gives the default text form.
                    if(fval is DateTimeValue) {
                        DateTimeValue dt = (DateTimeValue) fval;

                        if(1 == dt.Fw()) {
                            return dt.rD("yyyy-MM-dd");
                        } else if(2 == dt.Fw()) {
                            if(dt.FI() != 0) {
                                return dt.rD("HH:mm:ss.fff");
                            } else {
                                return dt.rD("");
                            }
                        } else {
                            return DataValueConverter.Default.FormatValue(dt);
                        }
                    } else if (fval is byte[]) {
                        // Byte arrays are decoded with code page 1252, one character per byte.
                        return System.Text.Encoding.GetEncoding(1252)
                            .GetString((byte[]) fval);
                    } else {
                        return DataValueConverter.Default.FormatValue(fval);
                    }
                } else if (vt == 9) { // Guid
                    string str = DataValueConverter.Default.FormatValue(fval).Trim();
                    // A 32-character value is split at offsets 8, 12, 16 and 20 and joined with
                    // hyphens into the 8-4-4-4-12 form. Any other length is returned trimmed but
                    // otherwise unchanged.
                    if (str.Length == 32) {
                        string part1 = StringUtil2.C(str, 0, 8);
                        string part2 = StringUtil2.C(str, 8, 12);
                        string part3 = StringUtil2.C(str, 12, 16);
                        string part4 = StringUtil2.C(str, 16, 20);
                        string part5 = StringUtil2.S(str, 20);
                        str = part1 + "-" + part2 + "-" + part3 +
                            "-" + part4 + "-" + part5;
                    }
                    return str;
                } else {
                    // Every other type code goes through the shared text conversion with the
                    // requested scale.
                    string str = DataValueConverter.Default.FormatValue(fval);
                    return DataValueConverter.Default.ConvertValue(str, vt, scale);
                }
            } else {
                return null;
            }
        }

        /// <summary>
        /// Builds the result column at plan time. Only the handles of the type, precision and scale
        /// arguments are read; args[0] stays null because MapTypeName, GetPrecision and GetScale
        /// never look at it.
        /// </summary>
        public override IProvider BuildNode(IProvider[] exps) {
            int len = exps.Length;
            object[] args = new object[exps.Length];
            bool html = false;

            // The result column is marked hidden when the first argument's item is hidden.
            if (len >= 1 && exps[0].GetItem() != null) {
                html = exps[0].GetItem().IsHidden();
            }

            if (len >= 2 && exps[1].GetHandle() != null) {
                args[1] = exps[1].GetHandle().O();
            }

            if (len >= 3 && exps[2].GetHandle() != null) {
                args[2] = exps[2].GetHandle().O();
            }

            if (len >= 4 && exps[3].GetHandle() != null) {
                args[3] = exps[3].GetHandle().O();
            }

            int vt = CastFunction2.MapTypeName(args);
            int precision = CastFunction2.GetPrecision(args);

            // A precision or scale reported as -1 falls back to the default that ColumnTypeMapper
            // gives for the type code.
            if (precision < 0) {
                precision = ColumnTypeMapper.t(vt);
            }

            int scale = CastFunction2.GetScale(args);

            if (scale < 0) {
                scale = ColumnTypeMapper.W(vt);
            }

            int size = ColumnTypeMapper.p(vt, precision);

            ExtendedDescriptor gt = new ExtendedDescriptor(-1, "", "", "", "", "CAST", "CAST",
                vt, 0, precision, size, scale, false, false, false, true,
                true, html, false, null, null, null);

            IProvider func = new ConnectionContext(gt, null);
            return func;
        }

        public override bool AcceptsNulls() {
            bool res = isoStr;
            return res;
        }

        public override bool IsScalar() {
            bool res = true;
            return res;
        }

        /// <summary>
        /// Reads type, precision and scale from the parsed argument expressions into the same index
        /// layout that Evaluate uses. It returns them as {type code, precision, scale}, with -1
        /// where the argument list is too short.
        /// </summary>
        public static int[] GetTypeInfo(RoutineReference ctx) {
            ColumnList<ExpressionBase> expr = ctx.GetArguments();
            object[] _args = new object[expr.C()];

            if (expr.C() >= 2)
                _args[1] = expr.t(1).be().i(null);

            if (expr.C() >= 3)
                _args[2] = expr.t(2).be().a(-1);

            if (expr.C() >= 4)
                _args[3] = expr.t(3).be().a(-1);

            int[] vs =
                {
                    CastFunction2.MapTypeName(_args), CastFunction2.GetPrecision(_args), CastFunction2.GetScale(_args)
                };

            return vs;
        }

        /// <summary>
        /// Tests the normalized args[1] name in order, so the order matters: "datetime" prefixes
        /// are checked before "date" prefixes, and any name starting with "int" or "short" maps to
        /// int or short. Binary names and unknown names throw instead of returning a code.
        /// </summary>
        public static int MapTypeName(object[] _args) {
            string stype = StringUtil.ck((string) _args[1]);
            string type = null;

            if (stype.Equals("varchar") || stype.Equals("string") ||
                stype.Equals("nvarchar") || stype.Equals("nchar") ||
                stype.Equals("char")) {
                type = "string";
            } else if (stype.Equals("tinyint")) {
                type = "tinyint";
            } else if (stype.StartsWith("short") ||
                stype.Equals("smallint")) {
                type = "short";
            } else if (stype.StartsWith("int")) {
                type = "int";
            } else if (stype.Equals("long") ||
                stype.Equals("bigint")) {
                type = "long";
            } else if (stype.Equals("real")) {
                type = "float";
            } else if (stype.Equals("double") || stype.Equals("float")) {
                type = "double";
            } else if (stype.Equals("decimal") || stype.Equals("numeric") ||
                stype.Equals("number")) {
                type = "decimal";
            } else if (stype.Equals("bool") || stype.Equals("boolean")) {
                type = "boolean";
            } else if (stype.StartsWith("datetime") ||
                stype.Equals("timestamp")) {
                type = "datetime";
            } else if (stype.StartsWith("date")) {
                type = "date";
            } else if (stype.Equals("time")) {
                type = "time";
            } else if (stype.Equals("guid") || stype.Equals("uuid")) {
                type = "uuid";
            } else if (stype.Equals("binary") || stype.Equals("varbinary") ||
                stype.Equals("longvarbinary")) {
                throw ErrorFactory.q("sql:function",
                    "{0} is not supported as a target type for CAST.",
                    new object[] { stype });
            } else {
                throw ErrorFactory.q("sql:function", "Unknown datatype: {0}.",
                    new object[] { stype });
            }

            int typev = SchemaHelper.GetTypeCode(type);
            return typev;
        }

        /// <summary>
        /// Reads the third argument as an int, or -1 when there are fewer than three. Any
        /// conversion error is rethrown as a plain System.Exception with the formatted message.
        /// </summary>
        public static int GetPrecision(object[] _args) {
            try {
                return _args.Length >= 3 ? FunctionBase.ValueCast.lP(_args[2], -1) : -1;
            } catch (System.Exception ex) {
                throw new System.Exception(ExceptionFormatter.R(ex));
            }
        }

        /// <summary>
        /// Works like GetPrecision but reads the fourth argument.
        /// </summary>
        public static int GetScale(object[] _args) {
            try {
                return _args.Length >= 4 ? FunctionBase.ValueCast.lP(_args[3], -1) : -1;
            } catch (System.Exception ex) {
                throw new System.Exception(ExceptionFormatter.R(ex));
            }
        }
    }
}
