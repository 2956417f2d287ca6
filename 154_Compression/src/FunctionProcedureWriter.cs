/*
 * Writes procedure-parameter metadata rows for the OData functions and actions of a service model
 * when the connection enables UseDynamicStoredProcedures. For each group of same-named operations,
 * ResolveBindings walks every overload's parameters and flattens complex, entity and association
 * types into named entries, held in a lookup table for deduplication and in an ordered list for
 * output. addProcParam turns that list into IN rows, and processReturnColumn expands the return
 * type into RESULT_COLUMN rows with dotted column names. Rows are written through
 * WriteProcedureParameter, which subclasses may override.
 */
namespace Compression {
	internal class FunctionProcedureWriter : ODataRequestWriter, IRequestPart {
		public string GetSuffix() {
			string logId = "";

			return logId;
		}

		public void Generate(IRequestContext table) {
			this.ConfigureRequest(table);
			this.WriteFunctionProcedures(table);
		}

		public void WriteFunctionProcedures(IRequestContext table) {
			bool useDynamicProcedures = Connection.getBoolProperty("UseDynamicStoredProcedures", false);
			if (useDynamicProcedures == false) {
				return;
			}
			Parameters.setProperty("getfunctions", "true");

			ConnectionTransactionProcedure connectedModule = new ConnectionTransactionProcedure();
			table.addModule(connectedModule, Parameters);
			RecordEntry model = connectedModule.GetCurrentConnection();
			processFunctions(model, table, Connection);
			if (StringUtil.isEmpty(Connection.getPropertyString("_DetectedODataVersion"))) {
				Connection.setProperty("_DetectedODataVersion", model.Weight + "");
			}
			connectedModule.Disconnect();
		}

