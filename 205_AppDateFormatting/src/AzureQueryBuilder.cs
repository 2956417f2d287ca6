/*
 * Turns a parsed SQL statement into inputs for the Azure Table service: an OData $filter string
 * for the WHERE clause of a SELECT, and encoded column, value and type lists for INSERT and
 * UPDATE. GetFilter asks for one named part at a time. "AZFilter", "AZAdd" and "AZUpdate" are
 * built here, and any other name, or an empty result, goes to the base builder. The filter is
 * built by walking the WHERE tree recursively, resolving aliases and schema entries to find each
 * column's Edm type, which then decides quoting, literal suffixes and date formatting. The culture
 * read on each call is kept in a field for later parsing of double parameters.
 */
using System;
using System.Globalization;

namespace App.DateFormatting {
	internal class AzureQueryBuilder : QueryBuilderBase {
		private string cultureId;

		public AzureQueryBuilder() : base() {}

		/// <summary>
		/// Advertises only "AZFilter" besides the base capabilities; "AZAdd" and "AZUpdate" are
		/// still answered by GetFilter.
		/// </summary>
		public override ItemList<string> GetCapabilities(){
			ItemList<string> result = base.GetCapabilities();

			result.Add("AZFilter");
			return result;
		}

		public override string GetFilter(string input, QueryContext capabilities) {
			// An empty result means either a name not built here or an Azure part with nothing to
			// write, such as a SELECT without WHERE; in both cases the base builder is asked.
			string result = TranslateACLFunction(input, capabilities);

			if(result==null || result.Length == 0) {
				result = base.GetFilter(input, capabilities);
			}

			return result;
		}

		private string TranslateACLFunction(string input, QueryContext capabilities) {
			ItemList<RowData> schema = capabilities.Schema;

			// This check runs before the name is matched, so a null schema throws even for names
			// the base builder would handle.
			if(schema == null) {
				throw AzureOpsErrors.CreateError("Azure Query", "Schema is null", new object[0]);
			}

			// Set on every call, before the name test, because TranslateParameterValue reads it
			// while the parts below are built.
			this.cultureId = capabilities.Settings.Get("culture");

			if(StringUtil.AreEqual(input, "AZFilter")) {
				XmlBuilder builder = new XmlBuilder();

				// Only a SELECT with a WHERE clause writes a filter; otherwise the empty builder
				// yields "".
				if(capabilities.Statement != null && capabilities.Statement.GetSelect() != null && ((SelectNode)capabilities.Statement.GetSelect()).Where != null) {
					TranslateExpression(((SelectNode)capabilities.Statement.GetSelect()).Where, builder, capabilities.Parameters, schema, capabilities.Statement.GetSelect().Columns);
				}

				return builder.ToString();
			} else if(StringUtil.AreEqual(input, "AZAdd")) {
				XmlBuilder builder = new XmlBuilder();

				if(capabilities.Statement != null && capabilities.Statement.GetInsert() != null && capabilities.Statement.GetInsert().Columns != null) {
					WriteQueryArguments(builder, capabilities.Parameters, schema, capabilities.Statement.GetInsert().Columns);
				}
				
				return builder.ToString();
			} else if(StringUtil.AreEqual(input, "AZUpdate")) {
				XmlBuilder builder = new XmlBuilder();

				if(capabilities.Statement != null && capabilities.Statement.GetUpdate() != null && capabilities.Statement.GetUpdate().Columns != null) {
					WriteQueryArguments(builder, capabilities.Parameters, schema, capabilities.Statement.GetUpdate().Columns);
				}
				
				return builder.ToString();
			}

			return "";
		}

