/*
 * Builds column metadata for every table of the requested schemas from schema types in the
 * urn:com.workday/bsvc namespace, then hands each column row to dmy. Ug reads connection options
 * and loops over the comma-separated schema names. For each table, LoadSchemaTables resets the
 * shared fields (atTable, atSchema, atSpec, atEnumerations) that every later helper reads.
 * Response columns come from TableMetadata or ParentChildMetadata, and criteria, reference and
 * filter columns come from row expressions passed through ApplyWhere. Every column row is appended
 * to atSpec by AddColumn, so ExpandMultipleValuesColumns and then ApplyTableDefinition must run
 * last for each table.
 */
using System;

namespace alviNor
{
	class WzQ : WiA, LP
	{
		private string atCatalog;
		private string atSchema;
		/// <summary>
		/// Name of the table being processed; helpers use it for TableName, and a '_' in it marks a
		/// child table.
		/// </summary>
		private string atTable;

		/// <summary>
		/// Column rows for the current table, in output order. It is replaced for each table, and
		/// ExpandMultipleValuesColumns inserts generated columns into it by index.
		/// </summary>
		private RCR<WFQ> atSpec;

		/// <summary>
		/// Type definitions keyed by qualified name, reloaded per schema. Most lookups prefix
		/// "urn:com.workday/bsvc:" to a local type name.
		/// </summary>
		private xjF<string, ARt> atComplexTypes;
		/// <summary>
		/// Per-table enumerations taken from the request type. Entries are removed once a column
		/// has claimed them, so a later item cannot claim the same enumeration again.
		/// </summary>
		private xjF<string, Wzu> atEnumerations;

		private bool atExpandMultiValues;
		private bool atSingularizeValues;
		/// <summary>
		/// Counter for other:expandgroup values. No shown code resets it, so group IDs stay
		/// distinct across all tables this instance loads.
		/// </summary>
		private int atGroupID;

		public string Uy()
		{
			String b = "";
			return b;
		}

		public void Ug(WWY connection)
		{
			// XW must run before the options are read, because the reads below go through
			// ((WBe)this).o.
			XW(connection);

			atExpandMultiValues = WiR.L(((WBe)this).o);
			atSingularizeValues = WiR.u(((WBe)this).o);
			atCatalog = ((WBe)this).o.yz();

			string schemaNames = WiA.a(connection.dd("schemaname"), ((WBe)this).o);
			String[] schemas = WzO.Y(((WBe)this).o);

			// atSchema is set before each call because LoadSchemaTables reads it instead of taking
			// a parameter.
			foreach (String t in sR.mq(schemaNames, ','))
			{
				atSchema = t;
				LoadSchemaTables(schemas);
			}
		}

		private void LoadSchemaTables(String[] schemas)
		{
			// Returns when sR.TV holds for the name or when sR.wd does not find it in the schema
			// list from WzO.Y.
			if (sR.TV(atSchema)) return;

			if (!sR.wd(schemas, atSchema, true))
			{
				return;
			}

			j(atSchema);

			xWP[] tables = null;

			try
			{
				// Any failure while listing tables is wrapped by WiL.V and rethrown, so nothing
				// after this runs for the schema.
				tables = ((WBe)this).o.gK(((WBe)this).o.yz(), atSchema, dmy.dd("tableName"));
			}
			catch (Exception ex)
			{
				throw WiL.V(ex);
			}

			atComplexTypes = WzL.k(o(atSchema));

			foreach (xWP table in tables)
			{
				// global table data members
				atTable = table.Q();
				// Overwrites atSchema with the schema the table reports. Column rows and
				// References values use this value.
				atSchema = table.n();

				atSpec = new RCR<WFQ>();

				string operationRequest = table.KO("other:requesttype");
				string operationResponse = table.KO("other:responsetype");

				// Both message types are required: the request type drives criteria and
				// enumerations, and the response type drives the data columns.
				if (operationRequest==null || operationResponse==null)
				{
					throw WiL.n("Unable to find output message for table: [{0}].[{1}].[{2}]", new string[] { table.f(), atSchema, atTable });
				}

				atEnumerations = GetEnumerations(operationRequest);

				// parent-child
				String childType = table.KO("other:childtype");
				String childXPath = table.KO("other:childxpath");

				// A table is treated as a parent-child table only when both child properties pass
				// the sR.TV test. Otherwise its rows come from the response type.
				if (!sR.TV(childType) && !sR.TV(childXPath))
				{
					ParentChildMetadata(table, childType, childXPath);
				}
				else
				{
					HandleIDTables(table, operationResponse);
				}


				// criteria
				var list1 = GetCriteria(operationRequest);

				ApplyWhere(list1, "_Prompt", "criteria");

				// Reference Fields
				var list2 = GetRequestReferences(operationRequest);

				ApplyWhere(list2, "_RequestRef", "reference");

				// Filters
				var list3 = GetResponseFilters(operationRequest);

				ApplyWhere(list3, "_RespFilter", "response");

				// Expand Multi-Values
				ExpandMultipleValuesColumns();

				// Apply
				ApplyTableDefinition();

			}
		}

