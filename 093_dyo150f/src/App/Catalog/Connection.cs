/*
 * Operations that turn catalog requests into HTTP calls against a region- and division-scoped
 * OData service, plus a schema provider that turns parsed SQL parts into OData filter text, select
 * lists and JSON bodies. Each operation's Execute keeps the feed builder, reads Region and
 * Division from responseElement, and looks up the current division when none is given. It then
 * sets request attributes and passes responseElement and itself to feed.Th, and ProcessResult maps
 * a returned row into output values. ExactOnlineConfig's static constructor registers the schema
 * factory and maps operation keys to the operation types. SelectOperation later reads the values
 * ExactCapabilities produces back from the query row under the EXACT_ keys.
 */
namespace App.Catalog
{
	using System;

	/// <summary>
	/// Issues a DELETE for one entity. The URI is assembled from region, division, service path,
	/// table name and ID, and the returned row's pxml:_ value is reported back as ID.
	/// </summary>
	internal class DeleteOperation : ExactApiBase, IOperation, IExecutable
    {
			private IRowData connection;
			private IFeedBuilder feed;
			
			public void Execute (IFeedBuilder builder) {
				feed = builder;
				Initialize (feed);
                
                ILanguageService language = (ILanguageService)feed.Dp ("language.service");
				connection = language.fX ("_connection");
				
				IRowData query = language.fX ("_query");

				string region = responseElement.GetAttr ("Region");
				string division = responseElement.GetAttr ("Division");
				
                // Without an explicit Division, GetCurrentDivision supplies one for the region so
                // the entity URI can be scoped.
                if(ApiHelper.dg(division)) {
                 division = GetCurrentDivision(region);
                }

				string serviceUri = feed.DV ("serviceuri");
				string tableName = feed.DV ("tablename");
				string id = feed.DV ("ID");
				responseElement.SetAttr("uri", BuildEntityUri(region, division, serviceUri, tableName, id));
				
				// The verb is set on responseElement before the request object and this operation
				// are handed to feed.Th.
				responseElement.SetAttr("method", "DELETE");
				feed.Th (new AddEntityRequest(), responseElement, this);
			}

			/// <summary>
			/// Returns fixed rsb:info markup: wildcard inputs, an id output and wildcard outputs.
			/// </summary>
			public string GetDescription () {
				DescriptionBuilder description = new DescriptionBuilder ();

				description.Dn ("<rsb:info                     desc=\'Deletes for an entity from ExactOnline.\'>");
				description.Dn ("<input name=\'*\'               desc=\'Inputs may vary for various operations.\' />");
				description.Dn ("<output name=\'id\'             desc=\'Id of the returned entity.\' />");
				description.Dn ("<output name=\'*\'              desc=\'Entities may be returned with many values.\' />");
				description.Dn ("</rsb:info>");
				
				string result = description.ToString ();
				
				return result;
			}

			public void ProcessResult (IRowData row)
			{
				// ID is set only when ApiHelper.dg is false for the pxml:_ value; fw() is called
				// in either case.
				if (!ApiHelper.dg (row.GetAttr ("pxml:_")))
				{
					feed.pX ("ID", row.GetAttr ("pxml:_"));
				}

				feed.fw ();
			}
    }
	/// <summary>
	/// Exposes the capabilities through SchemaProvider by forwarding both calls to one private
	/// ExactCapabilities instance created with the wrapper.
	/// </summary>
	internal class ExactSchemaWrapper : SchemaProvider
    {
        public override ValueList2<string> GetSupportedOperations()
        {
            ValueList2<string> operations = capabilities.GetSupportedOperations();
            return operations;
        }
        public override string ResolveValue(string key, ISchema schema)
        {
            string value = capabilities.ResolveValue(key, schema);
            return value;
        }

		private ExactCapabilities capabilities = new ExactCapabilities();
    }
   
	/// <summary>
	/// Answers schema lookups by key. BuildValue produces the text for its own EXACT_ keys from the
	/// schema's columns and the parsed statement parts, and any key it leaves null or empty falls
	/// back to SchemaProviderBase.
	/// </summary>
	internal class ExactCapabilities : SchemaProviderBase
	{
        public override ValueList2<string> GetSupportedOperations()
        {
            ValueList2<string> operations = base.GetSupportedOperations();
 
            // Five keys are added to the base list. DeleteKey has no branch in BuildValue, so its
            // lookup yields "" there and is answered by the base class.
            operations.Add(AddKey);
            operations.Add(DeleteKey);
            operations.Add(FilterKey);
            operations.Add(UpdateKey);
            operations.Add(ColumnsKey);
            return operations;
        }

        public override string ResolveValue(string key, ISchema schema)
        {
            string value = BuildValue(key, schema);

            // An empty result covers both unknown keys, for which BuildValue returns "", and known
            // keys with nothing to emit.
            if(value == null || value.Length <= 0) {
                value = base.ResolveValue(key, schema);
            }

            string result = value;
            return result;
        }
  