		/// <summary>
		/// Returns true only when it wrote something into the builder. Each side of AND or OR is
		/// translated into its own scratch builder, so a side that cannot be translated leaves no
		/// partial text behind. If only one side translates, that side is written alone: for "Age
		/// &gt; 30 AND Foo = 1", where Foo has no schema type and no function, only "(Age gt 30)"
		/// is written. When both sides translate, the result is "(left and right)".
		/// </summary>
		private bool TranslateExpression(ExpressionNode ast, XmlBuilder builder, ItemList<ParameterInfo> parameters, ItemList<RowData> schema, ItemList<ColumnReference> columns) {
			bool result = false;

			if(ast is LogicalExpression) {
				LogicalExpression bool_exp = (LogicalExpression)ast;

				XmlBuilder left_builder = new XmlBuilder();
				bool left_transalted = TranslateExpression(bool_exp.Left, left_builder, parameters, schema, columns);

				XmlBuilder right_builder = new XmlBuilder();
				bool right_translated = TranslateExpression(bool_exp.Right, right_builder, parameters, schema, columns);

				if(left_transalted && right_translated) {
					builder.Write("(");
					builder.Write(left_builder.ToString());
					builder.Write(" ");

					switch(bool_exp.Operation) {	
						case LogicalOperator.And:
							builder.Write("and ");
							break;
						case LogicalOperator.Or:
							builder.Write("or ");
							break;
						default:
							break;
					}

					builder.Write(right_builder.ToString());
					builder.Write(")");
				
					result = true;
				} else { // Push down as much as we can
					XmlBuilder inter = null;

					if(left_transalted){
						inter = left_builder;
					}

					// If only one side translated, exactly one of these assignments takes effect.
					if(right_translated) {
						inter = right_builder;
					}

					if(inter != null) {
						builder.Write(inter.ToString());

						result = true;
					}
				}
			} else {
				bool is_null = false;
				bool is_like = false;

				// Any node that is not a LogicalExpression is treated as a comparison, and the
				// cast throws if it is not one.
				ComparisonExpression comp_exp = (ComparisonExpression)ast;
				string op = comp_exp.Operation.ToUpper();
				string translated_operator = "";

				// The SQL operator is upper-cased and mapped to OData: "<>" becomes "ne", and "IS"
				// and "IS NOT" become "eq" and "ne" with a literal null on the right. Unknown
				// operators pass through unchanged.
				if(op.Equals("=") ||  op.Equals("==")) {
					translated_operator = "eq";
				} else if(op.Equals(">=")) {
					translated_operator = "ge";
				} else if(op.Equals("!=") || op.Equals("<>")) {
					translated_operator = "ne";
				} else if(op.Equals("<=")) {
					translated_operator = "le";
				} else if(op.Equals("<")) {
					translated_operator = "lt";
				} else if(op.Equals(">")) {
					translated_operator = "gt";
				} else if(op.Equals("IS")) {
					translated_operator = "eq";
					is_null = true;
				} else if(op.Equals("IS NOT")) {
					translated_operator = "ne";
					is_null = true;
				} else if(op.Equals("LIKE")) {
					is_like = true;
					translated_operator = comp_exp.Operation;
				} else {
					translated_operator = comp_exp.Operation;
				}

				string fragment = "";
				// Built up front, but used only when the left side has no usable schema type.
				if(comp_exp.Function != null) {
					fragment = TranslateFunction(new XmlBuilder(), comp_exp.Function, schema, parameters);
				}

				string left = comp_exp.Left.Text;
				// If the left text matches a select alias, it is replaced by the underlying column
				// name; when several aliases match, the last one wins.
				foreach(ColumnReference col in columns) {
					if(col.Alias.Equals(left)) {
						left = col.Name;
					}
				}

				string odata_data_type = "";
				string column_name = "";

				// The first matching schema column gives the type, taken from
				// other:DataSourceDataType or else mapped from systemdatatype and lower-cased. The
				// name comes from other:int_ColumnName, or else columnname.
				foreach(RowData col in schema) {
					if(col.GetAttr("ColumnName") != null && NameMatcher.Matches(col.GetAttr("ColumnName"), left)) {
						odata_data_type = col.GetAttr("other:DataSourceDataType");

						if(StringHelper.IsNullOrEmpty(odata_data_type)) {
							odata_data_type = AzureConnectorBase.MapToEdmType(col.GetAttr("systemdatatype"));
						}

						odata_data_type = odata_data_type.ToLower();

						column_name = col.GetAttr("other:int_ColumnName");

						if(StringHelper.IsNullOrEmpty(column_name)) {
							column_name = col.GetAttr("columnname");
						}
						break;
					}
				}

				// Get a compatible value for the AZFilter clause
				string rhs_value = comp_exp.Right.Text;
				// An unresolved parameter becomes "", not the placeholder text.
				if(comp_exp.Right.IsParameter()) {
					rhs_value = ResolveParameterValue(comp_exp.Right, parameters);
				}

				// When no schema column matched, the type is still "", so the comparison can only
				// be pushed through its function fragment.
				if(!odata_data_type.Equals("") && !odata_data_type.Equals("aggregate")) {
					string c_name = left;
					c_name = column_name;

					// A dotted name becomes an OData property path, so "Address.City" is written
					// as "Address/City", and any text in the type before "edm." is dropped.
					if(column_name.Contains(".")) {
						c_name = column_name.Substring(0, column_name.IndexOf(".")) + "/" + column_name.Substring(column_name.IndexOf(".") + 1);
						odata_data_type = odata_data_type.Substring(odata_data_type.IndexOf("edm."));
					}

					bool is_string = false;
					if(odata_data_type.Equals("edm.string")) {
						is_string = true;
					}

					// Runs before the LIKE handling, so the wildcard tests below see the already
					// formatted value.
					rhs_value = TranslateODataValue(rhs_value, odata_data_type);

					if(is_like) {
						if(translated_operator.ToUpper().Equals("LIKE")) {
							// Only leading and trailing % are read: "%abc%" gives
							// substringof('abc', Name), "abc%" gives startswith and "%abc" gives
							// endswith, each compared with true. A value without % becomes plain
							// equality. A lone "%" gives startswith(Name, '') eq true.
							if(rhs_value.StartsWith("%") && rhs_value.Substring(1).EndsWith("%")) {
								rhs_value = rhs_value.Substring(1, rhs_value.Length - 2);

								builder.Write("(substringof('" + EscapeODataString(rhs_value) + "', " + c_name + ") eq true)");
							} else if(rhs_value.EndsWith("%")) {
								rhs_value = rhs_value.Substring(0, rhs_value.Length - 1);

								builder.Write("(startswith(" + c_name + ", '" + EscapeODataString(rhs_value) + "') eq true)");
							} else if(rhs_value.StartsWith("%")) {
								rhs_value = rhs_value.Substring(1);

								builder.Write("(endswith(" + c_name + ", '" + EscapeODataString(rhs_value) + "') eq true)");
							} else {
								builder.Write("(" + c_name + " eq '" + EscapeODataString(rhs_value) + "')");
							}
						}
					} else {
						// Examples: Age > 30 on edm.int32 gives "(Age gt 30)", Name = O'Brien on
						// edm.string gives "(Name eq 'O''Brien')", and Col IS NULL gives "(Col eq
						// null)".
						builder.Write("(");
						builder.Write(c_name);
						builder.Write(" " + translated_operator + " ");
						if(is_null) {
							builder.Write("null");
						} else {
							if(is_string) {
								builder.Write("'");
							}

							builder.Write(is_string ? EscapeODataString(rhs_value) : rhs_value);

							if(is_string) {
								builder.Write("'");
							}
						}

						builder.Write(")");
					}
				
					result = true;
				} else {
					// Example: length(Name) > 3 becomes "length(Name) gt 3". The function's result
					// type, not a column type, decides whether the right side is quoted, and LIKE
					// becomes plain "eq" here.
					if(!fragment.Equals("")) {
						if(translated_operator.ToUpper().Equals("LIKE")) {
							translated_operator = "eq";
						}
						
						string functionType = comp_exp.Function.Name;
						functionType = functionType.ToLower();
						
						bool is_string = false;
						
						odata_data_type = GetFunctionInputType(comp_exp.Function, schema);
						
						if(odata_data_type.Equals("edm.string")) {
							is_string = true;
						}
						
						if(functionType.Equals("isof")) {
							functionType = "IsOf";
						}
						
						if(!is_string) {
							builder.Write(fragment + " " + translated_operator + " " + TranslateODataValue(rhs_value, odata_data_type));
						} else {
							builder.Write(fragment + " " + translated_operator + " '" + EscapeODataString(TranslateODataValue(rhs_value, odata_data_type)) + "'");
						}
						
						result = true;
					} else {
						result = false;
					}
				}
			}

			return result;
		}