		/// <summary>
		/// No written names are recorded here, so a name found in several schemas is written once
		/// per schema. sss is never empty, because GroupBindingsByName creates a list only when
		/// adding to it.
		/// </summary>
		private void processFunctions(RecordEntry model, IRequestContext table, DriverConnection sourceProps) {
			foreach (SchemaCatalog2 service in model.Entries) {
				if (service.Actions != null) {
					LookupTable<string, RowList<TypeNameComparer>> types = GroupBindingsByName(service);
					KeyEnumerator keys = types.keys();
					LookupTable<string, RequestOptions> navPropertyValues = new LookupTable<string, RequestOptions>();
					EntryList<RequestOptions> complexParms = new EntryList<RequestOptions>();
					while (keys.moveNext()) {
						string schemaName = (string)keys.current();
						RowList<TypeNameComparer> sss = types.get(schemaName);
						navPropertyValues.Clear();
						complexParms.Clear();
						if (ResolveBindings(service, model.Entries, navPropertyValues, complexParms, sss)) {
							TypeNameComparer schema = sss.getItem(0);
							addProcParam(table, service, schema.TypeName, schema.Namespace, complexParms, sourceProps);

							// Any return type without the Edm. prefix goes through
							// processReturnColumn, including Collection(Edm.String), which is
							// unwrapped there into one array column named "output"; isCollection
							// is true only for collections of non-Edm types.
							if (schema.Namespace.StartsWith("Edm.") == false) {
								processReturnColumn(table, service, model.Entries, schema.TypeName, schema.Namespace, null, schema.Namespace.StartsWith("Collection(") && !schema.Namespace.StartsWith("Collection(Edm."), true, sourceProps);
							} else {
								// A scalar primitive return becomes a single RESULT_COLUMN named
								// Result.
								WriteProcedureParameter(table, schema.TypeName, "Result", schema.Namespace, "RESULT_COLUMN", null, null, "EvdeFen.Result", schema.Namespace, false, false, false, sourceProps.getDefaultSchema(), sourceProps.getDefaultCatalog());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Groups the Actions by TypeName, so overloads share one list in their original order.
		/// </summary>
		public static LookupTable<string, RowList<TypeNameComparer>> GroupBindingsByName(SchemaCatalog2 s) {
			LookupTable<string, RowList<TypeNameComparer>> result = new LookupTable<string, RowList<TypeNameComparer>>();
			foreach (TypeNameComparer schema in s.Actions) {
				RowList<TypeNameComparer> sss = null;
				if (result.ContainsKey(schema.TypeName)) {
					sss = result.get(schema.TypeName);
				} else {
					sss = new RowList<TypeNameComparer>();
					result.put(schema.TypeName, sss);
				}
				sss.Add(schema);
			}
			return result;
		}

		/// <summary>
		/// The action and bound flags come from the first overload only and apply to every
		/// overload. All overloads write into the same two collections, so their parameters merge,
		/// and the result is true when at least one overload resolves.
		/// </summary>
		public static bool ResolveBindings(SchemaCatalog2 service, EntryList<SchemaCatalog2> services, LookupTable<string, RequestOptions> navPropertyValues, EntryList<RequestOptions> complexParms, RowList<TypeNameComparer> sss) {
			int compatibleMatches = 0;
			bool isAction = false;
			bool bindingIsBound = false;
			for (int i = 0; i < sss.size(); i++) {
				TypeNameComparer schema = sss.getItem(i);
				if (i == 0) {
					isAction = schema.IsUnicode;
					bindingIsBound = schema.IsNullable;
				}
				if (ResolvePath(schema, true, service, services, navPropertyValues, complexParms, bindingIsBound, isAction)) {
					compatibleMatches++;
				}
			}

			return (compatibleMatches >= 1);
		}

		/// <summary>
		/// Checks the parameters in order and stops at the first incompatible one; an operation
		/// with no facets resolves as compatible.
		/// </summary>
		public static bool ResolvePath(TypeNameComparer schema, bool compatible, SchemaCatalog2 service, EntryList<SchemaCatalog2> services, LookupTable<string, RequestOptions> navPropertyValues, EntryList<RequestOptions> complexParameters, bool bindingIsBound, bool isAction) {
			string modifiedTypeName = null;
			for (int j = 0; compatible && j < schema.Facets.size(); j++) {
				bool isArray = false;
				FacetInfo thisParm = schema.Facets.get(j);
				modifiedTypeName = thisParm.Type;
				if (modifiedTypeName.StartsWith("Collection(")) {
					isArray = true;
					modifiedTypeName = StringHelper2.substring(modifiedTypeName, 11);
					modifiedTypeName = StringHelper2.substring(modifiedTypeName, 0, modifiedTypeName.Length - 1);
					// An unbound operation may take collections only of Edm types; a bound one may
					// take a collection only as its first, binding parameter, of any element type.
					// Collection(Edm.String) at index 1 of a bound operation therefore fails here.
					if (!((modifiedTypeName.StartsWith("Edm.") || bindingIsBound) && (!bindingIsBound || j == 0))) {
						return false;
					}
				}

				compatible = isCompatible(service, services, navPropertyValues, complexParameters, thisParm, j, modifiedTypeName, bindingIsBound, isArray, isAction);
			}
			return compatible;
		}

		/// <summary>
		/// Non-Edm types take one of three paths: the binding parameter of a bound operation, any
		/// parameter of an action, or a function parameter, which accepts only a complex type that
		/// is an Int32PropertyInfo. Lookups try association, then entity type, then complex type,
		/// so a name matching several kinds uses the first one found.
		/// </summary>
		private static bool isCompatible(SchemaCatalog2 service, EntryList<SchemaCatalog2> services, LookupTable<string, RequestOptions> navPropertyValues, EntryList<RequestOptions> complexParameters, FacetInfo parm, int parameterIndex, string typeName, bool bindingIsBound, bool isArray, bool isAction) {
			bool result = false;
			if (typeName.StartsWith("Edm.") == false) {
				if (bindingIsBound && parameterIndex == 0) {
					if (isArray) {
						// A collection binding parameter is registered under its own name and
						// always counts as compatible.
						result = processNavigationKeyValues(services, navPropertyValues, complexParameters, parm, typeName, isArray, true, false);
					}
					else {
						CaseInsensitiveNameComparer association = FindAssociation(services, typeName);
						SchemaElement entityType = association != null ? null : FindEntityType(services, typeName);
						StructuralDefinition complexType = entityType != null || association != null ? null : FindSchemaType(services, typeName);
						if (association != null) {
							// An association is flattened through its Parent entity, and its name
							// is added to the Columns of every entry registered for it.
							result = processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, true, true, association, association.Parent, null, parm.Name + ".", result);
						}
						else if (complexType != null) {
							result = processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, true, true, null, null, complexType, parm.Name + ".", result);
						}
						else if (entityType != null) {
							result = processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, true, true, null, entityType, null, parm.Name + ".", result);
						}
						else {
							result = false;
						}
					}
				}
				else if (isAction) {
					CaseInsensitiveNameComparer association = FindAssociation(services, typeName);
					SchemaElement entityType = association != null ? null : FindEntityType(services, typeName);
					StructuralDefinition complexType = entityType != null || association != null ? null : FindSchemaType(services, typeName);
					if (association != null) {
						result = processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, false, false, association, association.Parent, null, parm.Name + ".", result);
					}
					else if (complexType != null) {
						result = processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, false, false, null, null, complexType, parm.Name + ".", result);
					}
					else if (entityType != null) {
						result = processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, false, false, null, entityType, null, parm.Name + ".", result);
					}
					else {
						result = false;
					}
				}
				else {
					StructuralDefinition complexType = FindSchemaType(services, typeName);
					if (complexType != null && complexType is Int32PropertyInfo) {
						result = processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, false, false, null, null, complexType, parm.Name + ".", result);
					}
					else {
						result = false;
					}
				}
			}
			else {
				// Functions reject primitive collections here even though ResolvePath let them
				// through; actions accept them.
				if (!isAction && isArray) {
					result = false;
				}
				else {
					result = true;
					// A primitive parameter is registered under its own name and is flagged
					// first-bound only as a bound operation's first parameter.
					addNavigationTypeValue(parm.Name, navPropertyValues, complexParameters, isArray, (bindingIsBound && parameterIndex == 0), typeName, parm.Name, null, parm.Name, typeName, false);
				}
			}
			return result;
		}