        private string BuildValue(string key, ISchema schema)
        {
            ValueList2<IRowData> columns = schema.baw;
			
			// Every branch needs the column rows, so a null list fails the lookup with a
			// ConnectorException before the key is examined, even for keys no branch handles.
			if (columns == null)
			{
				throw new ConnectorException ("Exact error", "Schema is null");
			}

			// The key is tested with StringSlicer.u against each EXACT_ key in turn, and the first
			// branch that passes produces the value.
			if (StringSlicer.u (key, AddKey))
			{
				DescriptionBuilder body = new DescriptionBuilder ();

				// Each chained null check guards the next dereference, so a statement without the
				// needed part yields an empty body instead of an exception.
				if (schema.L != null && schema.L.A() != null && schema.L.A().bkp != null)
				{
					BuildJson (body, schema.bay, columns, schema.L.A().bkp);
				}

				return body.ToString();
			}
			else if (StringSlicer.u (key, FilterKey))
			{
				DescriptionBuilder filter = new DescriptionBuilder ();

                // The filter is built only when schema.L.g() and its D expression exist.
                // BuildFilter's bool result is ignored, since parts it cannot translate simply add
                // nothing.
                if (schema.L != null && schema.L.g() != null && schema.L.g().D != null)
				{
                    BuildFilter(schema.L.g().D, filter, schema.bay, columns, schema.L.g().bkp);
				}

				return filter.ToString();
			}
			else if (StringSlicer.u (key, UpdateKey))
			{
				DescriptionBuilder body = new DescriptionBuilder ();

                if (schema.L != null && schema.L.P() != null && schema.L.P().bkp != null)
				{
                    BuildJson (body, schema.bay, columns, schema.L.P().bkp);
				}

				return body.ToString();
			}
            else if (StringSlicer.u(key, ColumnsKey))
            {
				DescriptionBuilder selection = new DescriptionBuilder ();

                // The selection comes from a fresh SchemaProviderBase's SelectColumns value rather
                // than this class's override, so it is not routed back through BuildValue.
                BuildColumns(selection, columns, new SchemaProviderBase().ResolveValue("SelectColumns", schema));

                return selection.ToString();
            }

			// Unmatched keys return an empty string, which ResolveValue treats as the cue to ask
			// the base class.
			return "";
		}

        /// <summary>
        /// Rewrites the selected column list using the schema's spelling of each name,
        /// comma-separated. A name with no case-insensitive match is kept as given; for example,
        /// 'name' against a column 'Name' becomes 'Name'.
        /// </summary>
        private void BuildColumns(DescriptionBuilder builder, ValueList2<IRowData> columns, string selected)
        {
			// '*' is written as the only output, skipping any lookup.
			if (selected.Equals("*"))
			{
				builder.Dn ("*");

				return;   
			}

			string[] names = ApiHelper.P (selected, true, ',');
            
			for (int index = 0; index < names.Length; index++)
			{
				string name = names[index];

				// A comma goes before every name but the first.
				if (index != 0)
				{
					builder.Dn (",");
				}

				using (IRowEnumerator<IRowData> rows = columns.R())
				{
                    while (rows.MoveNext())
					{
						IRowData column = rows.get_Current();
                        
						// Matching ignores case, and the scan stops at the first matching column.
						if (column.GetAttr("ColumnName").ToLower().Equals(names[index].ToLower()))
						{
							name = column.GetAttr ("ColumnName");
							break;
						}
					}
				}

				builder.Dn (name);
			}
		}

        /// <summary>
        /// Builds a flat JSON object of string values from the statement's column and value nodes;
        /// it is used for both add and update bodies. Function nodes and values for which dg holds
        /// are skipped, and every value is written as a JSON string whatever the column type. For
        /// example, Name=A and Code=7 give {"Name":"A","Code":"7"}.
        /// </summary>
        private void BuildJson(DescriptionBuilder body, ValueList2<IParamSet> parameters, ValueList2<IRowData> columns, ValueList2<IColumnNode> values)
        {
            using (IRowEnumerator<IColumnNode> entries = values.R())
            {
                while (entries.MoveNext())
                {
                    IColumnNode entry = entries.get_Current();

				    if (entry is IFunctionNode)
				    {
					    continue;
				    }

				    string name = entry.H;
				    string value = entry.Y.blu;

				    // When entry.Y.H() holds and parameters were supplied, the value becomes the x
				    // of the parameter ParamLookup.S finds for blu. With no parameter or a null x,
				    // the literal text stays.
				    if (entry.Y.H() && parameters != null)
				    {
					    IParamSet parameter = ParamLookup.S (parameters, entry.Y.blu);

					    if (parameter != null && parameter.x != null)
					    {
						    value = parameter.x + "";
					    }
				    }

				    if (ApiHelper.dg(value))
				    {
					    continue;
				    }
 			    
				    // body.t() decides whether the pair is preceded by the opening brace or by a
				    // separating comma.
				    if (body.t() == 0)
				    {
					    body.Dn ("{");    
				    }
				    else if (body.t() > 0)
				    {
					    body.Dn (",");
				    }

				    // Both name and value go through EscapeJson, so quotes, backslashes and
				    // control characters cannot break the JSON text.
				    body.Dn ("\"" + EscapeJson(name) + "\":\"" + EscapeJson(value) + "\"");
                }
			}

			// The closing brace is added only when body.t() is positive, matching the opening
			// brace written for the first pair.
			if (body.t() > 0)
			{
				body.Dn ("}");
			}
		}