		private void HandleIDTables(xWP table, string outputType)
		{
			ARt outputSchema = atComplexTypes.Y("urn:com.workday/bsvc:" + outputType);

			string t1 = null, t2 = null;
			// Wzg.y and Wzg.dts are both keyed by table name. When the table is listed, they give
			// the type property and value passed through to l.
			if (Wzg.y.ContainsKey(atTable))
			{
				t1 = Wzg.y.Y(atTable);
				t2 = Wzg.dts.Y(atTable);
			}

			// rootOnly becomes includeParent in TableMetadata, which decides whether the response
			// element itself is passed to l as a parent item.
			var rootOnly = sR.RY(table.KO("other:isresponseroot"), true);
			var nillable = WiR.e((DW)((WBe)this).o, table.Q());
			Wee rowExpression = new Wee(table.KO("other:xpath"));
			TableMetadata(rowExpression, outputSchema, atSingularizeValues, rootOnly, nillable, t1, t2);
		}

		private RCR<WzC> GetCriteria(string input)
		{
			Wee stringVal = new Wee();
			ARt inputType = atComplexTypes.Y(input);

			RCR<WzC> aggregateValues = new RCR<WzC>();

			// Only members of the type returned by WiA.h are walked. The buffer is cleared before
			// each one so that every expression starts from that member.
			ARt criteriaType = WiA.h(atComplexTypes, inputType.M);
			if (criteriaType is ARM)
			{
				ARM schema = (ARM)criteriaType;
				foreach (ARt item in schema.k)
				{
					stringVal.L(0);
					BuildRowExpressions(stringVal, item, false, aggregateValues);
				}
			}

			return aggregateValues;
		}

		private RCR<WzC> GetRequestReferences(string input)
		{
			Wee stringVal = new Wee();
			ARt inputType = atComplexTypes.Y(input);

			RCR<WzC> aggregateValues = new RCR<WzC>();

			ARt referencesType = WiA.B(atComplexTypes, inputType);
			if (referencesType is ARM)
			{
				ARM schema = (ARM)referencesType;
				foreach (ARt item in schema.k)
				{
					// Keeps only members that match an enumeration loaded by GetEnumerations for
					// this request type.
					if (!atEnumerations.ContainsKey(item.W)) continue;

					stringVal.L(0);
					BuildRowExpressions(stringVal, item, false, aggregateValues);
				}
			}

			return aggregateValues;
		}

		private RCR<WzC> GetResponseFilters(string input)
		{
			ARt inputType = atComplexTypes.Y(input);

			RCR<WzC> aggregateValues = new RCR<WzC>();

			ARt filterType = WiA.j(atComplexTypes, inputType);
			if (filterType is ARM)
			{
				ARM schema = (ARM)filterType;
				foreach (ARt item in schema.k)
				{
					// Only these two members become filter columns. Each one gets the plain path
					// "bsvc:<name>", with no expansion.
					if (item.W.Equals("As_Of_Effective_Date") || item.W.Equals("As_Of_Entry_DateTime"))
						aggregateValues.Add(new WzC(item, null, "bsvc:" + item.W));
				}
			}

			return aggregateValues;
		}

		private void ApplyWhere(RCR<WzC> list, string suffix, string isWhere)
		{
			foreach (WzC apply in list)
			{
				string a = apply.k;
				string wherePred = (sR.RL(apply.dti.x,""));
				string flags = null;
                // get Aggregate types
                int aggIndex = a.IndexOf('@');
                if (aggIndex != -1)
                {
                    flags = WeA.k(a, aggIndex + 1);
                    a = WeA.Y(a, 0, aggIndex - 8);
                }
                // get Multi-Values
                int twoBracketIndex = a.IndexOf('[');
                if (twoBracketIndex != -1)
                {
                    a = WeA.Y(a, 0, twoBracketIndex) + WeA.k(a, twoBracketIndex + 3);
                    wherePred = wherePred + (wherePred.Length == 0 ? "" : ". ") + "Supports multiple values.";
                }

				// Continuing the example: "bsvc:A" becomes "A", then "A_T", and with suffix
				// "_Prompt" the column is "A_T_Prompt". The xpath column property keeps the
				// untouched apply.k.
				a = (a.Replace("bsvc:", "").Replace("/", "_"));
				string t = sR.RL(apply.dti.y, "string");

				if (flags != null)
				{
					a += "_" + flags;
					t = "string";
				}

				string aggregateType = null;
				// A type name ending in "Type" is kept in other:criteriaaggregatetype, while the
				// column itself is typed string.
				if (t.EndsWith("Type"))
				{
					aggregateType = t;
					t = "string";
				}

				WFQ e = AddColumn(a + suffix, t, apply.k, wherePred, apply.dti);
				e.tH("other:iscriteria", isWhere);

				if (twoBracketIndex != -1)
				{
					e.tH("other:ismultivalue", "true");
				}

				if (aggregateType != null)
				{
					e.tH("other:criteriaaggregatetype", aggregateType);
				}
			}
		}