		private void WriteQueryArguments(XmlBuilder builder, ItemList<ParameterInfo> parameters, ItemList<RowData> schema, ItemList<ColumnReference> columns) {
			foreach(ColumnReference column in columns) {
				if(column is FunctionNode) {
					continue;
				}

				string col_name = column.Name;
				// A parameter starts as "" so that one which cannot be resolved is skipped below
				// rather than sending its placeholder.
				string value = column.Value.IsParameter() ? "" : column.Value.Text;
				string data_type = "Edm.String";
	
				if(column.Value.IsParameter() && parameters != null) {
					ParameterInfo param = ParameterResolver.Find(parameters, column.Value.Text);

					if(param != null && param.Value != null) {
						value = TranslateParameterValue(param);
						data_type = AzureConnectorBase.MapToEdmType(param.TypeName);
					}
				}

				if(StringHelper.IsNullOrEmpty(value)) {
					// Don't allow for empty values 
					continue;
				}

				// The separator is written only between rows, never before the first one.
				if(builder.Length() > 0) {
					builder.Write("%ROW%");
				}

				builder.Write(col_name + "%SEP%" + value + "%SEP%" + data_type);
			}
		}

		/// <summary>
		/// Checks the function name, looks up the expected type for each argument position and
		/// writes the name in lower case with its arguments. Nested functions recurse, columns are
		/// resolved through TranslateOperand, and literal or parameter values are formatted and
		/// quoted by their expected type. The finished text, such as "tolower(Name)", is returned
		/// and is also left in the builder that was passed in.
		/// </summary>
		private string TranslateFunction(XmlBuilder builder, FunctionNode fun, ItemList<RowData> schema, ItemList<ParameterInfo> parameters) {
			string functionType = fun.Name;
			functionType = functionType.ToLower();

			ValidateFunctionName(functionType);

			string function = fun.Name;

			// input data type
			string[] fun_arguments = GetFunctionInputTypes(fun, schema);

			bool is_string = false;

			builder.Write(function.ToLower() + "(");
			for(int i = 0; i < fun.Arguments.Count(); i++) {
				// Extra arguments beyond the known types throw; for example, trim with two
				// arguments fails because only one type is listed for it.
				if(i >= fun_arguments.Length) {
					throw AzureOpsErrors.CreateError("ADO Query", "The function {0} has too many inputs. A maximum of {1} inputs can be entered.", new object[] { fun.Name, fun_arguments.Length });
				}

				if(i > 0) {
					builder.Write(", ");
				}

				if(fun_arguments[i].Equals("edm.string")) {
					is_string = true;
				}

				if(fun.Arguments.Get(i) is FunctionNode) {
					builder.Write(TranslateFunction(new XmlBuilder(), (FunctionNode)fun.Arguments.Get(i), schema, parameters));
				} else if(fun.Arguments.Get(i) is ColumnReference) {
					builder.Write(TranslateOperand((ColumnReference)fun.Arguments.Get(i), schema));
				} else if(fun.Arguments.Get(i) is ValueNode) {
					ValueNode literal = (ValueNode)fun.Arguments.Get(i);

					string target_name = "";

					if(literal.IsParameter()) {
						target_name = ResolveParameterValue(literal, parameters);
					} else {
						target_name = literal.Text;
					}

					if(!is_string) {
						builder.Write(TranslateODataValue(target_name, fun_arguments[i]));
					} else {
						builder.Write("'" + EscapeODataString(TranslateODataValue(target_name, fun_arguments[i])) + "'");
					}
				}
			}

			builder.Write(")");

			return builder.ToString();
		}