		/// <summary>
		/// Recursively translates a parsed WHERE expression into OData filter text and returns
		/// whether anything was written to output. Binary nodes combine the results of their two
		/// sides. Any other node is handled as a comparison between a column or function and a
		/// value.
		/// </summary>
		private bool BuildFilter(IExpressionNode expression, DescriptionBuilder output, ValueList2<IParamSet> parameters, ValueList2<IRowData> columns, ValueList2<IColumnNode> aliases)
		{
			bool handled = false;

			if (expression is IBinaryNode)
			{
				IBinaryNode binary = (IBinaryNode) expression;

				DescriptionBuilder left = new DescriptionBuilder ();
				// Each side writes into its own builder, so a side that fails can be dropped
				// without leaving partial text in output.
				bool hasLeft = BuildFilter (binary.f, left, parameters, columns, aliases);
        
				DescriptionBuilder right = new DescriptionBuilder ();
				bool hasRight = BuildFilter (binary.blf, right, parameters, columns, aliases);

				// When only one side of AND can be translated, that side alone is emitted, which
				// gives a broader result than the SQL. Under OR nothing is emitted, so no matching
				// rows are lost.
				if (hasLeft && hasRight)
				{
					// With both sides translated, the result is '(left and right)' or '(left or
					// right)', e.g. '((Code eq 'A') and (Qty gt 5))'.
					output.Dn ("(");

					output.Dn (left.ToString());
					output.Dn (" ");
					
					switch (binary.a)
					{
						case FilterOperator.And:
						output.Dn ("and "); break;
						case FilterOperator.Or:
						output.Dn ("or "); break;
					}
					
					output.Dn (right.ToString());

					output.Dn (")");
					handled = true;
				}
				else
				{
					DescriptionBuilder single = null;

					// If only one side succeeded, single holds it. When neither did, single stays
					// null and handled stays false.
					if (hasLeft)
					{
						single = left;
					}
					if (hasRight)
					{
						single = right;
					}

					if (single != null && binary.a == FilterOperator.And)
					{
						output.Dn (single.ToString());
						handled = true;
					}
				}
			}  
			else
			{
				bool isNull = false;
				bool isLike = false;

				IComparisonNode comparison = (IComparisonNode) expression;
                
                // The operator is upper-cased so 'is not' and 'like' match. Symbolic operators map
                // to OData's eq, ne, ge, le, lt and gt, and any other text is passed through
                // unchanged.
                string op = comparison.A.ToUpper();
                string odataOperator = "";

				if (op.Equals("=") || op.Equals("=="))
				{
					odataOperator = "eq";
				}
				else if (op.Equals(">="))
				{
					odataOperator = "ge";
				}
				else if (op.Equals("<>") || op.Equals("!="))
				{
					odataOperator = "ne";
				}
				else if (op.Equals("<="))
				{
					odataOperator = "le";
				}
				else if (op.Equals("<"))
				{
					odataOperator = "lt";
				}
				else if (op.Equals(">"))
				{
					odataOperator = "gt";
				}
				else if (op.Equals("IS"))
				{
					// IS and IS NOT become eq and ne with isNull set, so the literal null replaces
					// the value: 'Code IS NOT NULL' gives '(Code ne null)'.
					odataOperator = "eq";
					isNull = true;
				}
				else if (op.Equals("IS NOT"))
				{
					odataOperator = "ne";
					isNull = true;
				}
                else if (op.Equals("LIKE"))
                {
                    // LIKE keeps its own text as the operator, and the pattern is turned into a
                    // string function further down.
                    isLike = true;
                    odataOperator = comparison.A; // need to do a string ops later
                }
				else
				{
					odataOperator = comparison.A;
				}
        				
				String function = "";

				// A function on the left is rendered now by BuildFunction, which throws for names
				// ValidateFunction rejects. Its text is used only when the column lookup below
				// finds no type.
				if (comparison.K != null)
				{
					function = BuildFunction (new DescriptionBuilder(), comparison.K, columns, parameters);
				}
                
                string columnName = comparison.f.blu;
				
                // Each alias whose O equals the column name replaces it with its H. There is no
                // break, so the last matching alias wins.
                using (IRowEnumerator<IColumnNode> entries = aliases.R())
                {
                    while (entries.MoveNext())
                    {
                        IColumnNode entry = entries.get_Current();

                        if (entry.O.Equals(columnName))
                        {
                            columnName = entry.H;
                        }
                    }
                }
               
				string dataType = "";
                
                string internalName = "";

                // The first column matching per NameComparer.H supplies type and path. The type is
                // other:DataSourceDataType, or ToEdmType of systemdatatype when dg holds for it,
                // lower-cased for the 'edm.' comparisons. The path is other:int_ColumnName, or
                // columnname when that is empty.
                using (IRowEnumerator<IRowData> rows = columns.R())
                {
                    while (rows.MoveNext())
                    {
                        IRowData column = rows.get_Current();

                        if (column.GetAttr("ColumnName") != null && NameComparer.H(column.GetAttr("ColumnName"), columnName))
                        {
                            dataType = column.GetAttr("other:DataSourceDataType");

                            if (ApiHelper.dg(dataType))
                            {
                                dataType = ExactApiBase.ToEdmType(column.GetAttr("systemdatatype"));
                            }
                            dataType = dataType.ToLower();
                            internalName = column.GetAttr("other:int_ColumnName");
                        
                            if (ApiHelper.dg(internalName))
                            {
                                internalName = column.GetAttr("columnname");
                            }
                            break;
                        }
                    }
                }

                // A parameter reference is replaced by its bound value, or by "" when none is
                // found.
                string value = comparison.a.blu;
                if(comparison.a.H()) {
                 value = ResolveParameter(comparison.a, parameters);
                }

                // Translation needs a known column type. An empty type (no matching column) or
                // 'aggregate' sends the comparison to the function branch or leaves it
                // untranslated.
                if (!dataType.Equals("") && !dataType.Equals("aggregate"))
				{
                    String path = columnName;
					path = internalName;
                                        
                    // For a dotted internal name, the slices around the first dot are joined with
                    // '/' into a navigation path, and the type is cut from its 'edm.' part onward.
                    if (internalName.Contains ("."))
					{
						path = StringSlicer.P (internalName, 0, internalName.IndexOf (".")) + "/" + StringSlicer.P (internalName, internalName.IndexOf (".") + 1, internalName.Length);
						dataType = StringSlicer.P (dataType, dataType.IndexOf ("edm."), dataType.Length);
					}
					       
					bool quoted = false;
                    
					// Only edm.string values are quoted; other types rely on the prefixes or
					// suffixes FormatLiteral adds.
					if (dataType.Equals ("edm.string"))
					{
						quoted = true;
					}

                    // Formatting comes before escaping, so only quotes inside the value are
                    // doubled, e.g. O'Neil becomes O''Neil.
                    value = FormatLiteral (value, dataType);

                    if (quoted)
                    {
                        value = EscapeLiteral (value);
                    }

					if (isLike) {
                        if(odataOperator.ToUpper().Equals("LIKE")) {
                            // The % wildcards map to OData string functions: '%abc%' gives
                            // (substringof('abc', Name) eq true), 'abc%' gives startswith, '%abc'
                            // gives endswith, and a pattern without them falls back to eq.
                            if(value.StartsWith("%") && StringSlicer.L(value, 1).EndsWith("%")) { 
                                value = StringSlicer.P(value, 1, value.Length - 1);
                                
                                output.Dn("(substringof("+"\'"+value+"\'"+ ", "+path+") eq true)");
                            } else if(value.EndsWith("%")) { 
                                value = StringSlicer.P(value, 0, value.Length - 1);
                                
                                output.Dn("(startswith("+path+ ", "+"\'"+value+"\'"+") eq true)");
                            } else if(value.StartsWith("%")) { 
                                value = StringSlicer.L(value, 1);
                                
                                output.Dn("(endswith("+path+ ", "+"\'"+value+"\'"+") eq true)");
                            }else {
                                output.Dn ("(" + path + " eq " + "\'" + value + "\'" + ")");
                            }

                        }
                    } else {
						output.Dn ("(");

						output.Dn (path);
						output.Dn (" " + odataOperator + " ");

						// For IS and IS NOT the value is ignored and the literal null is written.
						if (isNull)
						{
							output.Dn ("null");
						}
						else
						{
							if (quoted)
							{
								output.Dn("\'");
							}

							output.Dn (value);

							if (quoted)
							{
								output.Dn("\'");
							}
						}

						output.Dn (")");
					}
					
					handled = true;
				}
				else if (!function.Equals(""))
				{
					// With a function on the left, LIKE has no string-function mapping and becomes
					// a plain eq.
					if (odataOperator.ToUpper().Equals("LIKE"))
					{
						odataOperator = "eq";
					}

					string functionName = comparison.K.H;
					functionName = functionName.ToLower();

                    bool quoted = false;
					// The value's format and quoting follow the function's return type, e.g.
					// year(Created) eq 2020 stays unquoted as edm.int, while tolower(Name) eq
					// 'abc' is quoted.
					dataType = GetFunctionReturnType (comparison.K, columns);
                    
                    if (dataType.Equals("edm.string")) {
						quoted = true;
					}
					
                    if (functionName.Equals("isof"))
                    {
                        functionName = "IsOf";
                    }

					if (!quoted)
                    {
						output.Dn (function + " " + odataOperator + " " + FormatLiteral(value, dataType));
					}
					else
					{
						output.Dn (function + " " + odataOperator + " \'" + EscapeLiteral(FormatLiteral(value, dataType)) + "\'");
					}

					handled = true;
				}
				else
				{
					// With neither a typed column nor a function, nothing is written and a parent
					// AND drops this comparison.
					handled = false;
				}
			}

			return handled;
		}