		#region parent-child tables

		private void ParentChildMetadata(xWP table, string childType, string childXPath)
		{
			Wee rowExpression = new Wee();
			Wee parentTableName = new Wee();

			string xpath = table.KO("other:xpath");
			parentTableName.WF(xpath);

			string parentName = null;

			// The parent name is the step after "Response_Data/" (14 characters). For example,
			// ".../Response_Data/Job_Profile/Data" yields "Job_Profile", then "JobProfile" once
			// '-' and '_' are removed.
			int responseDataIndex = xpath.IndexOf("Response_Data/");

			if (responseDataIndex == -1)
			{
				parentName = "Parent_Unknown";
			}
			else
			{
				int start = responseDataIndex + 14;
				int end = xpath.IndexOf('/', start);
				if (end == -1)
				{
					end = xpath.Length;
				}

				parentName = WeA.Y(xpath, start, end);
				parentName = parentName.Replace("-", "").Replace("_", "");
			}

			string responseType = table.KO("other:responsetype");

			ARt ix = atComplexTypes.Y("urn:com.workday/bsvc:" + responseType);

			// Reference columns are generated only for child tables, whose names contain '_'.
			// GenerateEnumerationXPaths cuts the parent table name at that '_'.
			if (atTable.Contains("_") && ix is ARM)
			{
				GenerateEnumerationXPaths((ARM)ix, parentTableName, parentName);
			}

			rowExpression.WF(childXPath);
			ARt t1 = atComplexTypes.Y("urn:com.workday/bsvc:" + childType);
			// Child rows are always singularized, with no parent item and nillable false.
			TableMetadata(rowExpression, t1, true, false, false, null, null);
		}

		private void GenerateEnumerationXPaths(ARM schema, Wee prefix, string varName)
		{
			foreach (ARt item in schema.k)
			{
				// A member qualifies if it is a string ending in "_ID", ends in "_Reference", or
				// has a type name ending in "_DataType". Members listed in Wzg.f are skipped.
				bool isId = item.W.EndsWith("_ID") && item.y.Equals("string");
				bool isCandidate = isId || item.W.EndsWith("_Reference") || item.duw.EndsWith("_DataType");

				if (!isCandidate || Wzg.f.ContainsKey(item.W))
					continue;

				if (!isId && item.M == null)
					continue;

				// prefix and varName accumulate across the steps below, so each column's xpath and
				// name include every step appended before it.
				prefix.WF("/").WF(item.W);
				varName = varName + "_" + item.W;
				string refName = item.W;

				string parentTable = atTable;
				// Keeps the text before the first '_' of the table name. For "Worker_Jobs",
				// References then point at [schema].[Worker].[refName].
				parentTable = WeA.Y(parentTable, 0, parentTable.IndexOf('_'));

				if (isId)
				{
					WFQ c = AddColumn(varName, "string", prefix.ToString(), this.Q(item), null);
					c.tH("other:enumattrvalue", item.W);

					// A References property is set only when the member's maximum count is not
					// "unbounded".
					if (!item.a.Equals("unbounded"))
					{
						c.tH("References", "[" + atSchema + "].[" + parentTable + "].[" + refName + "]");
					}
				}
				else
				{
					// Looks for the member named "ID". Its "type" attributes give the ID type,
					// taken as the first value of the attribute's enumeration.
					foreach (ARt member in ((ARM)item.M).k)
					{
						if (!member.W.Equals("ID"))
							continue;

						if (member.M != null)
						{
							foreach (ARt attribute in ((ARM)member.M).M)
							{
								if (!attribute.W.Equals("type"))
									continue;

								RCR<string> requestRefs = null;
								// If the request-side enumeration e-matches this member's own, its
								// values become requestRefs and the entry is removed from
								// atEnumerations.
								if (atEnumerations.ContainsKey(item.W))
								{
									Wzu expected = atEnumerations.Y(item.W);
									Wzu actual = GetEnumeration(item);
									if (expected.e(actual))
									{
										requestRefs = expected.i;
										atEnumerations.V(item.W);
									}
								}

								string idType = ((ARe)attribute.M).M.T(0);

								prefix.WF("/ID[@type=").WF(idType).WF("]");
								varName = varName + "_" + idType;
								refName = refName + "_" + idType;
								WFQ nFb = AddColumn(varName, "string", prefix.ToString(), this.Q(attribute), null);
								nFb.tH("other:enumattrvalue", idType);

								if (!item.a.Equals("unbounded"))
								{
									nFb.tH("References", "[" + atSchema + "].[" + parentTable + "].[" + refName + "]");
								}

								// Marks the column as a request reference when sR.wv finds this ID
								// type in requestRefs.
								if (sR.wv(requestRefs, idType, false))
								{
									nFb.tH("other:requestref", item.W);
								}
							}
						}
						else if (member.y.Equals("string"))
						{
							prefix.WF("/ID");
							varName += "_ID";
							refName += "_ID";

							WFQ m = AddColumn(varName, "string", prefix.ToString(), member.x, null);

							if (!item.a.Equals("unbounded"))
							{
								m.tH("References", "[" + atSchema + "].[" + parentTable + "].[" + refName + "]");
							}
						}

						// Processing stops after the first "ID" member.
						return;
					}
				}

				// The method returns after the first member that passes the filters, so at most
				// one reference member produces columns.
				return;
			}
		}

