/*
 * Turns function expressions into BigQuery SQL text. RenderFunction is the entry point: it
 * compares a name string against a fixed set of function names, checks args.t() against the count
 * each branch expects, and builds the output with an IndentBuilder. Most arguments go through
 * CastTo so that BigQuery receives an explicitly typed operand. Date-part arguments pass through
 * GetDatePartName, NormalizeDatePart, NormalizeIntervalPart and WeekPart, in that order. CAST,
 * CONCAT and EXPR are handed to their own helpers. Any argument-count mismatch or unsupported
 * conversion throws a BigQueryException rather than returning partial SQL.
 */
using System;
using System.Data.Common;

namespace BigQueryConnector {
	/// <summary>
	/// Holds no state besides the writer and database passed to the constructor, so one instance
	/// can render any number of functions in turn.
	/// </summary>
	internal class BigQueryFunctionTranslator {
		// Methods
		public BigQueryFunctionTranslator(SqlWriterBase writer, NullDatabase database) {
			// Operand text in every branch comes from this writer, so it must be set before any
			// Render method is called; the constructor does not check it for null.
			this.writer = writer;
			// Only RenderCast and the safe_cast branch use the database, calling SS on the type
			// name.
			this.database = database;
		}

		/// <summary>
		/// Wraps an operand in an explicit BigQuery conversion. "JSON" is the only special case: it
		/// becomes TO_JSON(x), because it is handled apart from CAST. Any other type name gives
		/// CAST(x AS type); for example, typeName "INT64" yields "CAST(" + writer.bY(operand) + "
		/// AS INT64)". The comparison is exact and case-sensitive, so "json" falls into the CAST
		/// path.
		/// </summary>
		private string CastTo(ConditionOperand operand, string typeName)
		{
			string str;
			bool flag = !typeName.Equals("JSON");
			if (!flag) {
				str = ("TO_JSON(" + this.writer.bY(operand)) + ")";
			} else {
				string[] parts = new string[] { "CAST(", this.writer.bY(operand), " AS ", typeName, ")" };
				str = string.Concat(parts);
			}
			return str;
		}