		/// <summary>
		/// Renders a function call as name(arg, ...), with the name lower-cased after
		/// ValidateFunction accepts it. Each argument in function.I is a nested function (handled
		/// by recursion), a column mapped to its internal path, or a value that is
		/// parameter-resolved and formatted, then quoted and escaped for edm.string slots. The
		/// count may not exceed what GetArgumentTypes lists, so a fourth argument to substring
		/// throws, naming a maximum of 3 inputs.
		/// </summary>
		private static string BuildFunction(DescriptionBuilder builder, IFunctionNode function, ValueList2<IRowData> columns, ValueList2<IParamSet> parameters)
		{
            ValidateFunction(function.H);
            
            string name = function.H;
			
			string[] argumentTypes = GetArgumentTypes(function, columns);
			bool quoted = false;

            builder.Dn(name.ToLower() + "(");
			
			for (int index = 0; index < function.I.S(); index++)
			{
				if (index > 0)
				{
					builder.Dn (", ");
				}
                if(argumentTypes.Length > index) {
                    // Quoting follows the type of each argument, so string arguments are quoted
                    // and numeric ones are not.
                    quoted = argumentTypes[index].Equals("edm.string");
                } else {
					   throw new ConnectorException ("500", "The function " + function.H + " has too many inputs. Please input a maximum of " + argumentTypes.Length + " inputs.");
				}

				if (function.I.A (index) is IFunctionNode)
				{
					builder.Dn (BuildFunction (new DescriptionBuilder(), (IFunctionNode) function.I.A (index), columns, parameters));
				}
				else if (function.I.A (index) is IColumnNode)
				{
					builder.Dn (ResolveColumnPath ((IColumnNode) function.I.A (index), columns));
				}
 				else if (function.I.A (index) is IValueNode)
				{
					IValueNode argument = (IValueNode)function.I.A(index);
                    
                    String text = "";
                    
                    if(argument.H()) {
                        text = ResolveParameter(argument, parameters);
                    } else {
                        text = argument.blu;
                    }

					if (!quoted)
                    {
						builder.Dn (FormatLiteral(text, argumentTypes[index]));
					}
					else
					{
						builder.Dn ("\'" + EscapeLiteral(FormatLiteral(text, argumentTypes[index])) + "\'");
					}
				}
			}
            
			builder.Dn (")");
           

			return builder.ToString();
		}