		#endregion

		private int CountSlashes(string xpath)
		{
			int count = 0;
			for (int i = 0; i < xpath.Length; i++)
			{
				if (xpath[i] == '/')
				{
					count++;
				}
			}
			return count;
		}

		private void ExpandMultipleValuesColumns()
		{
			// Child tables skip key detection, so with atExpandMultiValues they always get RowID
			// and IDIndex at the front.
			bool childTable = atTable.Contains("_");
			int keyIndex = -1;

			if (!childTable)
			{
				for (int i = 0; i < atSpec.iU(); i++)
				{
					string columnName = atSpec.tX(i).Wy("ColumnName");
					if ("ID".Equals(columnName))
					{
						keyIndex = i;
						break;
					}
				}

				int keyDepth = -1;
				if (keyIndex != -1)
				{
					string keyXPath = atSpec.tX(keyIndex).Wy("other:xpath");
					keyDepth = CountSlashes(keyXPath);
				}

				if (atSpec.iU() > 0)
				{
					string firstName = atSpec.tX(0).Wy("ColumnName");
					if (!sR.TV(firstName) && firstName.EndsWith("_Reference_WID"))
					{
						string firstXPath = atSpec.tX(0).Wy("other:xpath");
						// A leading "_Reference_WID" column becomes the key instead of "ID" when
						// it sits shallower. Example: ID xpath with 2 slashes gives keyDepth 2,
						// and a first xpath with 2 slashes gives 2-1=1<2, so the key is column 0.
						if (keyDepth == -1 || CountSlashes(firstXPath) - 1 < keyDepth)
						{
							keyIndex = 0;
						}
					}
				}
			}

			WFQ indexColumn = null;
			if (atExpandMultiValues)
			{
				// The IDIndex row is built directly rather than through AddColumn, so it carries
				// no other:xpath.
				indexColumn = dmy.Xb();
				indexColumn.tH("TableName", atTable);
				indexColumn.tH("Description", "Generated column that counts rows created by ExpandMultiValues");
				indexColumn.tH("BaseCatalogName", atCatalog);
				indexColumn.tH("BaseSchemaName", atSchema);
				indexColumn.tH("DataTypeName", "int");
				indexColumn.tH("ColumnName", "IDIndex");
				indexColumn.tH("IsKey", "true");
			}

			if (keyIndex != -1)
			{
				atSpec.tX(keyIndex).tH("IsKey", "true");
				if (atExpandMultiValues)
				{
					// IDIndex goes right after the key, forming a key with it that separates rows
					// produced by expanding multi-values.
					atSpec.G(keyIndex + 1, indexColumn);
				}
			}
			else if (atExpandMultiValues)
			{
				WFQ rowColumn = dmy.Xb();
				rowColumn.tH("TableName", atTable);
				rowColumn.tH("Description", "Generated column that counts original Workday rows");
				rowColumn.tH("BaseCatalogName", atCatalog);
				rowColumn.tH("BaseSchemaName", atSchema);
				rowColumn.tH("DataTypeName", "int");
				rowColumn.tH("ColumnName", "RowID");
				rowColumn.tH("IsKey", "true");
				atSpec.G(0, rowColumn);
				atSpec.G(1, indexColumn);
			}
		}

		private void ApplyTableDefinition()
		{
			foreach (WFQ row in atSpec)
			{
				// For each row, in atSpec order: Wt(false) is called on dmy.Xy(), sR.KX receives
				// the row and dmy.Xy(), then dmy.XU() is called. This must run after every column,
				// including the generated ones, is in atSpec.
				dmy.Xy().Wt(false);
				sR.KX(row, dmy.Xy(), false);
				dmy.XU();
			}
		}