		/// <summary>
		/// Builds EXTRACT(part FROM CAST(x AS DATETIME)). The raw part is normalized first, so "dw"
		/// becomes DAYOFWEEK. When weekStart is given, WeekPart turns WEEK into WEEK(start). For
		/// example, RenderFunction's "month" on column c gives "EXTRACT(MONTH FROM CAST(c AS
		/// DATETIME))". NormalizeDatePart throws for an unknown part.
		/// </summary>
		private string ExtractDatePart(string part, ConditionOperand operand, string weekStart)
		{
			IndentBuilder builder = new IndentBuilder();
			builder.YH("EXTRACT(");
			string datePart = this.NormalizeDatePart(part);
			builder.YH(this.WeekPart(datePart, weekStart)).YH(" FROM ");
			builder.YH(this.CastTo(operand, "DATETIME"));
			builder.YH(")");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Takes only an already-normalized uppercase part. DATETIME_ADD, DATETIME_DIFF and
		/// DATETIME_TRUNC get DAY in place of DAYOFWEEK and DAYOFYEAR, because both of those mean a
		/// step of one day. Every other value is returned unchanged.
		/// </summary>
		private string NormalizeIntervalPart(string part)
		{
			string str;
			bool flag = !part.Equals("DAYOFWEEK");
			if (!flag) {
				str = "DAY";
			} else {
				flag = !part.Equals("DAYOFYEAR");
				if (!flag) {
					str = "DAY";
				} else {
					str = part;
				}
			}
			return str;
		}

		/// <summary>
		/// Only the exact uppercase "WEEK" can gain a start day. Otherwise, or when
		/// StringUtils.bJ(weekStart) is true, the part is returned as it is. For example, ("WEEK",
		/// "MONDAY") gives "WEEK(MONDAY)" whenever bJ is false for "MONDAY", and ("DAY", "MONDAY")
		/// stays "DAY".
		/// </summary>
		private string WeekPart(string part, string weekStart)
		{
			string str;
			bool flag = !part.Equals("WEEK") || StringUtils.bJ(weekStart);
			if (!flag) {
				str = "WEEK(" + weekStart + ")";
			} else {
				str = part;
			}
			return str;
		}

		/// <summary>
		/// Renders CAST(value, type). The second argument's literal text is the type name, mapped
		/// through database.SS. The branch then depends on args.D(0).iq(). When that is true, the
		/// first argument's LiteralData kind decides whether the conversion is written directly as
		/// a BigQuery literal. When it is false, or for any kind not listed, the result is a plain
		/// CastTo.
		/// </summary>
		private string RenderCast(Bar function)
		{
			ExpressionList<ConditionOperand> args = function.h();
			// At least two arguments are needed because D(1) is read below; any extra arguments
			// are ignored.
			bool flag = args.t() >= 2;
			if (!flag) {
				throw new BigQueryException("GoogleBigQuery", "CAST function requires two parameters");
			}
			// v("") supplies an empty type name when the second argument has no text.
			string typeName = args.D(1).iY().v("");
			typeName = database.SS(typeName);
			flag = !args.D(0).iq();
			string result;
			if (!flag) {
				LiteralData literal = args.D(0).iY();
				// The folded literals below depend on typeName being in the exact uppercase form
				// these comparisons use, for example "INT64", "FLOAT64" or "NUMERIC".
				switch (literal.D()) {
					case LiteralKind.Null:
						{
							// A NULL literal stays NULL whatever the target type.
							result = "NULL";
							break;
						}
					case LiteralKind.String:
						{
							flag = !typeName.Equals("STRING");
							if (!flag) {
								result = this.writer.ij(new Literal(literal));
							} else {
								flag = !typeName.Equals("INT64");
								if (!flag) {
									// The C# (int) cast truncates toward zero, so 3.9 becomes "3"
									// and -3.9 becomes "-3". Values beyond the int range do not
									// give a meaningful result.
									double number = literal.G(0);
									result = (((int)number)).ToString();
								} else {
									flag = !typeName.Equals("FLOAT64");
									if (!flag) {
										double number = literal.G(0);
										result = number.ToString();
									} else {
										flag = !typeName.Equals("NUMERIC");
										if (!flag) {
											double number = literal.G(0);
											result = ("NUMERIC '" + number) + "'";
										} else {
											flag = !typeName.Equals("BOOL");
											if (!flag) {
												bool boolValue = literal.m(false);
												result = boolValue ? "TRUE" : "FALSE";
											} else {
												flag = !typeName.Equals("DATE");
												if (!flag) {
													// The date targets format the value from
													// literal.t(null). DATE uses the pattern yyyy-MM-dd,
													// so a date written as 2020-03-05 would be emitted
													// as DATE '2020-03-05'. TIME, DATETIME and TIMESTAMP
													// pass an empty format to Rq.
													CacheableResult dateValue = literal.t(null);
													result = ("DATE '" + dateValue.Rq("yyyy-MM-dd")) + "'";
												} else {
													flag = !typeName.Equals("TIME");
													if (!flag) {
														CacheableResult dateValue = literal.t(null);
														result = ("TIME '" + dateValue.Rq("")) + "'";
													} else {
														flag = !typeName.Equals("DATETIME");
														if (!flag) {
															CacheableResult dateValue = literal.t(null);
															result = ("DATETIME '" + dateValue.Rq("")) + "'";
														} else {
															flag = !typeName.Equals("TIMESTAMP");
															if (!flag) {
																CacheableResult dateValue = literal.t(null);
																result = ("TIMESTAMP '" + dateValue.Rq("")) + "'";
															} else {
																// A string literal going to any other type is left
																// for BigQuery to convert at run time.
																result = this.CastTo(args.D(0), typeName);
															}
														}
													}
												}
											}
										}
									}
								}
							}
							break;
						}
					case LiteralKind.Boolean:
						{
							flag = !typeName.Equals("BOOL");
							if (!flag) {
								result = this.writer.ij(new Literal(literal));
							} else {
								flag = !typeName.Equals("INT64");
								if (!flag) {
									bool boolValue = literal.m(false);
									// A boolean converts to INT64 as 1 or 0. Every target other
									// than BOOL and INT64 throws.
									result = boolValue ? "1" : "0";
								} else {
									throw new BigQueryException("BigQuery", ("Unsupported CAST from BOOL to " + typeName));
								}
							}
							break;
						}
					case LiteralKind.Number:
						{
							flag = !typeName.Equals("INT64");
							if (!flag) {
								double number = literal.G(0);
								result = (((int)number)).ToString();
							} else {
								flag = !typeName.Equals("FLOAT64");
								if (!flag) {
									double number = literal.G(0);
									// Unlike the string case, a numeric literal cast to FLOAT64
									// stays wrapped in an explicit CAST.
									result = ("CAST(" + number) + " AS FLOAT64)";
								} else {
									flag = !typeName.Equals("NUMERIC");
									if (!flag) {
										double number = literal.G(0);
										result = ("NUMERIC '" + number) + "'";
									} else {
										flag = !typeName.Equals("BOOL");
										if (!flag) {
											double number = literal.G(0);
											// Only an exact 0.0 gives FALSE; any other value, such
											// as 0.5 or -1, gives TRUE.
											result = (number == 0.0) ? "FALSE" : "TRUE";
										} else {
											flag = !typeName.Equals("STRING");
											if (!flag) {
												string text = literal.v(null);
												// StringUtils.hf on the literal's text picks the
												// form of the number to quote: the integer from
												// literal.D(0) when hf is true, the double from
												// literal.G(0) when it is false.
												flag = !StringUtils.hf(text);
												if (!flag) {
													int integer = literal.D(0);
													result = ("'" + integer) + "'";
												} else {
													double number = literal.G(0);
													result = ("'" + number) + "'";
												}
											} else {
												throw new BigQueryException("BigQuery", ("Unsupported CAST from number to " + typeName));
											}
										}
									}
								}
							}
							break;
						}
					case LiteralKind.DateTime:
						{
							flag = !typeName.Equals("STRING");
							if (!flag) {
								CacheableResult dateValue = literal.t(null);
								// For STRING, the date value's ToString() output is used directly.
								// The other date targets use the same literal forms as the
								// string-literal case.
								result = dateValue.ToString();
							} else {
								flag = !typeName.Equals("DATE");
								if (!flag) {
									CacheableResult dateValue = literal.t(null);
									result = ("DATE '" + dateValue.Rq("yyyy-MM-dd")) + "'";
								} else {
									flag = !typeName.Equals("TIME");
									if (!flag) {
										CacheableResult dateValue = literal.t(null);
										result = ("TIME '" + dateValue.Rq("")) + "'";
									} else {
										flag = !typeName.Equals("DATETIME");
										if (!flag) {
											CacheableResult dateValue = literal.t(null);
											result = ("DATETIME '" + dateValue.Rq("")) + "'";
										} else {
											flag = !typeName.Equals("TIMESTAMP");
											if (!flag) {
												CacheableResult dateValue = literal.t(null);
												result = ("TIMESTAMP '" + dateValue.Rq("")) + "'";
											} else {
												// Any datetime target not listed throws rather than
												// falling back to CAST.
												throw new BigQueryException("BigQuery", ("Unsupported CAST from datetime to " + typeName));
											}
										}
									}
								}
							}
							break;
						}
					default:
						{
							result = this.CastTo(args.D(0), typeName);
							break;
						}
				}
			} else {
				result = this.CastTo(args.D(0), typeName);
			}
			return result;
		}

		/// <summary>
		/// Every argument is joined inside CONCAT(...), with ", " written before each one except
		/// the first. Arguments that are not Literal objects are wrapped in CAST(... AS STRING).
		/// For Literal arguments whose kind is not String, the text from v(null) is escaped and put
		/// in single quotes. String-kind literals are written as the writer renders them. No
		/// argument count is checked, so zero arguments give "CONCAT()".
		/// </summary>
		private string RenderConcat(Bar function)
		{
			ExpressionList<ConditionOperand> args = function.h();
			IndentBuilder builder = new IndentBuilder();
			builder.YH("CONCAT(");
			for (int index = 0; index < args.t(); index++) {
				bool flag = index <= 0;
				if (!flag) {
					builder.YH(", ");
				}
				ConditionOperand arg = args.D(index);
				flag = !(arg is Literal);
				if (!flag) {
					LiteralData literal = arg.iY();
					flag = literal.D() == LiteralKind.String;
					if (!flag) {
						string text = literal.v(null);
						builder.YH("'");
						builder.YH(EscapeStringLiteral(text));
						builder.YH("'");
					} else {
						builder.YH(this.writer.bY(arg));
					}
				} else {
					builder.YH(this.CastTo(arg, "STRING"));
				}
			}
			builder.YH(")");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Expects args.t() to be exactly 3: a constant operator text followed by two operands. The
		/// operator text goes through OperatorFactory.E to get an ArithmeticOp, and the writer
		/// renders a new BinaryExpr built from that op and operands 1 and 2. The first argument
		/// must be a Literal, so the operator is fixed when the SQL is generated.
		/// </summary>
		public string RenderExpr(Bar function)
		{
			ExpressionList<ConditionOperand> args = function.h();
			bool flag = args.t() == 3;
			if (!flag) {
				throw new BigQueryException("GoogleBigQuery", "EXPR function requires one parameter");
			}
			flag = args.D(0) is Literal;
			if (!flag) {
				throw new BigQueryException("GoogleBigQuery", "EXPR function operator must be constant");
			}
			string operatorText = args.D(0).iY().v(null);
			ArithmeticOp op = OperatorFactory.E(operatorText);
			BinaryExpr expression = new BinaryExpr(op, args.D(1), args.D(2));
			string result = this.writer.nZ(expression);
			return result;
		}

		/// <summary>
		/// Joins the two sides of a BinaryExpr, taken from X() and h(), as CONCAT(CAST(left AS
		/// STRING), CAST(right AS STRING)). Because both sides are cast, mixed-type operands can
		/// still be concatenated.
		/// </summary>
		public string RenderConcatOperands(BinaryExpr expression)
		{
			IndentBuilder builder = new IndentBuilder();
			builder.YH("CONCAT(");
			builder.YH(this.CastTo(expression.X(), "STRING"));
			builder.YH(", ").YH(this.CastTo(expression.h(), "STRING"));
			builder.YH(")");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Tests names one after another, and the first match returns at once. The order among
		/// distinct names does not change the output, but new names must be added before the
		/// fallback at the end. All comparisons are exact, against lowercase names.
		/// </summary>
		public string RenderFunction(Bar function)
		{
			string name = StringUtils.ho(function.p());
			ExpressionList<ConditionOperand> args = function.h();
			IndentBuilder builder = new IndentBuilder();
			// These are the single-argument date-part extractors. The function name is itself the
			// part, so "isoweek" becomes EXTRACT(ISOWEEK FROM CAST(x AS DATETIME)). No week start
			// is passed, so WEEK is never given a start day here.
			bool flag = !name.Equals("year") && !name.Equals("isoyear") && !name.Equals("dayofyear") && !name.Equals("quarter") && !name.Equals("month") && !name.Equals("dayofmonth") && !name.Equals("week") && !name.Equals("isoweek") && !name.Equals("dayofweek") && !name.Equals("day") && !name.Equals("hour") && !name.Equals("minute") && !name.Equals("second");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", ("Date function " + name) + " requires 1 parameter");
				}
				builder.YH(this.ExtractDatePart(name, args.D(0), null));
				return builder.ToString();
			}
			flag = !name.Equals("dateadd");
			if (!flag) {
				flag = args.t() == 3;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "DATEADD function requires two parameters");
				}
				// Argument order is (part, amount, date). For example, dateadd('dw', 3, d)
				// normalizes dw to DAYOFWEEK, narrows it to DAY, and emits "DATETIME_ADD(CAST(d AS
				// DATETIME), INTERVAL CAST(3 AS INT64) DAY)".
				builder.YH("DATETIME_ADD(");
				builder.YH(this.CastTo(args.D(2), "DATETIME"));
				builder.YH(", INTERVAL ").YH(this.CastTo(args.D(1), "INT64"));
				builder.YH(" ").YH(this.NormalizeIntervalPart(this.NormalizeDatePart(GetDatePartName(args.D(0)))));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("datediff");
			if (!flag) {
				flag = args.t() == 3 || args.t() == 4;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "DATEDIFF function requires three or four parameters");
				}
				// Argument order is (part, start, end, optional week start). The end, D(2), is
				// written first and the start, D(1), second, which matches DATETIME_DIFF(end,
				// start, part). The fourth argument, when present, supplies the start day used by
				// WeekPart.
				builder.YH("DATETIME_DIFF(");
				builder.YH(this.CastTo(args.D(2), "DATETIME"));
				builder.YH(", ").YH(this.CastTo(args.D(1), "DATETIME"));
				string weekStart = (args.t() == 4) ? args.D(3).iY().v("") : null;
				string datePart = this.NormalizeIntervalPart(this.NormalizeDatePart(GetDatePartName(args.D(0))));
				builder.YH(", ");
				builder.YH(this.WeekPart(datePart, weekStart));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("date_trunc2");
			if (!flag) {
				flag = args.t() == 2 || args.t() == 3;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "DATE_TRUNC2 function requires two parameters");
				}
				// The optional third argument is a week start; with two arguments weekStart is
				// null and the part is emitted as it is.
				string weekStart = (args.t() == 3) ? args.D(2).iY().v("") : null;
				string datePart = this.NormalizeIntervalPart(this.NormalizeDatePart(GetDatePartName(args.D(0))));
				builder.YH("DATETIME_TRUNC(");
				builder.YH(this.CastTo(args.D(1), "DATETIME"));
				builder.YH(", ");
				builder.YH(this.WeekPart(datePart, weekStart));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("datename");
			string result;
			if (!flag) {
				flag = args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "DATENAME function requires two parameters");
				}
				// Only NormalizeDatePart is applied here, so DAYOFWEEK and DAYOFYEAR keep their
				// own FORMAT_DATETIME codes (%A and %j) instead of being narrowed to DAY. A
				// normalized part with no code listed leaves the format empty.
				string datePart = this.NormalizeDatePart(GetDatePartName(args.D(0)));
				string format = "";
				flag = !datePart.Equals("YEAR");
				if (!flag) {
					format = "%Y";
				} else {
					flag = !datePart.Equals("QUARTER");
					if (!flag) {
						format = "%Q";
					} else {
						flag = !datePart.Equals("MONTH");
						if (!flag) {
							format = "%B";
						} else {
							flag = !datePart.Equals("DAYOFYEAR");
							if (!flag) {
								format = "%j";
							} else {
								flag = !datePart.Equals("DAY");
								if (!flag) {
									format = "%d";
								} else {
									flag = !datePart.Equals("WEEK");
									if (!flag) {
										format = "%W";
									} else {
										flag = !datePart.Equals("DAYOFWEEK");
										if (!flag) {
											format = "%A";
										} else {
											flag = !datePart.Equals("HOUR");
											if (!flag) {
												format = "%H";
											} else {
												flag = !datePart.Equals("MINUTE");
												if (!flag) {
													format = "%M";
												} else {
													flag = !datePart.Equals("SECOND");
													if (!flag) {
														format = "%S";
													} else {
														flag = !datePart.Equals("MILLISECOND");
														if (!flag) {
															format = "%E3S";
														} else {
															flag = !datePart.Equals("MICROSECOND");
															if (!flag) {
																format = "%E6S";
															} else {
																flag = !datePart.Equals("ISOWEEK");
																if (!flag) {
																	format = "%V";
																} else {
																	flag = !datePart.Equals("ISOYEAR");
																	if (!flag) {
																		format = "%G";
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
				// LTRIM strips leading zeros, so "05" becomes "5". The CASE turns a value that was
				// all zeros, such as minute "00" trimmed to "", back into "0". The formatted
				// expression is written twice, so the date argument appears twice in the SQL.
				string formatted = "LTRIM(FORMAT_DATETIME('" + format + "', ";
				formatted = formatted + this.CastTo(args.D(1), "DATETIME");
				formatted = formatted + "), '0')";
				builder.YH("(CASE WHEN ");
				builder.YH(formatted);
				builder.YH(" = '' THEN '0' ELSE ");
				builder.YH(formatted);
				builder.YH(" END)");
				return builder.ToString();
			}
			flag = !name.Equals("datepart");
			if (!flag) {
				flag = args.t() == 2 || args.t() == 3;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "DATEPART function requires two or three parameters");
				}
				// The raw part is passed on, and ExtractDatePart normalizes it.
				// NormalizeIntervalPart is not applied, so DAYOFWEEK and DAYOFYEAR reach EXTRACT
				// unchanged.
				string weekStart = (args.t() == 3) ? args.D(2).iY().v("") : null;
				string datePart = GetDatePartName(args.D(0));
				builder.YH(this.ExtractDatePart(datePart, args.D(1), weekStart));
				return builder.ToString();
			}
			flag = !name.Equals("date_diff") && !name.Equals("datetime_diff") && !name.Equals("timestamp_diff");
			if (!flag) {
				flag = args.t() == 3;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", (name.ToUpper() + " function requires three parameters"));
				}
				// These names already exist in BigQuery, so the name and the arguments are written
				// as they are. The part comes last, from D(2), without normalization. The same
				// holds for the trunc and last_day branches that follow.
				builder.YH(name);
				builder.YH("(");
				builder.YH(this.writer.bY(args.D(0)));
				builder.YH(",");
				builder.YH(this.writer.bY(args.D(1)));
				builder.YH(",");
				builder.YH(GetDatePartName(args.D(2)));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("date_trunc") && !name.Equals("datetime_trunc") && !name.Equals("timestamp_trunc");
			if (!flag) {
				flag = args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", (name.ToUpper() + " function requires two parameters"));
				}
				builder.YH(name);
				builder.YH("(");
				builder.YH(this.writer.bY(args.D(0)));
				builder.YH(",");
				builder.YH(GetDatePartName(args.D(1)));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("last_day");
			if (!flag) {
				flag = args.t() == 1 || args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", (name.ToUpper() + " function requires one or two parameters"));
				}
				builder.YH(name);
				builder.YH("(");
				builder.YH(this.writer.bY(args.D(0)));
				// The date part is appended only when a second argument is present.
				flag = args.t() != 2;
				if (!flag) {
					builder.YH(",");
					builder.YH(GetDatePartName(args.D(1)));
				}
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("datefromparts");
			if (!flag) {
				flag = args.t() == 3;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "DATEFROMPARTS function requires three parameters");
				}
				builder.YH("DATE(");
				// Each of year, month and day is cast to INT64, so BigQuery's DATE(y, m, d)
				// accepts string or float inputs.
				builder.YH(this.CastTo(args.D(0), "INT64"));
				builder.YH(", ").YH(this.CastTo(args.D(1), "INT64"));
				builder.YH(", ").YH(this.CastTo(args.D(2), "INT64"));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("current_date") && !name.Equals("current_time") && !name.Equals("current_timestamp");
			if (!flag) {
				// No argument count is checked; any arguments are dropped and empty parentheses
				// are written.
				builder.YH(name).YH("()");
				return builder.ToString();
			}
			flag = !name.Equals("left");
			if (!flag) {
				flag = args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "LEFT function requires two parameters");
				}
				builder.YH("LEFT(");
				builder.YH(this.CastTo(args.D(0), "STRING"));
				builder.YH(", ");
				builder.YH(this.CastTo(args.D(1), "INT64"));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("right");
			if (!flag) {
				flag = args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "RIGHT function requires two parameters");
				}
				builder.YH("RIGHT(");
				builder.YH(this.CastTo(args.D(0), "STRING"));
				builder.YH(", ");
				builder.YH(this.CastTo(args.D(1), "INT64"));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("ascii");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "ASCII function requires one parameter");
				}
				builder.YH("ASCII(");
				builder.YH(this.CastTo(args.D(0), "STRING"));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("char") && !name.Equals("unicode");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "CHAR and UNICODE functions require one parameter");
				}
				// Both names map to CHR, which takes an INT64 code point.
				builder.YH("CHR(");
				builder.YH(this.CastTo(args.D(0), "INT64"));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("substring");
			if (!flag) {
				flag = args.t() == 2 || args.t() == 3;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "SUBSTRING function requires two or three parameters");
				}
				builder.YH("SUBSTR(");
				builder.YH(this.CastTo(args.D(0), "STRING"));
				builder.YH(", ").YH(this.CastTo(args.D(1), "INT64"));
				// The length argument is written only when a third argument exists; otherwise
				// SUBSTR runs to the end of the string.
				flag = args.t() != 3;
				if (!flag) {
					builder.YH(", ").YH(this.CastTo(args.D(2), "INT64"));
				}
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("startswith");
			if (!flag) {
				flag = args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "STARTSWITH function requires three parameters");
				}
				builder.YH("STARTS_WITH(");
				builder.YH(this.CastTo(args.D(0), "STRING"));
				builder.YH(", ").YH(this.CastTo(args.D(1), "STRING"));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("endswith");
			if (!flag) {
				flag = args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "ENDSWITH function requires three parameters");
				}
				builder.YH("ENDS_WITH(");
				builder.YH(this.CastTo(args.D(0), "STRING"));
				builder.YH(", ").YH(this.CastTo(args.D(1), "STRING"));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("space");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "SPACE function requires one parameter");
				}
				builder.YH("REPEAT(' ', ");
				builder.YH(this.CastTo(args.D(0), "INT64"));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("len");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "LEN function requires one parameter");
				}
				builder.YH("LENGTH(");
				builder.YH(this.CastTo(args.D(0), "STRING"));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("contains");
			if (!flag) {
				flag = args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "CONTAINS function requires one parameter");
				}
				// STRPOS returns 0 when the substring is absent, so comparing with 0 turns the
				// position into a boolean.
				builder.YH("(STRPOS(");
				builder.YH(this.CastTo(args.D(0), "STRING"));
				builder.YH(",").YH(this.CastTo(args.D(1), "STRING"));
				builder.YH(")!=0)");
				return builder.ToString();
			}
			flag = !name.Equals("concat");
			if (!flag) {
				builder.YH(this.RenderConcat(function));
				return builder.ToString();
			}
			flag = !name.Equals("locate") && !name.Equals("position");
			if (!flag) {
				flag = !name.Equals("locate");
				if (!flag) {
					flag = args.t() == 2 || args.t() == 3;
					if (!flag) {
						throw new BigQueryException("GoogleBigQuery", "LOCATE function requires 2 or 3 parameters");
					}
				} else {
					flag = args.t() == 2;
					if (!flag) {
						throw new BigQueryException("GoogleBigQuery", "POSITION function requires 2");
					}
				}
				// INSTR takes (haystack, needle), while these functions pass (needle, haystack),
				// so D(1) is written before D(0). Only locate may have a third start-position
				// argument; position must have exactly two.
				builder.YH("INSTR(");
				builder.YH(this.CastTo(args.D(1), "STRING"));
				builder.YH(", ");
				builder.YH(this.CastTo(args.D(0), "STRING"));
				flag = args.t() != 3;
				if (!flag) {
					builder.YH(", ");
					builder.YH(this.CastTo(args.D(2), "INT64"));
				}
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("expr");
			if (!flag) {
				result = this.RenderExpr(function);
				return result;
			}
			flag = !name.Equals("negate");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "NEGATE function requires one parameter");
				}
				// Wrapping the operand in parentheses keeps a negated compound expression such as
				// a - b correct.
				builder.YH("-(").YH(this.writer.bY(args.D(0))).YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("stdev");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "STDEV function requires one parameter");
				}
				builder.YH("STDDEV(").YH(this.writer.bY(args.D(0))).YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("stdevp");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "STDEVP function requires one parameter");
				}
				builder.YH("STDDEV_POP(").YH(this.writer.bY(args.D(0))).YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("var");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "VAR function requires one parameter");
				}
				builder.YH("VARIANCE(").YH(this.writer.bY(args.D(0))).YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("varp");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "VARP function requires one parameter");
				}
				builder.YH("VAR_POP(").YH(this.writer.bY(args.D(0))).YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("cot");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "COT function requires one parameter");
				}
				// Returns NULL instead of dividing by zero when TAN is 0. The operand is rendered
				// twice, so its SQL appears twice.
				builder.YH("(CASE WHEN TAN(").YH(this.writer.bY(args.D(0))).YH(") = 0 THEN NULL ELSE 1 / TAN(").YH(this.writer.bY(args.D(0))).YH(") END)");
				return builder.ToString();
			}
			flag = !name.Equals("square");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "SQUARE function requires one parameter");
				}
				string operand = this.writer.bY(args.D(0));
				// Squares by multiplying the operand by itself, so the operand's SQL appears
				// twice.
				builder.YH("(").YH(operand).YH("*").YH(operand).YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("sqrt");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "SQRT function requires one parameter");
				}
				string operand = this.writer.bY(args.D(0));
				// A negative input gives NULL instead of passing it to SQRT.
				builder.YH("(CASE WHEN ").YH(operand).YH(" < 0 THEN NULL ELSE SQRT(").YH(operand).YH(") END)");
				return builder.ToString();
			}
			flag = !name.Equals("pi");
			if (!flag) {
				flag = args.t() == 0;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "PI function requires no parameters");
				}
				builder.YH("3.1415926535");
				return builder.ToString();
			}
			flag = !name.Equals("radians");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "RADIANS function requires no parameters");
				}
				// The value is cast to FLOAT64 before the multiplication so the result is floating
				// point even for integer input; for example, 180 becomes about 3.14159. Pi is
				// written as the same ten-decimal constant used by the pi branch.
				builder.YH("(").YH(this.CastTo(args.D(0), "FLOAT64"));
				builder.YH(" * 3.1415926535 / 180)");
				return builder.ToString();
			}
			flag = !name.Equals("degrees");
			if (!flag) {
				flag = args.t() == 1;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "DEGREES function requires no parameters");
				}
				builder.YH("(").YH(this.CastTo(args.D(0), "FLOAT64"));
				builder.YH(" * 180 / 3.1415926535)");
				return builder.ToString();
			}
			flag = !name.Equals("cast");
			if (!flag) {
				builder.YH(this.RenderCast(function));
				return builder.ToString();
			}
			flag = !name.Equals("safe_cast");
			if (!flag) {
				flag = args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "SAFE_CAST function requires two parameters");
				}
				// The type may be written either as a bare identifier that parses as a ColumnRef,
				// whose p() text is used, or as a literal. Either way it passes through
				// database.SS, as in RenderCast. The value operand itself is not cast first.
				flag = !(args.D(1) is ColumnRef);
				string typeName;
				if (!flag) {
					typeName = (args.D(1) as ColumnRef).p();
				} else {
					typeName = args.D(1).iY().v(null);
				}
				flag = !StringUtils.bJ(typeName);
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "Second parameter to SAFE_CAST must be a type name");
				}
				string mappedType = this.database.SS(typeName);
				string[] parts = new string[] { "SAFE_CAST(", this.writer.bY(args.D(0)), " AS ", mappedType, ")" };
				result = string.Concat(parts);
				return result;
			}
			flag = !name.Equals("iif");
			if (!flag) {
				flag = args.t() == 3;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "IIF function requires 3 parameters");
				}
				builder.YH("IF(");
				builder.YH(this.writer.bY(args.D(0)));
				builder.YH(", ");
				builder.YH(this.writer.bY(args.D(1)));
				builder.YH(", ");
				builder.YH(this.writer.bY(args.D(2)));
				builder.YH(")");
				return builder.ToString();
			}
			flag = !name.Equals("trim");
			if (!flag) {
				flag = args.t() == 3 || args.t() == 2;
				if (!flag) {
					throw new BigQueryException("GoogleBigQuery", "TRIM function requires 2 or 3 parameters");
				}
				// The trim spec defaults to "both" when the first argument has no text. Only
				// "leading" and "trailing" pick LTRIM and RTRIM; any other value gives TRIM.
				string trimSpec = args.D(0).iY().v("both").ToLower();
				flag = !trimSpec.Equals("leading");
				if (!flag) {
					builder.YH("LTRIM(");
				} else {
					flag = !trimSpec.Equals("trailing");
					if (!flag) {
						builder.YH("RTRIM(");
					} else {
						builder.YH("TRIM(");
					}
				}
				// With three arguments the value is D(2), and D(1) holds the characters to trim
				// unless it is null. With two arguments the value is D(1), and BigQuery trims
				// whitespace. For example, trim('leading', 'x', c) gives "LTRIM(CAST(c AS STRING),
				// CAST('x' AS STRING))".
				int valueIndex = -1;
				int charsIndex = -1;
				flag = !(args.t() == 3);
				if (!flag) {
					valueIndex = 2;
					flag = args.D(1) == null;
					if (!flag) {
						charsIndex = 1;
					}
				} else {
					flag = !(args.t() == 2);
					if (!flag) {
						valueIndex = 1;
					}
				}
				builder.YH(this.CastTo(args.D(valueIndex), "STRING"));
				flag = charsIndex == -1;
				if (!flag) {
					builder.YH(", ");
					builder.YH(this.CastTo(args.D(charsIndex), "STRING"));
				}
				builder.YH(")");
				return builder.ToString();
			}
			// Names that match no branch do not throw here; the result is whatever the builder
			// holds after builder.m(0).
			builder.m(0);
			result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Lowercases the part first, so "YY", "yy" and "Year" all become YEAR. Aliases are checked
		/// in order, so the single letter "m" means MONTH and "n" means MINUTE, and "y" means
		/// DAYOFYEAR rather than YEAR. An unrecognized part throws, naming the lowercased part in
		/// the message.
		/// </summary>
		private string NormalizeDatePart(string part)
		{
			part = part.ToLower();
			string str;
			bool flag = !part.Equals("year") && !part.Equals("yy") && !part.Equals("yyyy");
			if (!flag) {
				str = "YEAR";
			} else {
				flag = !part.Equals("quarter") && !part.Equals("qq") && !part.Equals("q");
				if (!flag) {
					str = "QUARTER";
				} else {
					flag = !part.Equals("month") && !part.Equals("mm") && !part.Equals("m");
					if (!flag) {
						str = "MONTH";
					} else {
						flag = !part.Equals("dayofyear") && !part.Equals("dy") && !part.Equals("y");
						if (!flag) {
							str = "DAYOFYEAR";
						} else {
							flag = !part.Equals("day") && !part.Equals("dd") && !part.Equals("d") && !part.Equals("dayofmonth");
							if (!flag) {
								str = "DAY";
							} else {
								flag = !part.Equals("week") && !part.Equals("wk") && !part.Equals("ww");
								if (!flag) {
									str = "WEEK";
								} else {
									flag = !part.Equals("weekday") && !part.Equals("dw") && !part.Equals("dayofweek");
									if (!flag) {
										str = "DAYOFWEEK";
									} else {
										flag = !part.Equals("hour") && !part.Equals("hh");
										if (!flag) {
											str = "HOUR";
										} else {
											flag = !part.Equals("minute") && !part.Equals("mi") && !part.Equals("n");
											if (!flag) {
												str = "MINUTE";
											} else {
												flag = !part.Equals("second") && !part.Equals("ss") && !part.Equals("s");
												if (!flag) {
													str = "SECOND";
												} else {
													flag = !part.Equals("millisecond") && !part.Equals("ms");
													if (!flag) {
														str = "MILLISECOND";
													} else {
														flag = !part.Equals("microsecond") && !part.Equals("mcs");
														if (!flag) {
															str = "MICROSECOND";
														} else {
															flag = !part.Equals("iso_week") && !part.Equals("isowk") && !part.Equals("isoww") && !part.Equals("isoweek");
															if (!flag) {
																str = "ISOWEEK";
															} else {
																flag = !part.Equals("isoyear");
																if (!flag) {
																	str = "ISOYEAR";
																} else {
																	throw new BigQueryException("GoogleBigQuery", ("DATEPART does not support part " + part));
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
			return str;
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped, so the backslash added in front of a
		/// quote is not doubled again. For example, it's becomes it\'s and a\b becomes a\\b. A null
		/// input is returned as null.
		/// </summary>
		private static string EscapeStringLiteral(string text)
		{
			if (text == null) {
				return text;
			}
			return text.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		/// <summary>
		/// Accepts a date part written as a bare identifier (a ColumnRef, lowercased), a Literal
		/// (its L() text) or a DatePartReference (its Q() text). Any other operand throws. Only the
		/// ColumnRef form is lowercased here; NormalizeDatePart lowercases the others later, but
		/// the date_diff, trunc and last_day branches emit this text directly.
		/// </summary>
		private static string GetDatePartName(ConditionOperand operand)
		{
			string str;
			bool flag = !(operand is ColumnRef);
			if (!flag) {
				str = (operand as ColumnRef).p().ToLower();
			} else {
				flag = !(operand is Literal);
				if (!flag) {
					str = (operand as Literal).L();
				} else {
					flag = !(operand is DatePartReference);
					if (!flag) {
						str = (operand as DatePartReference).Q();
					} else {
						throw new BigQueryException("GoogleBigQuery", "Unable to convert date function: Cannot extract date-part from first argument");
					}
				}
			}
			return str;
		}


		// Fields
		private SqlWriterBase writer;
		private NullDatabase database;
	}
}