		/// <summary>
		/// Accepts a fixed set of OData function names, ignoring case. Any other name throws a
		/// ConnectorException with "500" as its first argument.
		/// </summary>
		private static void ValidateFunction(string name)
		{
			name = name.ToLower ();
			if (name.Equals ("substring") || name.Equals ("endswith") || 
                    name.Equals ("startswith") || name.Equals ("isof") ||
				    name.Equals ("length") || name.Equals ("indexof") ||
				    name.Equals ("day") || name.Equals ("hour") ||
				    name.Equals ("minute") || name.Equals ("month") ||
				    name.Equals ("second") || name.Equals ("year") ||
				    name.Equals ("replace") || name.Equals ("substring") ||
				    name.Equals ("tolower") || name.Equals("toupper") ||
				    name.Equals ("trim") || name.Equals("concat") ||
				    name.Equals ("round") || name.Equals("floor") ||
				    name.Equals ("ceiling"))
			{
			}
			else
			{
				throw new ConnectorException ("500", "The function " + name + " is not a recognized OData function.");
			}
        }

		/// <summary>
		/// Maps a column reference to its filter path. The first column matching per NameComparer.H
		/// gives other:int_ColumnName, or columnname when dg holds for it, and a dotted path is
		/// rebuilt around its first dot with '/'. Without a match, the reference's own H is
		/// returned.
		/// </summary>
		private static string ResolveColumnPath(IColumnNode columnNode, ValueList2<IRowData> columns)
		{
			string path = columnNode.H;

			using (IRowEnumerator<IRowData> rows = columns.R())
			{
				while (rows.MoveNext ())
				{
					IRowData column = rows.get_Current();

					if (column.GetAttr("ColumnName") != null && NameComparer.H(column.GetAttr("ColumnName"), path))
					{
						path = column.GetAttr ("other:int_ColumnName");

						if (ApiHelper.dg(path))
						{
							path = column.GetAttr ("columnname");
						}

						if (path.Contains ("."))
						{
							path = StringSlicer.P (path, 0, path.IndexOf (".")) + "/" + StringSlicer.P (path, path.IndexOf (".") + 1, path.Length);
						}

						break;
					}
				}
			}

			return path;
		}

        /// <summary>
        /// Returns a parameter reference's bound value as text. It returns an empty string when the
        /// node is not a reference, parameters is null, or no parameter or a null value is found.
        /// </summary>
        private static string ResolveParameter(IValueNode valueNode, ValueList2<IParamSet> parameters)
        {
            string value = "";

			if (valueNode.H() && parameters != null)
			{
				IParamSet parameter = ParamLookup.S (parameters, valueNode.blu);

				if (parameter != null && parameter.x != null)
				{
					value = parameter.x + "";
				}
			}
            
            return value;
        }

		/// <summary>
		/// Repeats BuildFilter's type lookup and fallback for a single column, returning "" when no
		/// column matches.
		/// </summary>
		private static string GetColumnType(IColumnNode columnNode, ValueList2<IRowData> columns)
		{
			string dataType = "";

			using (IRowEnumerator<IRowData> rows = columns.R())
			{
				while (rows.MoveNext ())
				{
					IRowData column = rows.get_Current();

					if (column.GetAttr("ColumnName") != null && NameComparer.H(column.GetAttr("ColumnName"), columnNode.H))
					{
						dataType = column.GetAttr ("other:DataSourceDataType");

						if (ApiHelper.dg(dataType))
						{
							dataType = ExactApiBase.ToEdmType (column.GetAttr ("systemdatatype"));
						}
						dataType = dataType.ToLower ();

						break;
					}
				}
			}

			return dataType;
		}	

		/// <summary>
		/// Gives the expected type of each argument slot. The array's length also caps the argument
		/// count in BuildFunction, and an unlisted name gets an empty array, so any argument at all
		/// throws there.
		/// </summary>
		private static string[] GetArgumentTypes(IFunctionNode function, ValueList2<IRowData> columns)
		{
			string[] types = new string[0];
			string name = function.H;
			name = name.ToLower ();

			if (name.Equals("length") || name.Equals("tolower") || 
			    name.Equals("toupper") || name.Equals("trim"))   
			{
				types = new string[] {"edm.string"};
			}
			else if (name.Equals("substringof") ||
			         name.Equals("startswith") ||
			         name.Equals("indexof") ||
			         name.Equals("endswith")) 
			{
				types = new string[] {"edm.string", "edm.string"};
			}
			else if (name.Equals("replace"))
			{
				types = new string[] {"edm.string", "edm.string", "edm.string"};
			}
			else if (name.Equals("substring"))
			{
				types = new string[] {"edm.string", "edm.int", "edm.int"};
			}
			else if (name.Equals("concat"))
			{
				types = new string[] {"edm.string", "edm.string"};
			}
			else if (name.Equals ("day") || name.Equals ("hour") ||
			         name.Equals ("minute") || name.Equals ("month") ||
			         name.Equals ("second") || name.Equals ("year"))
			{
				types = new string[] {"edm.datetime"};
			}
			else if (name.Equals("round") || name.Equals("floor") ||
			         name.Equals("ceiling"))
			{
				types = new string[] {"edm.double"};
			}
            else if (name.Equals("isof"))
            {
                // These are two placeholder entries, so isof accepts a value and a type name, and
                // neither argument is quoted.
                types = new string[] { "expression", "type" };
            }

			return types;
		}