		private void TableMetadata(Wee rowExpression, ARt parent, bool singularizeValues, bool includeParent, bool nillable, string typeProperty = null, string typeValue = null)
		{
			RCR<WzC> itemValues = new RCR<WzC>();
			xjF<string, RCR<WzC>> uniqueNames = new xjF<string, RCR<WzC>>();

			// recursively expand bsvc:Request_References
			WzC originalParent = includeParent ? new WzC(parent, null, rowExpression.ToString()) : null;
			// l fills itemValues with candidate items and uniqueNames with items grouped by
			// candidate name. GenerateColumns needs both to pick column names.
			l(atComplexTypes, parent, itemValues, uniqueNames, originalParent, new Wee(), rowExpression, typeProperty, typeValue, true, nillable);
			GenerateColumns(uniqueNames, itemValues, singularizeValues);
		}

		private void BuildRowExpressions(Wee rowExpr, ARt input, bool multiple, RCR<WzC> results)
		{
			// isMulti means the element is unbounded. An unbounded element inside an unbounded
			// parent (multiple) is recorded whole, as foundAgg, rather than expanded.
			bool isMulti = input.a.Equals("unbounded");
			bool foundAgg = isMulti && multiple;
			bool foundBase = input.L.Equals("xsd");

			bool schemaExpand = false;
			// The length is saved and restored at the end, so recursive and sibling calls can
			// share one buffer, each undoing only its own steps.
			int originalLen = rowExpr.Y();
			C(rowExpr, "bsvc:" + input.W);

			ARt inputType = null;
			ARM schema = null;
			if (!foundBase)
			{
				inputType = input.M;
				if (inputType == null)
				{
					inputType = atComplexTypes.Y("urn:com.workday/bsvc:" + input.duw);
				}
				if (inputType is ARM)
				{
					schema = (ARM)inputType;
					// A type whose only member is "ID" is expanded into one expression per ID type
					// value, each ending in "bsvc:ID@<type>".
					if (schema.k.Q() == 1 && schema.k.T(0).W.Equals("ID"))
					{
						schemaExpand = true;
					}
					else if (isMulti && schema.k.Q() != 1)
					{
						foundAgg = true;
					}
				}
			}

			if (isMulti && !foundAgg)
			{
				// Unbounded elements that are not recorded whole get the "[x]" marker, which
				// ApplyWhere later strips and flags as multi-value.
				rowExpr.WF("[x]");
			}

			if (foundBase || foundAgg)
			{
				results.Add(new WzC(input, null, rowExpr.ToString()));
			}
			else if (schemaExpand)
			{
				ARt idMember = schema.k.T(0);
				ARt typeAttribute = ((ARM)idMember.M).M.T(0);
				ARe idTypes = (ARe)typeAttribute.M;
				int idLen = rowExpr.Y();

				foreach (string idType in idTypes.M)
				{
					rowExpr.L(idLen);
					C(rowExpr, "bsvc:ID");
					rowExpr.WF("@").WF(idType);
					results.Add(new WzC(input, null, rowExpr.ToString()));
				}
			}
			else if (schema != null)
			{
				foreach (ARt item in schema.k)
				{
					// Children of an unbounded element are visited with multiple=true, so their
					// own unbounded members are recorded whole.
					BuildRowExpressions(rowExpr, item, isMulti, results);
				}
			}

			rowExpr.L(originalLen);
		}

