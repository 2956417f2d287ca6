/*
 * Runs a stored procedure call as an OData request. Execute configures the request, then
 * LoadProcedureMetadata stores the query, its parameters and the single matching procedure
 * definition and parameter list in fields, which ExecuteProcedure then reads. ExecuteProcedure
 * decides the URL base: a collection-bound associated table, a single bound table addressed by its
 * key values, or the service root. It appends the procedure name, qualified by schema namespace
 * except at the service root. Parameters go inline in the URL for GET (or when SkipMethodCheck is
 * set) and otherwise into a JSON or Atom body grouped by AssociationTarget. It then sets
 * output-mapping parameters and runs the request through ConnectionUrlProcedure.
 */
using System;
using Compression;
namespace Compression {
	internal class StoredProcedureRequest : ODataRequestWriter, IRequestPart {
		/// <summary>
		/// True gives "(a=1,b=2)" argument and key syntax; false gives "?a=1&amp;b=2".
		/// </summary>
		protected internal bool UseParentheses = true;
		/// <summary>
		/// This and the next four fields are filled by LoadProcedureMetadata and shared with
		/// ExecuteProcedure.
		/// </summary>
		protected internal QueryOperation ProcedureQuery = null;
		protected internal ParameterExpressionSet QueryParameters = null;
		protected internal ProcedureInfo[] ProcedureDefinitions = null;
		protected internal ParameterCollector ProcedureParameters = null;
		protected internal string ProcedureName = null;
		protected internal string SchemaName = null;
		protected internal string ContainerName = null;
		/// <summary>
		/// When true, parameters are written into the URL even if the procedure's method is not
		/// GET.
		/// </summary>
		protected internal bool SkipMethodCheck = false;
		public string GetBlankString() {
			string result = "";
			return result;
		}
		public void Execute(IRequestContext context) {
			this.ConfigureRequest(context);
			LoadProcedureMetadata(context);
			ExecuteProcedure(context);
		}
		/// <summary>
		/// A format object stored in the context takes priority. Otherwise OData 3 and below get an
		/// IntegerEdmChecker and later versions a NumericEdmChecker, marked as key. Date and time
		/// settings are applied only while the format has no base type.
		/// </summary>
		private EdmTypeCheckerBase GetBodyFormat(double version) {
			EdmTypeCheckerBase format = ((EdmTypeCheckerBase)(Context.GetObject("odatabodyformat")));
			if ((format == null)) {
				if ((version <= 3)) {
					format = new IntegerEdmChecker();
				} else {
					format = new NumericEdmChecker();
				}
				format.SetIsKey(true);
			}
			if ((StringUtil.IsNullOrEmpty(format.GetBaseType()))) {
				format.SetInfo(this.GetDateFormat(), this.GetDateTimeFormat(), this.GetTimeFormat(), this.GetDateTimeOffsetFormat(), TimeZone);
			}
			EdmTypeCheckerBase result = format;
			return result;
		}
		public void ExecuteProcedure(IRequestContext context) {
			// Fails unless insert, update and delete are all permitted. The dynamic-procedure
			// switch below then makes the whole method a no-op when it is off.
			Connection.EnsureAllowed("insert,update,delete", "ExecProcedure");
			bool useDynamic = Connection.GetBoolProperty("UseDynamicStoredProcedures", false);
			if ((!useDynamic)) {
				return;
			}
			// Reloads metadata only when none of the three pieces is present, for example if
			// ExecuteProcedure is called without Execute.
			if ((ProcedureQuery == null && ProcedureDefinitions == null && ProcedureParameters == null)) {
				LoadProcedureMetadata(context);
			}
			if ((ProcedureQuery.IsProcedureCall())) {
				bool unqualified = true;
				ProcedureInfo procedure = ProcedureDefinitions[0];
				RowList<EntityProperty> boundProperties = new RowList<EntityProperty>();
				LookupTable<string, AssociationTarget> targets = new LookupTable<string, AssociationTarget>();
				// The request is built only for exactly one procedure definition with a parameter
				// list; otherwise nothing is sent.
				if ((ProcedureDefinitions != null && ProcedureDefinitions.Length == 1 && ProcedureParameters != null)) {
					string httpMethod = procedure.GetAttribute("");
					string boundTable = null;
					string associatedTable = procedure.GetAttribute("other:associatedtable");
					string boundParamName = null;
					IExpressionList<EntityProperty> inputs = null;
					// Parsed query parameters are used as they are. Without them, every procedure
					// parameter that has a non-empty context value becomes a string constant input
					// named after the parameter.
					if ((QueryParameters != null)) {
						inputs = QueryParameters.GetItems();
					} else {
						inputs = new IExpressionList<EntityProperty>();
						int i = 0;
						while ((i < ProcedureParameters.Count())) {
							string paramName = ProcedureParameters.GetName(i);
							if ((!StringUtil.IsNullOrEmpty(context.GetValue(paramName)))) {
								EntityProperty input = new EntityTypeMarker(paramName, new ConstantExpression(ValueKind.String, context.GetValue(paramName)));
								inputs.Add(input);
							}
							i++;
						}
					}
					string selectedTable = null;
					RowList<string> tableOptions = null;
					// Table selection runs only when the procedure has no fixed associated table.
					// It stops at the first input whose parameter yields a non-empty table.
					if ((StringUtil.IsNullOrEmpty(associatedTable))) {
						ExpressionEnumerator<EntityProperty> tableEnumerator = inputs.Enumerate();
						try {
							while ((tableEnumerator.MoveNext())) {
								EntityProperty input = tableEnumerator.Current;
								string name = input.GetName();
								// Input names may carry a leading '@' that parameter names do not,
								// so "@id" is looked up as "id".
								if ((name.StartsWith("@"))) {
									name = StringHelper2.SubstringFrom(name, 1);
								}
								ParameterInfo parameter = ProcedureParameters.Find(name);
								if ((parameter != null)) {
									bool isFirstBound = StringUtil.ToBool(parameter.GetAttribute("other:isfirstbound"), false);
									selectedTable = parameter.GetAttribute("other:associatedtable");
									// A first-bound "_table" selector parameter with no associated
									// table takes the table name from the input value. The value
									// must appear in the parameter's option list, compared
									// case-insensitively, or the request fails with the list
									// shown.
									if ((isFirstBound && selectedTable == null && parameter.GetDirection() == 1 && parameter.GetName().EndsWith("_table") && input.GetValueExpression() != null)) {
										selectedTable = input.GetValueExpression().Evaluate().AsString((string)null);
										tableOptions = StringUtil.ToList(StringUtil.Split(parameter.GetAttribute("other:values"), true));
										if ((!StringUtil.Contains(tableOptions, selectedTable, true)))
										    {throw LocalizedMessages.CreateException(
											    "500",
											    "Table option [ {0} ] specified for {1} is not available. Please pick from the available options of [ {2} ]",
											    selectedTable,
											    parameter.GetName(),
											    parameter.GetAttribute("other:values")
										    );
										}
									}
									if ((!StringUtil.IsNullOrEmpty(selectedTable))) {
										break;
									}
								}
							}
						}
						finally {
							if (tableEnumerator != null) 
                                ((System.IDisposable)tableEnumerator).Dispose();
						}
					}
					// Classifies each input. First-bound inputs fix the bound or associated table
					// and supply keys, and all others are grouped per OData parameter name into
					// AssociationTarget entries for later serialisation.
					ExpressionEnumerator<EntityProperty> inputEnumerator = inputs.Enumerate();
					try {
						while ((inputEnumerator.MoveNext())) {
							EntityProperty input = inputEnumerator.Current;
							string name = input.GetName();
							if ((name.StartsWith("@"))) {
								name = StringHelper2.SubstringFrom(name, 1);
							}
							ParameterInfo parameter = ProcedureParameters.Find(name);
							bool isFirstBound = false;
							bool isCollection = false;
							// Bound and collection flags are read only while no associated table
							// is known. After one is chosen at the collection branch, later inputs
							// are all treated as not first-bound.
							if ((parameter != null && StringUtil.IsNullOrEmpty(associatedTable))) {
								isCollection = parameter.GetAttribute("other:odataparamtype").StartsWith("Collection(");
								isFirstBound = StringUtil.ToBool(parameter.GetAttribute("other:isfirstbound"), false);
							}
							// The "_table" selector is only a switch, so it is kept out of the key
							// candidates.
							if ((isFirstBound && !StringUtil.IsNullOrEmpty(selectedTable) && (!name.EndsWith("_table")))) {
								boundProperties.Add(input);
							}
							// The first non-collection first-bound input fixes the bound table,
							// and the first collection one fixes the associated table; both
							// remember the OData parameter name.
							if ((isFirstBound && !StringUtil.IsNullOrEmpty(selectedTable) && boundTable == null && !isCollection)) {
								boundTable = selectedTable;
								boundParamName = parameter.GetAttribute("other:odataparamname");
							} else {
								if ((isFirstBound && !StringUtil.IsNullOrEmpty(selectedTable) && associatedTable == null && isCollection)) {
									associatedTable = selectedTable;
									boundParamName = parameter.GetAttribute("other:odataparamname");
								} else {
									// A second table is accepted only when it comes from the same
									// OData parameter's "_table" selector; two different bound
									// tables in one call are rejected.
									if ((isFirstBound && !StringUtil.IsNullOrEmpty(selectedTable) && (!boundTable.Equals(selectedTable)))) {
										if ((parameter.GetAttribute("other:odataparamname").Equals(boundParamName) && name.EndsWith("_table"))) {
											boundTable = selectedTable;
										} else {
											throw new CodedException("500", ((((("Unable to honor the request. " + "Keys from tables [") + boundTable) + "] and [") + selectedTable) + "] were referenced, but only one may be used at a time."));
										}
									} else {
										if ((!isFirstBound)) {
											string odataParamName = parameter.GetAttribute("other:odataparamname");
											AssociationTarget target = null;
											// Inputs sharing an OData parameter name share one
											// target, created on first sight with that parameter's
											// associated table.
											if ((targets.ContainsKey(odataParamName))) {
												target = targets.Get(odataParamName);
											} else {
												target = new AssociationTarget();
												target.TableName = parameter.GetAttribute("other:associatedtable");
												target.ParameterName = odataParamName;
												targets.Put(target.ParameterName, target);
											}
											target.ColumnMap.Put(input, parameter);
										}
									}
								}
							}
						}
					}
					finally {
						if (inputEnumerator != null) 
                            ((System.IDisposable)inputEnumerator).Dispose();
					}
					DecimalBuilder url = new DecimalBuilder();
					string body = null;
					// An associated table gives the entity-set href with no key segment, and the
					// procedure name is then namespace-qualified.
					if ((!StringUtil.IsNullOrEmpty(associatedTable))) {
						ODataRequest table = UriFormatter.GetTable(context, associatedTable, false);
						url.Append(table.GetAttribute("other:TableHref"));
						unqualified = false;
					} else {
						if ((!StringUtil.IsNullOrEmpty(boundTable))) {
							ODataRequest table = UriFormatter.GetTable(context, boundTable, false);
							ColumnFilter keyColumns = UriFormatter.GetColumnSet(context, boundTable);
							if ((table == null || keyColumns == null)) {
								throw new CodedException("500", (("Unable to find metadata for a table name matching [" + boundTable) + "]."));
							}
							LookupTable<string, EntityProperty> keyInputs = new LookupTable<string, EntityProperty>();
							// Each key column must be matched by a bound input whose
							// "other:heirarchy" text after its first '.' equals the column name,
							// ignoring case. For example "Order.OrderId" matches column OrderId. A
							// missing match or an empty value aborts.
							for (int i = 0; i < keyColumns.Count(); i++) {
								if ((keyColumns.IsKey(i))) {
									ColumnInfo column = keyColumns.Get(i);
									EntityProperty keyInput = null;
									string keyName = null;
									ItemEnumerator<EntityProperty> boundEnumerator = boundProperties.Enumerate();
									try {
										while (boundEnumerator.MoveNext())
										{EntityProperty candidate = boundEnumerator.Current;
											string name = candidate.GetName();
											if ((name.IndexOf('@') == 0)) {
												name = StringHelper2.SubstringFrom(name, 1);
											}
											ParameterInfo parameter = ProcedureParameters.Find(name);
											string hierarchy = parameter.GetAttribute("other:heirarchy");
											if ((!StringUtil.IsNullOrEmpty(hierarchy))) {
												string columnName = StringHelper2.SubstringFrom(hierarchy, (hierarchy.IndexOf('.') + 1));
												if ((StringUtil.EqualsIgnoreCase(column.GetName(), columnName))) {
													keyInput = candidate;
													keyName = column.GetName();
													break;
												}
											}
										}
									}
									finally {
										if (boundEnumerator != null)
										    {((System.IDisposable)boundEnumerator).Dispose();
										}
									}
									if ((keyInput == null)) {
										throw new CodedException("500", (((("Missing primary key input for [" + column.GetTableName()) + ".") + column.GetName()) + "]."));
									}
									if ((StringUtil.IsNullOrEmpty(keyInput.GetValueExpression().Evaluate().AsString((string)null)))) {
										throw new CodedException("500", (("Missing primary key input for parameter [" + keyInput.GetName()) + "]."));
									}
									keyInputs.Put(keyName, keyInput);
								}
							}
							string tableHref = table.GetAttribute("other:TableHref");
							// One key gives ".../Orders(<lit>)"; several give
							// ".../Orders(A=<litA>,B=<litB>)", or "?A=<litA>&B=<litB>" without
							// parentheses. The literal is formatted from the parameter's OData
							// type.
							if ((keyInputs.Count() > 0)) {
								KeyEnumerator keys = keyInputs.GetKeys();
								while (keys.MoveNext())
								{string keyName = ((string)(keys.GetCurrent()));
									EntityProperty keyInput = keyInputs.Get(keyName);
									string name = keyInput.GetName();
									if ((name.IndexOf('@') == 0)) {
										name = StringHelper2.SubstringFrom(name, 1);
									}
									ParameterInfo parameter = ProcedureParameters.Find(name);
									string paramType = parameter.GetAttribute("other:odataparamtype");
									string literal = ODataFormatter.FormatLiteralWithOptions(paramType, keyInput.GetValueExpression().Evaluate().AsString((string)null), this.GetNumericVersion(), "", false, this.GetDateFormat(), this.GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), TimeZone, true);
									if ((url.Length() == 0)) {
										url.Append(tableHref).Append((UseParentheses ? "(" : "?"));
										unqualified = false;
									} else {
										if ((!UseParentheses)) {
											url.Append("&");
										} else {
											url.Append(",");
										}
									}
									if ((keyInputs.Count() > 1)) {
										url.Append(((("" + StringUtil.EscapeKey(keyName)) + "=") + literal));
									} else {
										url.Append(literal);
									}
								}
								if ((UseParentheses)) {
									url.Append(")");
								}
							} else {
								// A table with no key columns is addressed by its href alone,
								// still qualified.
								unqualified = false;
								url.Append(tableHref);
							}
						} else {
							// Without any bound or associated table, the call is made against the
							// service root, from ServiceUrl or else the "url" parameter, and stays
							// unqualified.
							if ((!StringUtil.IsNullOrEmpty(ServiceUrl))) {
								url.Append(ServiceUrl);
							} else {
								if ((!StringUtil.IsNullOrEmpty(Parameters.Get("url")))) {
									url.Append(Parameters.Get("url"));
								}
							}
						}
					}
					if ((url.LastIndexOf("/") != (url.Length() - 1))) {
						url.Append('/');
					}
					// For example, "Proc" at the service root, but "NS.Proc" after a table href.
					url.Append((unqualified ? procedure.GetName() : ((procedure.GetAttribute("other:schemanamespace") + ".") + procedure.GetName())));
					if ((UseParentheses)) {
						url.Append("(");
					} else {
						url.Append("?");
					}
					// Inline form: every grouped input becomes name=literal, separated by "," or
					// "&" after the first, giving for example "NS.Proc(a=1,b=2)".
					if ((httpMethod.Equals("GET") || SkipMethodCheck)) {
						KeyEnumerator targetKeys = targets.GetKeys();
						bool first = true;
						while ((targetKeys.MoveNext())) {
							string odataParamName = ((string)(targetKeys.GetCurrent()));
							AssociationTarget target = targets.Get(odataParamName);
							KeyEnumerator columnKeys = target.ColumnMap.GetKeys();
							while ((columnKeys.MoveNext()))
							{EntityProperty input = ((EntityProperty)(columnKeys.GetCurrent()));
								ParameterInfo parameter = target.ColumnMap.Get(input);
								string paramType = parameter.GetAttribute("other:odataparamtype");
								// Strips the wrapper to get the element type:
								// "Collection(Edm.Int32)" skips its 11-character prefix and the
								// trailing ")" to give "Edm.Int32".
								if ((paramType.StartsWith("Collection("))) {
									paramType = StringHelper2.SubstringRange(paramType, 11, (paramType.Length - 1));
								}
								string enumType = "";
								bool isEnumeration = StringUtil.ToBool(parameter.GetAttribute("other:isenumeration"), false);
								if ((isEnumeration)) {
									enumType = paramType;
								}
								string literal = ODataFormatter.FormatLiteralWithOptions(paramType, input.GetValueExpression().Evaluate().AsString((string)null), this.GetNumericVersion(), enumType, false, this.GetDateFormat(), this.GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), TimeZone, true);
								url.Append(((((((!first ? (UseParentheses ? "," : "&") : "")) + parameter.GetAttribute("other:odataparamname")) + "=") + literal)));
								first = false;
							}
						}
					} else {
						// Body form: the first table's metadata decides the content type, and any
						// metadata failure is rethrown as a 500 CodedException carrying its
						// message.
						DecimalBuilder payload = new DecimalBuilder();
						ODataRequest[] tables = null;
						try {
							tables = Connection.GetTables(null, null, null);
						}
						catch (System.Exception ex) {
							throw new CodedException("500", StringUtil.GetMessage(ex), ex);
						}
						string contentType = this.GetContentType((ColumnInfoSource)tables[0]);
						LookupTable<string, EdmPropertyInfo> properties = new LookupTable<string, EdmPropertyInfo>();
						KeyEnumerator targetKeys = targets.GetKeys();
						while ((targetKeys.MoveNext()))
						{string odataParamName = ((string)(targetKeys.GetCurrent()));
							AssociationTarget target = targets.Get(odataParamName);
							// The property table is reused and emptied for each target so entries
							// do not leak between entities.
							properties.Clear();
							ColumnFilter targetColumns = null;
							ODataRequest targetTable = null;
							ODataTextPair entityName = null;
							// Targets with an associated table are serialised as an entity. Its
							// namespace and name come from the table, else from its first column.
							if ((!StringUtil.IsNullOrEmpty(target.TableName))) {
								entityName = new ODataTextPair();
								targetTable = UriFormatter.GetTable(context, target.TableName, true);
								targetColumns = UriFormatter.GetTableColumns(context, targetTable.GetCatalog(), targetTable.GetSchema(), target.TableName);
								entityName.Primary = StringUtil.Coalesce(targetTable.GetAttribute("other:schemanamespace"), targetColumns.GetAttribute(0, "other:schemanamespace"));
								entityName.Secondary = StringUtil.Coalesce(targetTable.GetAttribute("other:entityname"), targetColumns.GetAttribute(0, "other:entityname"));
							}
							KeyEnumerator columnKeys = target.ColumnMap.GetKeys();
							while ((columnKeys.MoveNext()))
							{EntityProperty input = ((EntityProperty)(columnKeys.GetCurrent()));
								ParameterInfo parameter = target.ColumnMap.Get(input);
								string hierarchy = parameter.GetAttribute("other:heirarchy");
								// A hierarchy such as "Param.Address.City" is trimmed after the
								// first '.' and has dots turned into underscores, giving
								// "Address_City", which must name a target column.
								if ((targetColumns != null && hierarchy != null && (hierarchy.IndexOf('.') > -1))) {
									hierarchy = StringHelper2.SubstringFrom(hierarchy, (hierarchy.IndexOf('.') + 1));
									hierarchy = hierarchy.Replace('.', '_');
									if (!targetColumns.Contains(hierarchy)) {
										throw new CodedException("500", (((("Unable to determine how to reference the parameter [" + parameter.GetName()) + "] against the table [") + target.TableName) + "]."));
									}
									EdmPropertyInfo property = this.CreateParameter(context, targetColumns.Find(hierarchy));
									// A null input value stays null in the property rather than
									// becoming text.
									if ((input.GetValueExpression().Evaluate().GetKind() == ValueKind.Null)) {
										property.outputText = null;
									} else {
										property.outputText = input.GetValueExpression().Evaluate().AsString((string)null);
									}
									properties.Put(property.name.ToLower(), property);
								} else {
									// Inputs without table mapping must be primitive Edm types or
									// collections of them, and are written straight into the
									// payload.
									string paramType = parameter.GetAttribute("other:odataparamtype");
									if ((StringUtil.IsNullOrEmpty(paramType) || (!paramType.StartsWith("Edm.") && !paramType.StartsWith("Collection(Edm.") && !paramType.StartsWith("#Collection(Edm.")))) {
										throw new CodedException("500", (("Unable to determine how to handle the parameter [" + parameter.GetName()) + "]."));
									}
									EdmPropertyInfo property = new EdmPropertyInfo();
									property.name = parameter.GetName();
									property.internalDataType = paramType;
									property.internalColumnName = parameter.GetName();
									property.outputText = input.GetValueExpression().Evaluate().AsString((string)null);
									if ((contentType.Contains("xml"))) {
										payload.Append(ODataFormatter.ToAtomProperty(property, "  ", this.GetNumericVersion()));
									} else {
										// JSON properties are separated by ",\r\n"; the first one
										// gets no separator.
										payload.Append((((payload.Length() > 0) ? ",\r\n" : "")) + ODataFormatter.ToJsonPayload(property, "  ", this.GetNumericVersion()));
									}
								}
							}
							// Entity targets are wrapped in an element or JSON member named after
							// the OData parameter.
							if ((targetColumns != null)) {
								if ((contentType.Contains("xml"))) {
									payload.Append(("  <" + target.ParameterName + ">"));
									payload.Append(ODataFormatter.BuildAtomEntry("", "", "  ", null, null, properties, this.GetNumericVersion(), GetBodyFormat(this.GetNumericVersion()), ""));
									payload.Append(("  </" + target.ParameterName + ">"));
								} else {
									payload.Append((((((payload.Length() > 0) ? ",\r\n" : "")) + "  \"" + target.ParameterName) + "\": "));
									payload.Append(ODataFormatter.BuildJsonEntry("", "", "  ", entityName.Primary, entityName.Secondary, properties, this.GetNumericVersion(), GetBodyFormat(this.GetNumericVersion()), ExcludeRootType, "storedprocedure"));
								}
							}
						}
						if ((contentType.Contains("xml"))) {
							body = payload.ToString();
						} else {
							// JSON payload members are wrapped in one object; Atom fragments are
							// used as they are.
							body = ((("{\r\n" + payload.ToString()) + "\r\n}"));
						}
					}
					if ((UseParentheses)) {
						url.Append(")");
					}
					int outputCount = 0;
					bool hasCollectionOutput = false;
					string collectionParamName = "";
					bool returnsComplexType = StringUtil.ToBool(procedure.GetAttribute("other:returnscomplextype"), false);
					bool usesJsonWrapper = StringUtil.ToBool(procedure.GetAttribute(""), false);
					// Output mapping is skipped when a subclass supplies custom output. Otherwise
					// a complex return with a name pushes results onto that navigation, and the
					// remaining cases derive paths from the output parameters.
					if ((!(HasCustomOutput()))) {
						if ((returnsComplexType && !StringUtil.IsNullOrEmpty(procedure.GetAttribute("other:returnsname")))) {
							Parameters.Set("parenttype", "NavigationEntity");
							Parameters.Set("pushonnavigation", procedure.GetAttribute("other:returnsname"));
						} else {
							if ((usesJsonWrapper)) {
								string outputName = "";
								int i = 0;
								while ((i < ProcedureParameters.Count())) {
									if ((ProcedureParameters.GetDirection(i) == 6 || ProcedureParameters.GetDirection(i) == 2)) {
										outputName = ProcedureParameters.GetName(i);
										break;
									}
									i++;
								}
								Parameters.Append("setcustompaths", "/json/d/");
								Parameters.Append("elementmap:path", ("d/" + procedure.GetName()));
								Parameters.Append("elementmap:name", outputName);
								Parameters.Set("repeatpath", procedure.GetName());
								Parameters.Append("elementmap:path", procedure.GetName());
								Parameters.Append("elementmap:name", outputName);
							} else {
								// Each output parameter sets the parent type, the last one seen
								// winning: collection outputs and non-primitive collections become
								// EntitySet and others Singleton. The scan stops once a second
								// output is seen.
								for (int i = 0; i < ProcedureParameters.Count(); i++) {
									if ((ProcedureParameters.GetDirection(i) == 6 || ProcedureParameters.GetDirection(i) == 2)) {
										outputCount++;
										ParameterInfo output = ProcedureParameters.Get(i);
										string outputType = output.GetAttribute("other:odataparamtype");
										bool outputIsCollection = StringUtil.ToBool(output.GetAttribute("other:iscollection"), false);
										if ((outputIsCollection || (outputType.StartsWith("Collection(") && !outputType.StartsWith("Collection(Edm.")))) {
											Parameters.Set("parenttype", "EntitySet");
										} else {
											Parameters.Set("parenttype", "Singleton");
										}
										if ((outputType.StartsWith("Collection(Edm."))) {
											hasCollectionOutput = true;
											collectionParamName = output.GetAttribute("other:odataparamname");
										}
										if ((outputCount > 1)) {
											break;
										}
									}
								}
							}
						}
					}
					// Only a lone primitive-collection output gets an element path, such as
					// "Result.Items" giving "/Result/Items".
					if ((hasCollectionOutput && outputCount == 1)) {
						Parameters.Set("xpathentityname", ("/" + collectionParamName.Replace(".", "/")));
					}
					Parameters.Set("url", url.ToString());
					Parameters.Set("httpmethod", httpMethod);
					Parameters.Set("postdata", body);
					Parameters.Set("addHeadersToOutput", "false");
					context.RunRequest(new ConnectionUrlProcedure(), Parameters);
				}
			}
		}
		/// <summary>
		/// Fills the shared metadata fields only for procedure calls. Schema and catalog default to
		/// the connection's. Every failure, including the not-found and metadata checks raised
		/// here, surfaces wrapped in a new BatchException.
		/// </summary>
		protected internal void LoadProcedureMetadata(IRequestContext context) {
			this.ProcedureQuery = ((QueryOperation)(context.GetObject("query")));
			if ((ProcedureQuery.IsProcedureCall())) {
				this.QueryParameters = ProcedureQuery.GetParameters();
				try {
					UriResolver reference = ProcedureQuery.GetProcedureReference();
					if ((reference == null))
					    {throw ResourceFormatter.CreateError("GetProcedureName", "The \"{0}\" Stored Procedure is not found.", ProcedureQuery
						    .GetProcedureText());
					}
					SchemaName = StringUtil.Coalesce((reference.GetSchema()), Connection.GetDefaultSchema());
					ContainerName = StringUtil.Coalesce((reference.GetCatalog()), Connection.GetDefaultCatalog());
					ProcedureName = reference.GetName();
					ProcedureDefinitions = Connection.GetProcedures(SchemaName, ContainerName, ProcedureName);
					ProcedureParameters = Connection.GetProcedureParameters(SchemaName, ContainerName, ProcedureName);
					if ((ProcedureDefinitions == null || ProcedureDefinitions.Length != 1 || ProcedureParameters == null)) {
						throw new BatchException((("Unable to retrieve metadata about the stored procedure " + ProcedureName) + "."));
					}
				}
				catch (System.Exception ex) {
					throw new BatchException(ex);
				}
			}
		}
		/// <summary>
		/// Copies column metadata into an EdmPropertyInfo for body serialisation. The collection
		/// flag is set only when the attribute is present, the key flag goes into hasSubItems, and
		/// navigation details are copied for navigation columns or, when BindOnNavigations is on,
		/// for columns naming a navigation property.
		/// </summary>
		protected internal EdmPropertyInfo CreateParameter(IRequestContext context, ColumnInfo column) {
			EdmPropertyInfo property = new EdmPropertyInfo();
			property.name = column.GetName();
			property.internalColumnName = column.GetAttribute("other:internalcolumnname");
			property.keyText = column.GetTableName();
			property.scale = column.GetScale();
			property.internalDataType = column.GetAttribute("other:internaldatatype");
			property.schemaNamespaceText = column.GetAttribute("other:schemanamespace");
			if ((!StringUtil.IsNullOrEmpty((column.GetAttribute("other:iscollection"))))) {
				property.isCollection = StringUtil.ToBool((column.GetAttribute("other:iscollection")), false);
			}
			property.hasSubItems = column.IsKey();
			property.isNavigation = StringUtil.ToBool((column.GetAttribute("other:isnavigation")), false);
			if ((property.isNavigation || (!StringUtil.IsNullOrEmpty((column.GetAttribute("other:navproperty"))) && BindOnNavigations))) {
				property.navigationEntitySet = column.GetAttribute("other:navigationentityset");
				property.isCollectionText = column.GetAttribute("other:naviscollection");
				property.navigationProperty = column.GetAttribute("other:navproperty");
			}
			EdmPropertyInfo result = property;
			return result;
		}
		/// <summary>
		/// Hook for subclasses; returning true bypasses the default output-path setup in
		/// ExecuteProcedure.
		/// </summary>
		protected internal virtual bool HasCustomOutput() {
			bool result = false;
			return result;
		}
		public StoredProcedureRequest() {
		}
	}
}