        /// <summary>
        /// Decides how a compared value is formatted and quoted: edm.boolean for the match tests
        /// and isof, edm.int for length, indexof and date parts, and edm.string for text functions
        /// and any unlisted name.
        /// </summary>
        private static string GetFunctionReturnType(IFunctionNode function, ValueList2<IRowData> columns)
		{
			string name = function.H;
            name = name.ToLower();
            
            string dataType = "edm.string";

			if (name.Equals("substringof") || name.Equals("endswith") ||
			    name.Equals("startswith") || name.Equals("isof"))
			{
				dataType = "edm.boolean";
			}
			else if (name.Equals ("length") || name.Equals ("indexof") ||
			         name.Equals ("day") || name.Equals ("hour") ||
			         name.Equals ("minute") || name.Equals ("month") ||
			         name.Equals ("second") || name.Equals ("year"))			
			{
				dataType = "edm.int";
			}
			else if (name.Equals ("replace") || name.Equals ("substring") ||
			         name.Equals ("tolower") || name.Equals("toupper") ||
			         name.Equals ("trim") || name.Equals("concat"))
			{
				dataType = "edm.string";
			}
			else if (name.Equals ("round") || name.Equals("floor") ||
			         name.Equals ("ceiling"))
			{
				
				// Rounding functions take a column first argument's type but keep only edm.double
				// or edm.decimal. Anything else, including an integer column or a non-column
				// argument, becomes edm.double, so round(Price) on an edm.decimal column compares
				// against 5m.
				if (function.I.S() > 0 && function.I.A (0) is IColumnNode )
				{
					dataType = GetColumnType ((IColumnNode) function.I.A (0), columns);
				}

				if (!dataType.Equals ("edm.double") && !dataType.Equals ("edm.decimal"))
				{
					dataType = "edm.double";
				}
			}

			return dataType;
		}

		/// <summary>
		/// Turns a raw value into an OData literal by type. Dates and times pass through
		/// ApiHelper.yS with the pattern shown and are wrapped as datetime'...',
		/// datetimeoffset'...' or time'...', and guids get guid'...'. Int64, decimal, double and
		/// single/float get the suffixes l, m, d and f, so 5 as edm.decimal becomes 5m. Other
		/// types, such as edm.string or edm.int32, come back unchanged.
		/// </summary>
		private static string FormatLiteral(string value, string dataType)
		{            
			if (dataType.Equals ("edm.datetime"))
			{
				string format = "yyyy-MM-dd\'T\'HH:mm:sszzz";
                value = "datetime\'" + ApiHelper.yS(value, "", format) + "\'";
			}
			else if (dataType.Equals ("edm.datetimeoffset"))
			{
				string format = "yyyy-MM-dd\'T\'HH:mm:sszzz";
                value = "datetimeoffset\'" + ApiHelper.yS(value, "", format) + "\'";
			}
			else if (dataType.Equals ("edm.time"))
			{
                string format = "HH:mm:sszzz";
                value = "time\'" + ApiHelper.yS(value, "", format) + "\'";
			}
			else if (dataType.Equals ("edm.guid"))
			{
				value = "guid\'" + value + "\'";	
			}
			else if (dataType.Equals ("edm.int64"))
			{
				value += "l";
			}
			else if (dataType.Equals ("edm.decimal"))
			{
				value += "m";
			}
			else if (dataType.Equals ("edm.double"))
			{
				value += "d";
			}
			else if (dataType.Equals ("edm.single") || dataType.Equals ("edm.float"))
			{
				value += "f";
			}
			
			return value;
		}

		/// <summary>
		/// Doubles single quotes, which is how OData escapes them inside a quoted literal; null
		/// passes through.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			if (value == null)
			{
				return value;
			}

			return value.Replace("\'", "\'\'");
		}