		private void GenerateColumns(xjF<string, RCR<WzC>> values, RCR<WzC> itemValues, bool singularizeValues)
		{
			Wee intermediateName = new Wee();
			xjF<string, bool> isMulti = new xjF<string, bool>();
			xjF<string, string> triggerSet = new xjF<string, string>();

			foreach (WzC item in itemValues)
			{
				// Items whose path is listed in Wzg.e produce no column.
				if (Wzg.e.ContainsKey(item.k))
					continue;

				AssignColumnName(item, values, intermediateName, isMulti, triggerSet);

				ARt aggInputType = item.dti.M;
				if (aggInputType == null && atComplexTypes.ContainsKey("urn:com.workday/bsvc:" + item.dti.duw))
				{
					aggInputType = atComplexTypes.Y("urn:com.workday/bsvc:" + item.dti.duw);
				}

				bool isId = item.dti.W.Equals("ID");
				bool basicAgg = false;
				bool areferenceProp = false;
				// Expansion applies only to unbounded, non-ID items whose type is known: simple
				// types become one grouped column, and ID+Descriptor references become one column
				// per ID type.
				if (atExpandMultiValues && !isId && "unbounded".Equals(item.dti.a) && aggInputType != null)
				{
					basicAgg = isSimpleType(aggInputType);
					areferenceProp = isReferenceProperty(aggInputType);
				}

				if (basicAgg || areferenceProp)
				{
					// All columns from one expanded item share this group ID.
					string groupId = "" + atGroupID++;
					if (basicAgg)
					{
						WFQ e = AddItemColumn(item, singularizeValues, true);
						if (e != null)
						{
							e.tH("other:expandgroup", groupId);
						}
					}
					else
					{
						string entity = null;
						RCR<string> requestRefs = null;

						if (atEnumerations.ContainsKey(item.dti.W))
						{
							Wzu expected = atEnumerations.Y(item.dti.W);
							Wzu actual = GetEnumeration(item.dti);
							if (expected.e(actual))
							{
								entity = item.dti.W;
								requestRefs = expected.i;
								// done with enumeration
								atEnumerations.V(item.dti.W);
							}
						}

						ARt idMember = ((ARM)aggInputType).k.T(0);
						ARt typeAttribute = ((ARM)idMember.M).M.T(0);

						bool multipleAttributes = ((ARM)idMember.M).M.Q() > 1;
						ARe idTypes = (ARe)typeAttribute.M;

						WzC idItem = new WzC(idMember, item, item.k + "/ID");
						// Each reference column is named "<item column name>_<ID type>", with
						// xpath "<item path>/ID[@<attribute>=<ID type>]".
						string namePrefix = item.dtj + "_";
						foreach (string idType in idTypes.M)
						{
							GenerateAggregateValueColumn(idType, idItem, typeAttribute, namePrefix, groupId, multipleAttributes, entity, requestRefs);
						}
					}
				}
				else if (isId && item.dti.M is ARM)
				{
					ARt typeAttribute = ((ARM)item.dti.M).M.T(0);
					bool multipleAttributes = ((ARM)item.dti.M).M.Q() > 1;
					ARe idTypes = (ARe)typeAttribute.M;

					string dbName = item.k;
					string localName = item.dtj;

					bool trimPrefix = false;
					// Drops the last two characters, normally "ID", from the path and the name.
					// For example, "Worker_Reference_ID" becomes the prefix "Worker_Reference_",
					// and columns become "Worker_Reference_Employee_ID" and so on.
					if (localName.Length > 2)
					{
						dbName = WeA.Y(dbName, 0, dbName.Length - 2);
						localName = WeA.Y(localName, 0, localName.Length - 2);
						trimPrefix = true;
					}

					if (idTypes != null)
					{
						string itemName = null;
						RCR<string> requestRefs = null;
						string enumerationName = sR.mb(localName, '_');
						if (atEnumerations.ContainsKey(enumerationName))
						{
							Wzu expected = atEnumerations.Y(enumerationName);
							// The actual enumeration comes from the parent item (item.M), since an
							// ID element's enumeration is defined by its containing reference.
							Wzu actual = GetEnumeration(item.M.dti);
							if (expected.e(actual))
							{
								itemName = enumerationName;
								requestRefs = expected.i;
								// done with enumeration
								atEnumerations.V(enumerationName);
							}
						}
						foreach (String idType in idTypes.M)
						{
							GenerateAggregateValueColumn(idType, item, typeAttribute, localName, null, multipleAttributes, itemName, requestRefs);
						}
					}
					else if(singularizeValues)
					{
						// Without an ID type list, one primitiveaggregate column is added when
						// singularizing. Its name has the trailing '_' removed if the name was
						// trimmed.
						string nameWoUnderScore = trimPrefix ? WeA.Y(localName, 0, localName.Length - 1) : localName;
						string type = this.Q(item.dti);
						AddColumn(nameWoUnderScore, "primitiveaggregate", dbName, type, item.dti);
					}
				}
				else
				{
					AddItemColumn(item, singularizeValues, false);
				}
			}
		}

		private bool isSimpleType(ARt type)
		{
			if (type is ARe)
			{
				return true;
			}

			ARM schema = (ARM)type;
			// Anything other than an ARe is cast to ARM. It counts as simple only when its L is
			// "xsd" and it has no members.
			return "xsd".Equals(type.L) && schema.k.Q() == 0;
		}

		private bool isReferenceProperty(ARt type)
		{
			if (!(type is ARM))
			{
				return false;
			}

			ARM schema = (ARM)type;
			// A reference type has exactly one member, named "ID", and exactly one attribute,
			// named "Descriptor".
			if (schema.k.Q() != 1 || schema.M.Q() != 1)
			{
				return false;
			}

			if (!schema.k.T(0).W.Equals("ID"))
			{
				return false;
			}

			return schema.M.T(0).W.Equals("Descriptor");
		}