		/// <summary>
		/// Compares exactly, so callers must pass the name in lower case, as TranslateFunction
		/// does.
		/// </summary>
		private void ValidateFunctionName(string functionType) {
			bool is_ok;

			is_ok =
				functionType.Equals("substring")
				|| functionType.Equals("endswith")
				|| functionType.Equals("startswith")
				|| functionType.Equals("isof")
				|| functionType.Equals("length")
				|| functionType.Equals("indexof")
				|| functionType.Equals("day")
				|| functionType.Equals("hour")
				|| functionType.Equals("minute")
				|| functionType.Equals("month")
				|| functionType.Equals("second")
				|| functionType.Equals("year")
				|| functionType.Equals("replace")
				|| functionType.Equals("substring")
				|| functionType.Equals("tolower")
				|| functionType.Equals("toupper")
				|| functionType.Equals("trim")
				|| functionType.Equals("concat")
				|| functionType.Equals("round")
				|| functionType.Equals("floor")
				|| functionType.Equals("ceiling");

			if(is_ok) {
				return;
			}

			throw AzureOpsErrors.CreateError("Azure ADO Query", "The function {0} is not a recognized OData function.", new object[] { functionType });
		}

		/// <summary>
		/// Resolves a function argument to its stored column name and turns dots into "/" paths; a
		/// name with no schema match is returned as written.
		/// </summary>
		private string TranslateOperand(ColumnReference operand, ItemList<RowData> schema) {
			string columnName = operand.Name;

			foreach(RowData col in schema) {
				if(col.GetAttr("ColumnName") != null && NameMatcher.Matches(col.GetAttr("ColumnName"), columnName)) {
					columnName = col.GetAttr("other:int_ColumnName");

					if(StringHelper.IsNullOrEmpty(columnName)) {
						columnName = col.GetAttr("columnname");
					}

					if(columnName.Contains(".")) {
						columnName = columnName.Substring(0, columnName.IndexOf(".")) + "/" + columnName.Substring(columnName.IndexOf(".") + 1);
					}
					break;
				}
			}

			return columnName;
		}