		private static string EscapeJson(string value)
		{
			if (value == null)
			{
				return value;
			}

			System.Text.StringBuilder escaped = new System.Text.StringBuilder(value.Length);

			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': escaped.Append("\\\\"); break;
					case '"': escaped.Append("\\\""); break;
					case '\n': escaped.Append("\\n"); break;
					case '\r': escaped.Append("\\r"); break;
					case '\t': escaped.Append("\\t"); break;
					case '\b': escaped.Append("\\b"); break;
					case '\f': escaped.Append("\\f"); break;
					default:
						if (c < ' ' || c == '\u2028' || c == '\u2029')
						{
							escaped.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							escaped.Append(c);
						}
						break;
				}
			}

			return escaped.ToString();
		}
        
		/// <summary>
		/// These keys name the schema values this class produces; SelectOperation reads
		/// EXACT_Filter and EXACT_Columns from the query row under the same text.
		/// </summary>
		public static string AddKey = "EXACT_Add";
		public static string DeleteKey = "EXACT_Delete";
		public static string FilterKey = "EXACT_Filter";
		public static string UpdateKey = "EXACT_Update";
		public static string ColumnsKey = "EXACT_Columns";
    }

    
	/// <summary>
	/// Returns a new ExactSchemaWrapper on every CreateSchema call; ExactOnlineConfig's static
	/// constructor registers this factory.
	/// </summary>
	internal sealed class ExactSchemaFactory : SchemaFactoryBase
    {
        public override SchemaProvider CreateSchema()
        {
			SchemaProvider schema = new ExactSchemaWrapper();
           
            return schema;
        }
    }
	/// <summary>
	/// Prepares an OAuth 2.0 exchange against the region's base URL and picks the handler by
	/// operation name. ProcessResult copies the token, refresh token, expiry and url from the
	/// result row into outputs.
	/// </summary>
	internal class OAuthOperation : ExactApiBase, IOperation, IExecutable
    {
			private IRowData connection;
			private IFeedBuilder feed;

			public void Execute (IFeedBuilder builder) {
				feed = builder;
				Initialize (feed);
				
                ILanguageService language = (ILanguageService)feed.Dp ("language.service");
				connection = language.fX ("_connection");

				IRowData query = language.fX ("_query");
				string region = responseElement.GetAttr ("Region");

				// An empty Region falls back to United States before the base URL is built.
				if (ApiHelper.dg (region))
				{
					region = "United States";
				}
        
                string authBaseUrl = BuildRegionUrl(region);
				string callbackUrl = responseElement.GetAttr ("CallbackUrl");
                
                responseElement.SetAttr ("access_token_url", authBaseUrl +  "/api/oauth2/token");
				responseElement.SetAttr ("authorize_url", authBaseUrl + "/api/oauth2/auth");
				responseElement.SetAttr ("version", "2.0");

				// authmode defaults to APP only when it is not already set, and the callback URL
				// defaults to a local address when none is given.
				if (ApiHelper.dg (responseElement.GetAttr ("authmode")))
				{
					responseElement.SetAttr ("authmode", "APP");       
				}

				if (ApiHelper.dg (callbackUrl))
				{
					responseElement.SetAttr ("callback_url", "http://localhost:12345");
				}
				else
				{
					responseElement.SetAttr ("callback_url", callbackUrl);
				}

				IOperation handler = null;

				string operationName = feed.DV ("OperationName");

				// Operations other than getting or refreshing an access token go to
				// DefaultAuthHandler. The two token operations set grant_type first, and a refresh
				// also passes the stored refresh token and forces WEB mode before
				// TokenExchangeHandler runs.
				if (!operationName.Equals ("GetOAuthAccessToken") && !operationName.Equals ("RefreshOAuthAccessToken"))
				{
					handler = new DefaultAuthHandler ();
				}
				else
				{
					if (operationName.Equals ("GetOAuthAccessToken"))
					{
						responseElement.SetAttr ("grant_type", "Code");
					}
					else
					{
						responseElement.SetAttr ("grant_type", "Refresh");
						responseElement.SetAttr ("refresh_token", feed.DV ("OauthRefreshToken"));
						responseElement.SetAttr ("authmode", "WEB");
					}

					handler = new TokenExchangeHandler ();
				}

				feed.Th (handler, responseElement, this);
			}

			public string GetDescription () {
				DescriptionBuilder description = new DescriptionBuilder ();

				description.Dn ("<rsb:info                     desc=\'Searches for an entity in QuickBooks given an object type and entity name.\'>");
				description.Dn ("<input name=\'*\'               desc=\'Inputs may vary for various operations.\' />");
				description.Dn ("<output name=\'id\'             desc=\'Id of the returned entity.\' />");
				description.Dn ("<output name=\'*\'              desc=\'Entities may be returned with many values.\' />");
				description.Dn ("</rsb:info>");
				
				string result = description.ToString ();
				
				return result;
			}

			public void ProcessResult (IRowData row) {
				feed.pX ("oauthaccesstoken", row.GetAttr ("oauth:token"));
				feed.pX ("oauthrefreshtoken", row.GetAttr ("param:refresh_token"));
				feed.pX ("expiresin", row.GetAttr ("param:expires_in"));
				feed.pX ("url", row.GetAttr ("oauth:url"));
				feed.fw ();
			}
    }
	/// <summary>
	/// Static registration data. The static constructor loads settings, registers the schema
	/// factory and maps operation keys to operation types, and the language runs it once per
	/// application domain before first use of the class.
	/// </summary>
	internal class ExactOnlineConfig
    {
			public static bool isInitialized = false;
			public static bool isConfigured = false;
			public static string[] requiredProperties = new string[0];
			public static string[] optionalProperties = null;

			public static LookupTable<string, System.Type> operationRegistry = new LookupTable<string, System.Type> ();
			public static LookupTable<string,System.Type> extraRegistry = null;

			public static SettingsBag settings = new SettingsBag ();

			static ExactOnlineConfig ()
			{
	            // Each setting is given as a single Name=value string.
	            settings.L("UseOAuth=*");
	            settings.L("XAuthProperties=User,Password");
	            settings.L("HasEmbeddedOAuthToken=True");
	            settings.L("ReplicationTimeCheckColumn=Modified, Created");
	            settings.L("ReplicationSupportDeleted=false");

				OperationRegistry.P (new App.Catalog.ExactSchemaFactory());
				
				operationRegistry.H ("MELMETRO.EXACTONLINEADOOPS.SELECT", typeof(App.Catalog.SelectOperation));
				operationRegistry.H ("MELMETRO.EXACTONLINEADOOPS.ADD", typeof(App.Catalog.AddEntity));
				operationRegistry.H ("MELMETRO.EXACTONLINEADOOPS.UPDATE", typeof(UpdateOperation));
				operationRegistry.H ("MELMETRO.EXACTONLINEADOOPS.DELETE", typeof(App.Catalog.DeleteOperation));
				operationRegistry.H ("MELMETRO.EXACTONLINEADOOPS.OAUTH", typeof(App.Catalog.OAuthOperation));
				operationRegistry.H ("MELMETRO.EXACTONLINEADOOPS.TESTCONNECTION", typeof(App.Catalog.TestConnectionOperation));
			}
    }
    /// <summary>
    /// Runs a paged query: filter, select and top come from the query row, and paging state travels
    /// between calls in rows@next as 'nextPageUrl|rowCount'. Execute resumes from that token and
    /// skips the request once the limit is reached. ProcessResult counts rows, records the next
    /// page on the row and writes its properties as outputs.
    /// </summary>
    internal class SelectOperation : ExactApiBase, IOperation, IExecutable
    {
        private IRowData connection;
		private IFeedBuilder feed;
		public void Execute(IFeedBuilder builder)
            {
				feed = builder;
				Initialize(feed);
                
                ILanguageService language = (ILanguageService)feed.Dp("language.service");
				this.connection = language.fX("_connection");

				IRowData query = language.fX("_query");

				string region = responseElement.GetAttr("Region");
				string division = responseElement.GetAttr("Division");

				if (ApiHelper.dg(division))
				{
					division = GetCurrentDivision(region);
				}

				string serviceUri = feed.DV("serviceuri");
				string tableName = feed.DV("tablename");
				// These are the values ExactCapabilities produced for the EXACT_Filter and
				// EXACT_Columns keys.
				string filter = query.GetAttr("EXACT_Filter");
				string columns = query.GetAttr("EXACT_Columns");
                // also set here so it can be retrieved in ProcessResult when checking done.
                limit = ApiHelper.k(query.GetAttr("limit"), 0);

				if (!ApiHelper.dg(filter)) {
					responseElement.SetAttr("filter", filter);
				}

                // A positive limit is sent as top; a limit of 0 sends none.
                if(limit > 0)
                {
                    responseElement.SetAttr("top", ""+limit);
                } 

				if (!ApiHelper.dg(columns)) {
					responseElement.SetAttr("select", columns);
				}

				responseElement.SetAttr("url", BuildServicePath(region, division, serviceUri));
                responseElement.SetAttr("entityset", tableName);

				// rows@next holds 'url|count' from an earlier ProcessResult. next[0] yields the
				// skip token sent as customurlparams, and next[1] restores rowCount so the limit
				// counts rows across pages.
				if (!ApiHelper.dg (feed.DV ("rows@next")))
                {
					string[] next = ApiHelper.g (feed.DV ("rows@next"), true, "|");
					responseElement.SetAttr ("customurlparams", GetSkipToken(next[0]));
					this.rowCount = ApiHelper.k(next[1], 0);
				}

				// With limit 10 and 10 rows already returned, no further request is made.
				if (limit > 0 && this.rowCount >= limit) {
					return;	
				}
				feed.Th(new CurrentDivisionRequest(), responseElement, this);
            }

			public string GetDescription()
            {
				DescriptionBuilder sb = new DescriptionBuilder();

				sb.Dn("<rsb:info                     desc=\'Searches for an entity in ExactOnline given an entity name.\'>");
				sb.Dn("<input name=\'*\'               desc=\'Inputs may vary for various operations.\' />");
				sb.Dn("<output name=\'id\'             desc=\'Id of the returned entity.\' />");
				sb.Dn("<output name=\'*\'              desc=\'Entities may be returned with many values.\' />");
				sb.Dn("</rsb:info>");
				
				string result = sb.ToString();
				
				return result;
			}

			public void ProcessResult(IRowData row)
            {
				
				// Rows past the limit are dropped without output, since a page can hold more rows
				// than remain.
				if (limit > 0 && this.rowCount >= limit) {
					return;	
				}
				this.rowCount++;

				string nextPage = row.GetAttr ("meta:nextpage");

				if (!ApiHelper.dg (nextPage))
				{
					// The count stored is taken after this row, so a resumed query continues the
					// limit check where this page ended.
					row.SetAttr ("rows@next", nextPage + "|" + this.rowCount);
				}

				string[] names = row.ListAttrs ("properties:*");

				for (int index = 0; index < names.Length; index++)
				{
					string attribute = names [index];
					// 11 is the length of the 'properties:' prefix, so properties:Code is output
					// as Code.
					string name = StringSlicer.P (attribute, 11, attribute.Length);
					feed.pX(name, row.GetAttr(attribute));
				}

				feed.fw();
            }

			/// <summary>
			/// Passes the position of '$skiptoken=' in the next-page URL to StringSlicer.L to get
			/// the custom URL parameters.
			/// </summary>
			private string GetSkipToken(string url)
			{
				string token = "";
				int start = url.IndexOf ("$skiptoken=");
				token = StringSlicer.L(url, start);

				return token;
			}

			/// <summary>
			/// rowCount counts the rows output for this query across pages; a limit of 0 disables
			/// the limit checks.
			/// </summary>
			private int rowCount = 0;
			private int limit = 0;
    }
	/// <summary>
	/// Tests a connection by requesting the Divisions entity set under the fixed /hrm/ service path
	/// for the resolved division. ProcessResult ignores the returned rows.
	/// </summary>
	internal class TestConnectionOperation : ExactApiBase, IOperation, IExecutable {
			private IRowData connection;
			private IFeedBuilder feed;

			public void Execute (IFeedBuilder builder) {
				feed = builder;
				Initialize (feed);
				
                ILanguageService language = (ILanguageService)feed.Dp ("language.service");
				connection = language.fX ("_connection");

				IRowData query = language.fX ("_query");

				string region = responseElement.GetAttr ("Region");
				string division = responseElement.GetAttr ("Division");

				if (ApiHelper.dg (division))
				{
					division = GetCurrentDivision(region);
				}

				string serviceUri = "/hrm/";
				string entitySet = "Divisions";
				
				responseElement.SetAttr ("url", BuildServicePath (region, division, serviceUri));
				responseElement.SetAttr ("entityset", entitySet);

				requestAttributes.Clear ();

				feed.Th (new CurrentDivisionRequest(), responseElement, this);
			}

			public string GetDescription () {
				string result = "";
				return result;
			}

			public void ProcessResult (IRowData row) {
			}
	}
}