		private void GenerateAggregateValueColumn(string idType, WzC elem, ARt aggMemberType, string namePrefix, string groupId, bool multipleAttributes, string entity, RCR<string> requestRefs)
		{
			// create XPath
			string valueWithoutAtLiteral = elem.k + "[@" + aggMemberType.W + "=" + idType + "]";

			// Only xsd-based ID elements keep their own data type; all others are typed string.
			string type1 = elem.dti.L.Equals("xsd") ? elem.dti.y : "string";
			string description = this.Q(elem.dti);
			WFQ b = AddColumn(namePrefix + idType, type1, valueWithoutAtLiteral, description, elem.dti);
			b.tH("other:enumattrvalue", idType);

			if (groupId != null)
			{
				b.tH("other:expandgroup", groupId);
			}

			// other:enumattrparent marks ID elements that carry more than one attribute.
			if (multipleAttributes)
			{
				b.tH("other:enumattrparent", "true");
			}

			if (requestRefs != null && sR.wv(requestRefs, idType, false))
			{
				b.tH("other:requestref", entity);
			}
		}

		private WFQ AddItemColumn(WzC itemInfo, bool singularizeValues, bool resolveType)
		{
			string type = itemInfo.dti.y;

			bool isPrimitive = itemInfo.dti.L.Equals("xsd");

			ARt inputType = null;
			if (!isPrimitive)
			{
				inputType = atComplexTypes.Y("urn:com.workday/bsvc:" + itemInfo.dti.y);
				// With resolveType, the looked-up type decides whether the column is primitive and
				// supplies its data type name.
				if (resolveType)
				{
					isPrimitive = "xsd".Equals(inputType.L);
					type = inputType.y;
				}
			}

			if (!isPrimitive)
			{
				if (inputType.L.Equals("xsd"))
				{
					type = "primitiveaggregate";
				}
				else
				{
					type = "aggregate";
				}

				// Non-primitive items produce no column (null) unless singularizing or the element
				// name ends in "_Reference". Callers must handle null.
				if (!singularizeValues && !itemInfo.dti.W.EndsWith("_Reference"))
				{
					return null;
				}
			}

			string description = this.Q(itemInfo.dti);
			WFQ column = AddColumn(itemInfo.dtj, type, itemInfo.k, description, itemInfo.dti);

			return column;
		}

		private void AssignColumnName(WzC itemInfo, xjF<string, RCR<WzC>> groupedNames, Wee prefix, xjF<string, bool> isUnique, xjF<string, string> assignedNames)
		{
			// Items already named, for example during an earlier disambiguation pass, keep their
			// name.
			if (itemInfo.dtj != null) return;

			// create candidate name
			string candidateName = G(itemInfo, prefix);
			RCR<WzC> prefixed = groupedNames.Y(candidateName);
			// If no other item shares the candidate name, it is used as is and recorded in
			// assignedNames.
			if (prefixed.iU() == 1)
			{
				itemInfo.dtj = candidateName;
				assignedNames.j(candidateName, candidateName);
			}
			else
			{
				Wee[] names = new Wee[prefixed.iU()];
				bool[] done = new bool[prefixed.iU()];
				bool[] fix = new bool[prefixed.iU()];
				for (int i = 0; i < done.Length; i++)
				{
					done[i] = false;
					fix[i] = false;
					names[i] = new Wee();
				}

				RCR<WzC> current = new RCR<WzC>(prefixed.iU());
				for (int i = 0; i < prefixed.iU(); i++)
				{
					current.Add(prefixed.tX(i));
				}

				bool finished = false;
				// Each round prepends the current ancestor's element name to every unresolved
				// item's name and counts duplicates in isUnique. Items that are unique or have no
				// parent get k(element name, candidate). Others climb one parent and try again.
				while (!finished)
				{
					finished = true;

                    isUnique.Clear();
					for (int i = 0; i < current.iU(); i++)
					{
						if (done[i]) continue;

						finished = false;

						WzC elem = current.tX(i);
						if (names[i].Y() == 0) { names[i].WF(elem.dti.W); }
						else
						{
							names[i].iA(0, "_").iA(0, elem.dti.W);
						}

						String n = names[i].ToString();
						if (isUnique.ContainsKey(n))
						{
							isUnique.j(n, false);
						}
						else
						{
							isUnique.j(n, true);
						}
					}

					// rename and re-group items
					for (int i = 0; !finished && i < current.iU(); i++)
					{
						if (done[i]) continue;

						WzC elem1 = current.tX(i);
						String n = names[i].ToString();
						if (isUnique.Y(n) || (elem1.M == null))
						{
							WzC elemNoPrefix = prefixed.tX(i);
							string columnName = k(elem1.dti.W, candidateName);
							// If k's result is already taken, the first retry restarts from the
							// original item's parent and sets fix. Later retries climb further. An
							// item with no parent and fix set is accepted regardless, which ends
							// its loop.
							if (assignedNames.ContainsKey(columnName) && !(elem1.M == null && fix[i]))
							{
								if (!fix[i])
								{
									current.w(i, elemNoPrefix.M);
									fix[i] = true;
								}
								else if (elem1.M != null)
								{
									current.w(i, elem1.M);
								}
							}
							else
							{
								elemNoPrefix.dtj = columnName;
								assignedNames.j(columnName, columnName);
								done[i] = true;
							}
						} else
						{
							current.w(i, elem1.M);
						}
					}
				}
			}
		}

