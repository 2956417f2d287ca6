/*
 * Emits one metadata row per OData function or action into the writer's Context, but only when the
 * connection enables UseDynamicStoredProcedures. A connected module loads the service model, and
 * the static helpers of FunctionProcedureWriter group each schema's Actions by name and resolve
 * their parameters. The resolved binding parameter, the return shape and the HTTP method then
 * become row values. Names already written are kept in writtenProcedures, so a name repeated
 * across schemas or calls yields one row.
 */
namespace Compression {

	internal class FunctionImportWriter : ODataRequestWriter, IRequestPart {
		public string GetSuffix() {
			string logId = "";
			return logId;
		}


		public void Generate(IRequestContext table) {
			this.ConfigureRequest(table);
			WriteFunctionImports(table);
		}

		/// <summary>
		/// Sets getfunctions on Parameters before addModule receives them; the module stays
		/// connected while processFunctions reads the model and is disconnected afterwards.
		/// </summary>
		public void WriteFunctionImports(IRequestContext table) {
			bool useDynamicProcedures = Connection.getBoolProperty("UseDynamicStoredProcedures", false);
			if (useDynamicProcedures == false) {
				return;
			}
			Parameters.setProperty("getfunctions", "true");

			ConnectionTransactionProcedure connectedModule = new ConnectionTransactionProcedure();
			table.addModule(connectedModule, Parameters);
			RecordEntry o = connectedModule.GetCurrentConnection();
			processFunctions(o, table);
			if (StringUtil.isEmpty(Connection.getPropertyString("_DetectedODataVersion"))) {
				Connection.setProperty("_DetectedODataVersion", o.Weight + "");
			}
			connectedModule.Disconnect();
		}