		/// <summary>
		/// Returns "" when the value is not a parameter, no parameter list is given, no parameter
		/// is found or its value is null.
		/// </summary>
		private string ResolveParameterValue(ValueNode value, ItemList<ParameterInfo> parameters) {
			string result = "";

			if(value.IsParameter() && parameters != null) {
				ParameterInfo param = ParameterResolver.Find(parameters, value.Text);

				if(param != null && param.Value != null) {
					result = TranslateParameterValue(param);
				}
			}

			return result;
		}

		/// <summary>
		/// Type names that start with "date" are reformatted to a UTC timestamp with milliseconds,
		/// and parse failures are rethrown naming the parameter. Doubles are parsed with the
		/// configured culture, or the current one, and written invariantly, so "1,5" under a
		/// comma-decimal culture becomes "1.5". Values of other types keep their text form.
		/// </summary>
		private string TranslateParameterValue(ParameterInfo param) {
			string value = string.Concat(param.Value);

			if(param.TypeName.StartsWith("date")) {
				try {
					DateParser date = DateParser.Parse(value);
					value = date.Format("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", true);
				} catch(Exception) {
					throw AzureOpsErrors.CreateError("Azure ADO Query", "The date value could not be parsed for parameter {0}", new object[] { param.Name });
				}
			} else if(param.TypeName.Equals("double")) {
				if(!StringHelper.IsNullOrEmpty(cultureId)) {
					value = double.Parse(value, CultureInfo.GetCultureInfo(cultureId)).ToString(CultureInfo.InvariantCulture);
				} else {
					value = double.Parse(value, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
				}
			}

			return value;
		}

		/// <summary>
		/// Uses the same schema lookup as TranslateExpression and returns "" when no column
		/// matches.
		/// </summary>
		private string GetODataDataType(ColumnReference column, ItemList<RowData> schema) {
			string odataDataType = "";

			foreach(RowData col in schema) {
				if(col.GetAttr("ColumnName") != null && NameMatcher.Matches(col.GetAttr("ColumnName"), column.Name)) {
					odataDataType = col.GetAttr("other:DataSourceDataType");

					if(StringHelper.IsNullOrEmpty(odataDataType)) {
						odataDataType = AzureConnectorBase.MapToEdmType(col.GetAttr("systemdatatype"));
					}

					odataDataType = odataDataType.ToLower();
					break;
				}
			}

			return odataDataType;
		}

		/// <summary>
		/// Gives the expected type for each argument position; a name not listed gets an empty
		/// array, so any argument makes TranslateFunction throw.
		/// </summary>
		private string[] GetFunctionInputTypes(FunctionNode fun, ItemList<RowData> schema) {
			string[] result = new string[0];
			string functionType = fun.Name;
			functionType = functionType.ToLower();

			if(functionType.Equals("length") || functionType.Equals("tolower") || functionType.Equals("toupper") || functionType.Equals("trim")) {
				result = new string[] { "edm.string" };
			} else if(functionType.Equals("substringof") || functionType.Equals("startswith") || functionType.Equals("indexof") || functionType.Equals("endswith")) {
				result = new string[] { "edm.string", "edm.string" };
			} else if(functionType.Equals("replace")) {
				result = new string[] { "edm.string", "edm.string", "edm.string" };
			} else if(functionType.Equals("substring")) {
				result = new string[] { "edm.string", "edm.int", "edm.int" };
			} else if(functionType.Equals("concat")) {
				result = new string[] { "edm.string", "edm.int" };
			} else if(functionType.Equals("day") || functionType.Equals("hour") || functionType.Equals("minute") || functionType.Equals("month") || functionType.Equals("second") || functionType.Equals("year")) {
				result = new string[] { "edm.datetime" };
			} else if(functionType.Equals("round") || functionType.Equals("floor") || functionType.Equals("ceiling")) {
				result = new string[] { "edm.double" };
			} else if(functionType.Equals("isof")) {
				result = new string[] { "expression", "type" };
			}

			return result;
		}

		/// <summary>
		/// Gives a function's result type, which callers use to decide whether the compared value
		/// is quoted. round, floor and ceiling keep edm.decimal from a column argument and
		/// otherwise use edm.double, and names not listed default to edm.string.
		/// </summary>
		private string GetFunctionInputType(FunctionNode fun, ItemList<RowData> schema) {
			string functionType = fun.Name;
			functionType = functionType.ToLower();
			string odataDataType = "edm.string";

			if(
				functionType.Equals("substringof") 
					|| functionType.Equals("endswith")
					|| functionType.Equals("startswith") 
					|| functionType.Equals("isof")
			) {
				odataDataType = "edm.boolean";
			} else if(functionType.Equals("length") 
				|| functionType.Equals("indexof") 
				|| functionType.Equals("day") 
				|| functionType.Equals("hour") 
				|| functionType.Equals("minute") 
				|| functionType.Equals("month") 
				|| functionType.Equals("second") 
				|| functionType.Equals("year")
			) {
				odataDataType = "edm.int";
			} else if(functionType.Equals("replace") 
				|| functionType.Equals("substring") 
				|| functionType.Equals("tolower") 
				|| functionType.Equals("toupper") 
				|| functionType.Equals("trim") 
				|| functionType.Equals("concat")) {
				odataDataType = "edm.string";
			} else if(functionType.Equals("round") 
				|| functionType.Equals("floor") 
				|| functionType.Equals("ceiling")
			) {
				if(fun.Arguments.Count() > 0 && fun.Arguments.Get(0) is ColumnReference) {
					odataDataType = GetODataDataType((ColumnReference)fun.Arguments.Get(0), schema);
				}

				if(!odataDataType.Equals("edm.double") && !odataDataType.Equals("edm.decimal")) {
					odataDataType = "edm.double";
				}
			}

			return odataDataType;
		}

		/// <summary>
		/// Adds OData literal syntax by type: edm.int64 "42" becomes "42l", edm.double "1.5"
		/// becomes "1.5d", and dates are wrapped as datetime'...'. Other types, including
		/// edm.string and edm.int32, come back unchanged. The type must already be in lower case,
		/// since the comparisons are exact.
		/// </summary>
		private string TranslateODataValue(string value, string odata_data_type) {
			if(odata_data_type.Equals("edm.datetime")) {
				string dateFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
				value = "datetime'" + StringHelper.FormatDate(value, "", dateFormat) + "'";
			} else if(odata_data_type.Equals("edm.datetimeoffset")) {
				string dateFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
				value = "datetimeoffset'" + StringHelper.FormatDate(value, "", dateFormat) + "'";
			} else if(odata_data_type.Equals("edm.time")) {
				string dateFormat = "HH:mm:sszzz";
				value = "time'" + StringHelper.FormatDate(value, "", dateFormat) + "'";
			} else if(odata_data_type.Equals("edm.guid")) {
				value = "guid'" + value + "'";
			} else if(odata_data_type.Equals("edm.int64")) {
				value += "l";
			} else if(odata_data_type.Equals("edm.decimal")) {
				value += "m";
			} else if(odata_data_type.Equals("edm.double")) {
				value += "d";
			} else if(odata_data_type.Equals("edm.single") || odata_data_type.Equals("edm.float")) {
				value += "f";
			}

			return value;
		}

		/// <summary>
		/// Doubles single quotes for OData string literals, so O'Brien becomes O''Brien; null
		/// passes through.
		/// </summary>
		private string EscapeODataString(string value) {
			if(value == null) {
				return value;
			}

			return value.Replace("'", "''");
		}
	}}