		/// <summary>
		/// Registers the parameter only when typeName names an association, yet returns true in
		/// every case.
		/// </summary>
		private static bool processNavigationKeyValues(EntryList<SchemaCatalog2> services, LookupTable<string, RequestOptions> navPropertyValues, EntryList<RequestOptions> complexParameters, FacetInfo parm, string typeName, bool isArray, bool isFirstBound, bool ignoreIsFirstBound) {
			CaseInsensitiveNameComparer association = FindAssociation(services, typeName);
			if (association != null) {
				addNavigationTypeValue(parm.Name, navPropertyValues, complexParameters, isArray, true, typeName, null, association, parm.Name, typeName, ignoreIsFirstBound);
			}
			return true;
		}

		/// <summary>
		/// Flattens a type into entries named prefix plus member key, so prefix "order." and key Id
		/// give "order.Id". Base types are handled first, through DefaultValue for complex types
		/// and Parent for entity types, so inherited members precede declared ones. If nothing is
		/// registered, the incoming result is returned.
		/// </summary>
		private static bool processNavigationComplexType(SchemaCatalog2 service, EntryList<SchemaCatalog2> services, LookupTable<string, RequestOptions> navPropertyValues, EntryList<RequestOptions> complexParameters, FacetInfo parm, string typeName, bool isArray, bool isFirstBound, bool skipNested, CaseInsensitiveNameComparer association, SchemaElement entityType, StructuralDefinition complexType, string prefix, bool result) {
			bool located = false;
			EntryList<SortableEntry> properties = null;
			if (complexType != null) {
				properties = complexType.Members;
				if (!StringUtil.isEmpty(complexType.DefaultValue)) {
					StructuralDefinition baseType = FindSchemaType(services, complexType.DefaultValue);
					if (baseType != null) {
						located = processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, isFirstBound, skipNested, association, null, baseType, prefix, result);
					}
				}
			}
			else {
				// An entity type marked IsCollection with no properties fails the parameter.
				if (entityType.IsCollection && entityType.Properties.size() == 0) {
					return false;
				}
				properties = entityType.Properties;
				if (entityType.Parent != null) {
					located = processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, isFirstBound, skipNested, association, entityType.Parent, null, prefix, result);
				}
			}
			if (!result && located) {
				result = located;
			}
			// An Int32PropertyInfo type becomes one Edm.String entry named by the prefix without
			// its trailing dot. Its reference type has service.Revision replaced by
			// service.Namespace, so Revision "A" and Namespace "My.Ns" turn "A.Color" into
			// "My.Ns.Color".
			if (complexType is Int32PropertyInfo) {
				string refHint = typeName;
				if (!StringUtil.isEmpty(service.Revision) && refHint.StartsWith(service.Revision)) {
					refHint = refHint.Replace(service.Revision, service.Namespace);
				}
				addNavigationTypeValue(StringHelper2.substring(prefix, 0, prefix.Length - 1), navPropertyValues, complexParameters, isArray, isFirstBound, "Edm.String", StringHelper2.substring(prefix, 0, prefix.Length - 1), association, parm.Name, refHint, true);
				result = true;
			}
			else {
				foreach (SortableEntry col in properties) {
					// Selected members are always registered; for the binding parameter, or when
					// skipNested is set, they are the only ones.
					if (col.IsSelected) {
						addNavigationTypeValue(prefix + col.SortKey, navPropertyValues, complexParameters, isArray, isFirstBound, col.Label, col.SortKey, association, parm.Name, typeName, false);
						result = true;
					}
					else if (!(skipNested || isFirstBound)) {
						// Otherwise, expanded non-Edm members are skipped and nested complex types
						// recurse with the nested type's Namespace appended to the prefix. result
						// becomes true even when the nested type is not found.
						if (col.IsExpanded && !col.Label.StartsWith("Edm.")) {
							continue;
						}
						if (!(col.Label.StartsWith("Edm.") || col.Label.StartsWith("Collection(Edm."))) {
							StructuralDefinition nestedType = FindSchemaType(services, col.Label);
							if (nestedType != null) {
								processNavigationComplexType(service, services, navPropertyValues, complexParameters, parm, typeName, isArray, isFirstBound, skipNested, association, null, nestedType, prefix == null ? parm.Name + "." : prefix + nestedType.Namespace + ".", result);
							}
							result = true;
						}
						else {
							addNavigationTypeValue(prefix + col.SortKey, navPropertyValues, complexParameters, isArray, isFirstBound, col.Label, col.SortKey, association, parm.Name, typeName, false);
							result = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// An entry is created once per name, and that first call fixes its flags and types; later
		/// calls only add association names. New entries go into navPropertyValues for lookup and
		/// complexParameters for output order.
		/// </summary>
		private static void addNavigationTypeValue(string name, LookupTable<string, RequestOptions> navPropertyValues, EntryList<RequestOptions> complexParameters, bool returnCollection, bool isFirstBound, string originalTypeName, string originalReference, CaseInsensitiveNameComparer association, string typeHint, string refHint, bool ignoreIsFirstBound) {
			RequestOptions property = null;
			if (navPropertyValues.ContainsKey(name)) {
				property = navPropertyValues.get(name);
			}
			else {
				property = new RequestOptions(isFirstBound, returnCollection, originalTypeName, name, typeHint, refHint, ignoreIsFirstBound);
				navPropertyValues.put(name, property);

				bool added = false;
				bool hintFound = false;
				// A first-bound entry goes into the run of entries sharing its typeHint, before
				// the first whose Value compares greater or whose Category differs. With [a.Id,
				// a.Name] under hint a, a.Key stops at a.Name and is inserted at index 1; with no
				// match it is appended.
				if (isFirstBound && complexParameters.size() > 0) {
					for (int k = 0; k < complexParameters.size(); k++) {
						if (hintFound == false && complexParameters.get(k).Category.Equals(typeHint)) {
							hintFound = true;
						}
						if (hintFound == true && !((name.CompareTo(complexParameters.get(k).Value) >= 0) && (complexParameters.get(k).Category.Equals(typeHint)))) {
							complexParameters.insert(property, k);
							added = true;
							break;
						}
					}
				}
				if (added == false) {
					complexParameters.Add(property);
				}
			}

			// Association names accumulate without duplicates in a list created on first use, and
			// its count decides how addProcParam writes the entry.
			if (association != null && !(property.Columns != null && property.Columns.Contains(association.Name))) {
				if (property.Columns == null) {
					property.Columns = new RowList<string>();
				}
				property.Columns.Add(association.Name);
			}
		}

		/// <summary>
		/// Writes one IN row per entry, in list order. Several associated columns give a plain row
		/// plus a Value_table row whose values join them with commas: Columns [Orders, Items] give
		/// rows p and p_table with "Orders,Items". One column becomes the associated table, and
		/// none writes a plain row.
		/// </summary>
		private void addProcParam(IRequestContext table, SchemaCatalog2 service, string name, string type, EntryList<RequestOptions> complexParameters, DriverConnection sourceProps) {
			foreach (RequestOptions parm in complexParameters) {
				if (parm.Columns != null && parm.Columns.size() > 1) {
					WriteProcedureParameter(table, name, parm.Value, parm.Name, "IN", null, null, parm.Category, parm.Label, parm.UseCache, parm.ReadOnly, parm.Overwrite, sourceProps.getDefaultSchema(), sourceProps.getDefaultCatalog());
					DecimalBuilder details = new DecimalBuilder();
					for (int j = 0; j < parm.Columns.size(); j++) {
						details.Append(details.Length() > 0 ? "," : "").Append(parm.Columns.getItem(j));
					}
					WriteProcedureParameter(table, name, parm.Value + "_table", parm.Name, "IN", null, details.ToString(), parm.Category, parm.Label, parm.UseCache, parm.ReadOnly, parm.Overwrite, sourceProps.getDefaultSchema(), sourceProps.getDefaultCatalog());
				}
				else if (parm.Columns != null && parm.Columns.size() == 1) {
					WriteProcedureParameter(table, name, parm.Value, parm.Name, "IN", parm.Columns.getItem(0), null, parm.Category, parm.Label, parm.UseCache, parm.ReadOnly, parm.Overwrite, sourceProps.getDefaultSchema(), sourceProps.getDefaultCatalog());
				}
				else {
					WriteProcedureParameter(table, name, parm.Value, parm.Name, "IN", null, null, parm.Category, parm.Label, parm.UseCache, parm.ReadOnly, parm.Overwrite, sourceProps.getDefaultSchema(), sourceProps.getDefaultCatalog());
				}
			}
		}

		/// <summary>
		/// Collection( is unwrapped only for the top-level return, where columnName is empty, and
		/// then sets isArray; a named collection member keeps its Collection( text and takes the
		/// single-column branch. Entity types are tried before complex types, and a type found as
		/// neither writes nothing.
		/// </summary>
		private void processReturnColumn(IRequestContext table, SchemaCatalog2 service, EntryList<SchemaCatalog2> services, string procedureName, string typeName, string columnName, bool isCollection, bool expandCollections, DriverConnection sourceProps) {
			bool isArray = false;
			if (typeName.StartsWith("Collection(") && StringUtil.isEmpty(columnName)) {
				typeName = StringHelper2.substring(typeName, 11, typeName.Length - 1);
				isArray = true;
			}
			if (!(typeName.StartsWith("Edm.") || typeName.StartsWith("Collection("))) {
				SchemaElement entityType = FindEntityType(services, typeName);
				if (entityType == null) {
					StructuralDefinition complexType = FindSchemaType(services, typeName);
					if (complexType != null) {
						// An Int32PropertyInfo complex type is written as one column instead of
						// being expanded.
						if (complexType is Int32PropertyInfo) {
							WriteProcedureParameter(table, procedureName, columnName, typeName, "RESULT_COLUMN", null, null, columnName, typeName, false, isArray, false, sourceProps.getDefaultSchema(), sourceProps.getDefaultCatalog());
						}
						else {
							WriteEntityProperties(service, services, table, complexType, procedureName, columnName, isCollection, false, expandCollections, sourceProps);
						}
					}
				}
				else {
					processEntityColumns(service, services, table, entityType, procedureName, columnName, isCollection, false, sourceProps);
				}
			}
			else {
				if (isCollection) {
					// other:iscollection is set before WriteProcedureParameter fills and finishes
					// the row.
					table.setValue("other:iscollection", "true");
				}
				WriteProcedureParameter(table, procedureName, columnName, typeName, "RESULT_COLUMN", null, null, columnName, typeName, false, isArray, false, sourceProps.getDefaultSchema(), sourceProps.getDefaultCatalog());
			}
		}

		/// <summary>
		/// Parent properties are written first. Each own property joins its key to the prefix with
		/// a dot, so prefix Customer and key City give Customer.City, later written as
		/// Customer_City.
		/// </summary>
		private void processEntityColumns(SchemaCatalog2 service, EntryList<SchemaCatalog2> services, IRequestContext table, SchemaElement entityType, string procedureName, string prefix, bool isCollection, bool isNested, DriverConnection sourceProps) {
			if (entityType.Parent != null) {
				processEntityColumns(service, services, table, entityType.Parent, procedureName, prefix, isCollection, isNested, sourceProps);
			}
			foreach (SortableEntry col in entityType.Properties) {
				this.processReturnColumn(table, service, services, procedureName, col.Label, (!StringUtil.isEmpty(prefix) ? prefix + "." : "") + col.SortKey, isCollection, false, sourceProps);
			}
		}

		/// <summary>
		/// Base members come first: DefaultValue is looked up as an entity type, then as a complex
		/// type, and a complex base that is this same object is ignored so the recursion ends.
		/// </summary>
		protected internal virtual void WriteEntityProperties(SchemaCatalog2 service, EntryList<SchemaCatalog2> services, IRequestContext table, StructuralDefinition complexType, string procedureName, string prefix, bool isCollection, bool isNested, bool expandCollections, DriverConnection sourceProps) {
			if (!StringUtil.isEmpty(complexType.DefaultValue)) {
				SchemaElement baseType = FindEntityType(services, complexType.DefaultValue);
				if (baseType != null) {
					processEntityColumns(service, services, table, baseType, procedureName, prefix, isCollection, isNested, sourceProps);
				}
				else {
					StructuralDefinition baseComplexType = FindSchemaType(services, complexType.DefaultValue);
					if (baseComplexType != null && !object.ReferenceEquals(baseComplexType, complexType)) {
						WriteEntityProperties(service, services, table, baseComplexType, procedureName, prefix, isCollection, isNested, expandCollections, sourceProps);
					}
				}
			}
			// Set only when expandCollections is on, the result is not a collection, and exactly
			// one member is a collection of a non-Edm type; that member's element type is then
			// expanded as columns. Nested calls get false, so this applies only at the top level,
			// mirroring FunctionImportWriter's returnsName rule.
			bool expandCollection = false;
			if (expandCollections && !isCollection) {
				foreach (SortableEntry col in complexType.Members) {
					bool isEntityCollection = col.Label.StartsWith("Collection(") && !col.Label.StartsWith("Collection(Edm.");
					if (!expandCollection && isEntityCollection) {
						expandCollection = true;
					}
					else if (expandCollection && isEntityCollection) {
						expandCollection = false;
						break;
					}
				}
			}
			foreach (SortableEntry col in complexType.Members) {
				string colType = col.Label;
				if (expandCollection && col.Label.StartsWith("Collection(") && !col.Label.StartsWith("Collection(Edm.")) {
					colType = StringHelper2.substring(colType, 11, colType.Length - 1);
				}
				if (!(colType.StartsWith("Edm.") || colType.StartsWith("Collection("))) {
					if (FindEntityType(services, colType) == null) {
						StructuralDefinition nestedType = FindSchemaType(services, colType);
						// A member typed with its own containing complex type is skipped, which
						// stops direct self-recursion.
						if (nestedType != null && object.ReferenceEquals(nestedType, complexType)) {
							continue;
						}
					}
				}
				this.processReturnColumn(table, service, services, procedureName, colType, (!StringUtil.isEmpty(prefix) ? prefix + "." : "") + col.SortKey, isCollection, false, sourceProps);
			}
		}

		/// <summary>
		/// Fills one metadata row. Schema and catalog come from GetSchemaName and GetCatalogName
		/// and fall back to the given defaults when empty. Dots in the parameter name become
		/// underscores, with the dotted form kept as other:heirarchy, and an empty name becomes
		/// output. Collections are typed string; other types map from the Edm name through
		/// EdmTypeMapper and SqlTypeNameMapper.
		/// </summary>
		protected internal virtual void WriteProcedureParameter(IRequestContext table, string procedureName, string parameterName, string dataType, string direction, string associatedTable, string values, string odataParamName, string odataParamType, bool isFirstBound, bool isCollection, bool isEnumeration, string schemaName, string catalogName) {
			table.setValue("BaseSchemaName", StringUtil.ifEmpty(GetSchemaName(Connection, Parameters), schemaName));
			table.setValue("BaseCatalogName", StringUtil.ifEmpty(GetCatalogName(Connection, Parameters), catalogName));
			table.setValue("ProcedureName", procedureName);
			table.setValue("ParameterName", parameterName != null && parameterName.Length > 0 ? parameterName.Replace('.', '_') : "output");
			table.setValue("DataTypeName", isCollection ? "string" : SqlTypeNameMapper.getTypeName(EdmTypeMapper.ParseTypeCode(dataType, EnableUuidDataType)));
			table.setValue("Direction", direction);
			if (parameterName != null && parameterName.IndexOf('.') > 0) {
				table.setValue("other:heirarchy", parameterName);
			}
			if (!StringUtil.isEmpty(associatedTable)) {
				table.setValue("other:associatedtable", associatedTable);
			}
			if (!StringUtil.isEmpty(values)) {
				table.setValue("other:values", values);
			}
			// The OData name is recorded only when it is non-empty and differs from the procedure
			// name.
			if (!(StringUtil.isEmpty(odataParamName) || procedureName.Equals(odataParamName))) {
				table.setValue("other:odataparamname", odataParamName);
			}
			if (isCollection) {
				table.setValue("other:odataparamtype", "Collection(" + odataParamType + ")");
			}
			else {
				table.setValue("other:odataparamtype", odataParamType);
			}
			if (isEnumeration) {
				table.setValue("other:isenumeration", "true");
			}
			if (isFirstBound) {
				table.setValue("other:isfirstbound", "true");
			}
			// For a first-bound collection with an associated table, other than a _table row,
			// setColumns("*") is called on the current row and endRow is not; every other row is
			// ended here.
			if (isFirstBound && isCollection && !parameterName.EndsWith("_table") && !StringUtil.isEmpty(associatedTable)) {
				table.currentRow().setColumns("*");
			}
			else {
				table.endRow();
			}
		}
	}
}