		private WFQ AddColumn(string columnName, string type, string xpath, string description, ARt columnType)
		{
			WFQ e = dmy.Xb();
			e.tH("TableName", atTable);
			e.tH("Description", description);
			e.tH("BaseCatalogName", atCatalog);
			e.tH("BaseSchemaName", atSchema);

			xjF<string, string> facets = null;
			// Only ARe types carry facets: maxLength, totalDigits and fractionDigits map to
			// ColumnSize, NumericPrecision and NumericScale when sR.TV does not hold for them.
			if (columnType is ARe)
			{
				facets = ((ARe)columnType).duy;
			}
			if (facets != null)
			{
				string maxLength = facets.Y("maxLength");
				string totalDigits = facets.Y("totalDigits");
				string fractionDigits = facets.Y("fractionDigits");
				if (!sR.TV(maxLength))
				{
					e.tH("ColumnSize", maxLength);
				}
				if (!sR.TV(totalDigits))
				{
					e.tH("NumericPrecision", totalDigits);
				}
				if (!sR.TV(fractionDigits))
				{
					e.tH("NumericScale", fractionDigits);
				}
			}

			// Aggregate kinds are stored as string columns, with the kind kept in
			// other:aggregatetype.
			if (!type.Equals("aggregate") && !type.Equals("primitiveaggregate"))
			{
				e.tH("DataTypeName", type);
			}
			else
			{
				e.tH("DataTypeName", "string");
				e.tH("other:aggregatetype", type);
			}

			e.tH("ColumnName", columnName);
			e.tH("other:xpath", xpath);
			atSpec.Add(e);

			return e;
		}

		private xjF<string, Wzu> GetEnumerations(string operationName)
		{
			xjF<string, Wzu> enumerations = new xjF<string, Wzu>();
			// Returns an empty map when the request type is unknown or has no ARM content.
			// Otherwise each member of the type returned by WiA.B is keyed by its Wzu's M.
			if (!atComplexTypes.ContainsKey(operationName) || !(atComplexTypes.Y(operationName).M is ARM))
			{
				return enumerations;
			}

			ARM operation = (ARM)atComplexTypes.Y(operationName).M;
			ARt opType = WiA.B(atComplexTypes, operation);
			if (!(opType is ARM)) return enumerations;

			ARM obj = (ARM)opType;
			foreach (ARt item in obj.k)
			{
				Wzu enumeration = GetEnumeration(item);
				enumerations.j(enumeration.M, enumeration);
			}
			return enumerations;
		}

		private Wzu GetEnumeration(ARt element)
		{
			// Follows a chain of types: the element's type, its first member "ID", that member's
			// first attribute "type", and the attribute's ARe values. If any link fails, the
			// result is returned with an empty value list.
			Wzu result = new Wzu(element.W, element.y);
			string referenceTypeName = "urn:com.workday/bsvc:" + element.y;
			if (!atComplexTypes.ContainsKey(referenceTypeName) || !(atComplexTypes.Y(referenceTypeName) is ARM))
			{
				return result;
			}

			ARM referenceType = (ARM)atComplexTypes.Y(referenceTypeName);
			if (referenceType.k.Q() == 0 || !referenceType.k.T(0).W.Equals("ID"))
			{
				return result;
			}

			String idTypeName = "urn:com.workday/bsvc:" + referenceType.k.T(0).y;
			if (!atComplexTypes.ContainsKey(idTypeName) || !(atComplexTypes.Y(idTypeName) is ARM))
			{
				return result;
			}

			ARM idType = (ARM)atComplexTypes.Y(idTypeName);
			if (idType.M.Q() == 0 || !idType.M.T(0).W.Equals("type"))
			{
				return result;
			}

			String enumerationTypeName = "urn:com.workday/bsvc:" + idType.M.T(0).y;
			if (!atComplexTypes.ContainsKey(idTypeName) || !(atComplexTypes.Y(enumerationTypeName) is ARe))
			{
				return result;
			}

			ARe enumerationType = (ARe)atComplexTypes.Y(enumerationTypeName);
			foreach (String value in enumerationType.M)
			{
				result.i.Add(value);
			}

			return result;
		}

		public WzQ() : base()
		{
		}
	}
}