		private void processFunctions(RecordEntry model, IRequestContext table) {
			LookupTable<string, RequestOptions> navPropertyValues = new LookupTable<string, RequestOptions>();
			EntryList<RequestOptions> complexParameters = new EntryList<RequestOptions>();
			foreach (SchemaCatalog2 s in model.Entries) {
				if (s.Actions == null) {
					continue;
				}
				LookupTable<string, RowList<TypeNameComparer>> types = FunctionProcedureWriter.GroupBindingsByName(s);

				KeyEnumerator keys = types.keys();
				while (keys.moveNext()) {
					string schemaName = (string)keys.current();
					RowList<TypeNameComparer> sss = types.get(schemaName);
					if (sss.size() < 1) {
						continue;
					}
					// Both collections are reused per name and filled by ResolveBindings, so they
					// are cleared first; otherwise entries from the previous name would carry
					// over.
					navPropertyValues.Clear();
					complexParameters.Clear();
					TypeNameComparer schema = sss.getItem(0);
					bool compatible = FunctionProcedureWriter.ResolveBindings(s, model.Entries, navPropertyValues, complexParameters, sss);
					// Skips a name already written, a group where no overload resolves, or a group
					// whose first overload IsSupported rejects.
					if (writtenProcedures.Contains(schema.TypeName) || !compatible || !IsSupported(schema)) {
						continue;
					}

					bool returnsComplexType = false;
					bool returnCollection = false;
					bool returnsPrimitive = false;
					string returnType = schema.Namespace;
					if (!StringUtil.isEmpty(schema.Namespace)) {
						returnCollection = schema.Namespace.StartsWith("Collection(");
						returnsPrimitive = schema.Namespace.StartsWith("Edm.");
					}
					if (returnCollection) {
						// Strips the 11-character "Collection(" prefix and the closing
						// parenthesis, so "Collection(NS.Order)" becomes "NS.Order".
						// returnsPrimitive was tested on the unstripped text, so
						// "Collection(Edm.Int32)" is not flagged primitive.
						returnType = StringHelper2.substring(returnType, 11, returnType.Length - 1);
					}
					string returnsName = "";
					string complexTypeName = "";
					// && binds tighter than ||, so the type lookup is skipped when the return is a
					// collection and AllowCollectionResults is false, or when the return type is
					// empty.
					if (!(returnCollection && !this.AllowCollectionResults || StringUtil.isEmpty(returnType))) {
						StructuralDefinition typeProperty = FindSchemaType(model.Entries, returnType);
						if (typeProperty != null) {
							returnsComplexType = true;
							complexTypeName = typeProperty.Namespace;
							if (!returnCollection) {
								// returnsName keeps a member key only if exactly one member is a
								// collection of a non-Edm type: Orders: Collection(NS.Order)
								// beside Name: Edm.String gives "Orders", while a second such
								// member resets it to empty.
								foreach (SortableEntry col in typeProperty.Members) {
									bool isEntityCollection = col.Label.StartsWith("Collection(") && !col.Label.StartsWith("Collection(Edm.");
									if (StringUtil.isEmpty(returnsName) && isEntityCollection) {
										returnsName = col.SortKey;
									} else if (!StringUtil.isEmpty(returnsName) && isEntityCollection) {
										returnsName = "";
										break;
									}
								}
							}
						}
					}

					// IsNullable is the flag ResolveBindings treats as bound, so the first facet
					// is the binding parameter; UseCache and ReadOnly are what addProcParam passes
					// as isFirstBound and isCollection, and one association then names the
					// associated table.
					if (schema.IsNullable && schema.Facets.size() > 0 && navPropertyValues.ContainsKey(schema.Facets.get(0).Name)) {
						RequestOptions boundParameter = navPropertyValues.get(schema.Facets.get(0).Name);
						if (boundParameter.ReadOnly && boundParameter.UseCache && boundParameter.Columns.size() == 1) {
							Context.setValue("other:associatedtable", boundParameter.Columns.getItem(0));
						}
					}

					bool containsComplexTypeInput = false;
					if (schema.Facets.size() > 0) {
						foreach (FacetInfo parm in schema.Facets) {
							// Any facet type without the Edm. prefix sets the flag, including
							// primitive collections such as Collection(Edm.String).
							if (!parm.Type.StartsWith("Edm.")) {
								containsComplexTypeInput = true;
								break;
							}
						}
					}

					// An explicit schema.Name wins; otherwise IsUnicode, which ResolveBindings
					// uses as the action flag, picks POST and its absence GET.
					string httpMethod = null;
					if (!StringUtil.isEmpty(schema.Name)) {
						httpMethod = schema.Name;
					} else {
						httpMethod = schema.IsUnicode ? "POST" : "GET";
					}

					Context.setValue("BaseSchemaName", GetSchemaName(Connection, Parameters));
					Context.setValue("BaseCatalogName", GetCatalogName(Connection, Parameters));
					Context.setValue("other:httpmethod", httpMethod);
					Context.setValue("ProcedureName", schema.TypeName);
					Context.setValue("other:schemanamespace", s.Namespace);

					if (returnCollection) {
						Context.setValue("other:returnscollection", "true");
					}

					if (returnsComplexType) {
						Context.setValue("other:returnscomplextype", "true");
						Context.setValue("other:returnsname", returnsName);
						Context.setValue("other:returnscomplextypename", complexTypeName);
					} else if (returnsPrimitive) {
						Context.setValue("other:returnsprimitivetype", "true");
					}

					Context.setValue("other:containsComplexTypeInput", StringUtil.toString(containsComplexTypeInput));

					if (StringUtil.isEmpty(Connection.getPropertyString("_DetectedODataVersion"))) {
						Connection.setProperty("_DetectedODataVersion", model.Weight + "");
					}
					// ConfigureProcedure runs before endRow so an override can add values to this
					// same row.
					ConfigureProcedure(Context);
					Context.endRow();
					writtenProcedures.Add(schema.TypeName);
				}
			}
		}

		protected internal virtual bool IsSupported(TypeNameComparer schema) {
			bool result = true;
			return result;
		}

		protected internal virtual void ConfigureProcedure(IRequestContext table) {
		}

		protected internal bool AllowCollectionResults = false;
		private RowList<string> writtenProcedures = new RowList<string>();
	}
}
