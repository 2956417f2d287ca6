/*
 * Turns schema type definitions into column metadata rows for the tables of each requested schema.
 * xw splits the schema setting on commas and calls LoadSchema once per schema. LoadSchema sets
 * schemaTypes for each schema, and for each table it sets tableName, schemaName, columns and
 * requestReferences. It then builds response or child columns, then criteria columns, then marks
 * keys and writes the rows, in that order. The helpers read and change those fields, so they only
 * work inside that loop. Columns are written in list order, so the positions where MarkKeyColumns
 * inserts columns set the output order.
 */
using System;

namespace jwo230I
{
	internal class Dlo : DUS, bP
	{
		private string catalogName;
		private string schemaName;
		private string tableName;
		private Egx<DIw> columns;
		private fgH<string, DMI> schemaTypes;
		private fgH<string, DlR> requestReferences;
		private bool includeAggregates;
		private bool expandMultiValues;
		/// <summary>
		/// Counter that numbers expand groups; nothing here resets it, so group numbers keep rising
		/// across the tables and schemas handled by one instance.
		/// </summary>
		private int expandGroupCounter;

		public string PB()
		{
			string result = "";
			return result;
		}


		public void xw(fbM settings)
		{
			// The settings are read only after this.jw(settings). catalogName and the two flags
			// are fixed once for all schemas; only schemaName changes on each loop pass.
			this.jw(settings);
			expandMultiValues = DUq.e(A);
			includeAggregates = DUq.p(A);
			catalogName = A.Ao();
			string schemaList = DUS.y(settings.dT("schemaname"), A);
			string[] availableSchemas = Dlc.l(A);
			string[] schemas = Hw.Io(schemaList, ',');
			foreach (string schema in schemas)
			{
				// LoadSchema reads the schema from this field rather than from a parameter, so the
				// field must be set before each call.
				schemaName = schema;
				LoadSchema(availableSchemas);
			}
		}

		/// <summary>
		/// Schema names for which Hw.Fe is true, or that Hw.gB rejects against the available list,
		/// produce no rows and no error.
		/// </summary>
		private void LoadSchema(string[] availableSchemas)
		{
			if (Hw.Fe(this.schemaName))
			{
				return;
			}
			if (!Hw.gB(availableSchemas, this.schemaName, true))
			{
				return;
			}
			t(this.schemaName);
			fIq[] tables = null;
			// Errors from A.iL reach callers only in the wrapped form built by DND.D.
			try
			{
				tables = A.iL(A.Ao(), this.schemaName, s.dT("tableName"));
			}
			catch (Exception ex)
			{
				throw DND.D(ex);
			}
			schemaTypes = Dlz.V(f(this.schemaName));
			foreach (fIq table in tables)
			{
				tableName = table.n();
				// The schema name is replaced by the table's own value. Every later AddColumn call
				// stamps that value as BaseSchemaName, and it stays changed for the later tables
				// of this loop.
				this.schemaName = table.k();
				// Each table gets a fresh column list; every builder below appends to it and
				// WriteColumns emits it.
				this.columns = new Egx<DIw>();
				string requestType = table.Lr("other:requesttype");
				string responseType = table.Lr("other:responsetype");
				// Both type attributes are required. A table that lacks either one aborts the
				// whole schema load with an exception naming the catalog, schema and table.
				if (requestType == null || responseType == null)
				{
					throw DND.H("Unable to find output message for table: [{0}].[{1}].[{2}]", new string[] { table.t(), this.schemaName, this.tableName });
				}
				// This is built before any column builder runs, because AddColumns and
				// AddParentReferenceColumns remove the entries they match from this map.
				this.requestReferences = this.GetRequestReferences(requestType);
				string childType = table.Lr("other:childtype");
				string childXPath = table.Lr("other:childxpath");
				// The child branch is taken only when Hw.Fe is false for both child attributes;
				// otherwise the columns come from the response type.
				if (!Hw.Fe(childType) && !Hw.Fe(childXPath))
				{
					BuildChildColumns(table, childType, childXPath);
				}
				else
				{
					BuildResponseColumns(table, responseType);
				}
				this.BuildCriteriaColumns(requestType);
				MarkKeyColumns();
				WriteColumns();
			}
		}

		/// <summary>
		/// The response type is looked up under the bsvc namespace prefix. text and text2 are
		/// filled from DlM only when DlM.A has an entry for the table name, and both are passed
		/// through CollectColumns on to b.
		/// </summary>
		private void BuildResponseColumns(fIq table, string responseType)
		{
			DMI responseElement = this.schemaTypes.t("urn:com.workday/bsvc:" + responseType);
			string text = null;
			string text2 = null;
			if (DlM.A.ContainsKey(this.tableName))
			{
				text = DlM.A.t(this.tableName);
				text2 = DlM.x.t(this.tableName);
			}
			bool isResponseRoot = Hw.Hs(table.Lr("other:isresponseroot"), true);
			bool tableFlag = DUq.U(A, table.n());
			DDv xpath = new DDv(table.Lr("other:xpath"));
			CollectColumns(xpath, responseElement, includeAggregates, isResponseRoot, tableFlag, text, text2);
		}

		/// <summary>
		/// The request type is looked up here by its name as given, without the bsvc prefix that
		/// the response and child lookups add. Its children are walked only when H resolves it to a
		/// DME; otherwise no criteria columns are added.
		/// </summary>
		private void BuildCriteriaColumns(string requestTypeName)
		{
			DDv path = new DDv();
			DMI requestElement = schemaTypes.t(requestTypeName);
			Egx<Dlg> criteria = new Egx<Dlg>();
			DMI requestType = H(schemaTypes, requestElement.N);
			if (requestType is DME)
			{
				foreach (DMI item in ((DME)requestType).D)
				{
					// Every top-level request child is handed path.Q(0) before collection, so each
					// one starts from the same path state.
					path.Q(0);
					CollectCriteria(path, item, false, criteria);
				}
			}
			Dfl<Dlg> enumerator = criteria.I();
			try
			{
				while (enumerator.MoveNext())
				{
					Dlg criterion = enumerator.Current;
					string text = criterion.O;
					string description = Hw.ayh(criterion.k.h, "");
					string attributeValue = null;
					// A '@' comes from the ID branch of CollectCriteria, which appends "@" and an
					// enum value. Such criteria get that value suffixed to the column name and are
					// typed string whatever the element's own type is.
					int num = text.IndexOf('@');
					if (num != -1)
					{
						attributeValue = DDE.vj(text, num + 1);
						text = DDE.M(text, 0, num - 8);
					}
					// A '[' comes from the "[x]" marker that CollectCriteria appends for unbounded
					// elements; the + 3 skips exactly those three characters. The column is then
					// flagged as multivalue, and a note is added to its description, joined with
					// ". " only when a description already exists.
					int num2 = text.IndexOf('[');
					if (num2 != -1)
					{
						text = DDE.M(text, 0, num2) + DDE.vj(text, num2 + 3);
						description = description + ((description.Length == 0) ? "" : ". ") + "Supports multiple values.";
					}
					// Example: "bsvc:A/bsvc:B" becomes "A_B", which gives the column "A_B_Prompt".
					// The stored xpath stays the unchanged criterion.O.
					text = text.Replace("bsvc:", "").Replace("/", "_");
					string dataType = Hw.ayh(criterion.k.C, "string");
					if (attributeValue != null)
					{
						text = text + "_" + attributeValue;
						dataType = "string";
					}
					DIw column = AddColumn(text + "_Prompt", dataType, criterion.O, description, criterion.k);
					// Every column made here is tagged other:iscriteria.
					column.vL("other:iscriteria", "true");
					if (num2 != -1)
					{
						column.vL("other:ismultivalue", "true");
					}
				}
			}
			finally
			{
				// Disposing in finally releases the enumerator even when AddColumn throws, the
				// same as a foreach loop would.
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// Child tables get their parent reference columns first, then the child type's own
		/// columns, with aggregates always included and no root item.
		/// </summary>
		private void BuildChildColumns(fIq table, string childType, string childXPath)
		{
			DDv childPath = new DDv();
			DDv parentPath = new DDv();
			string text = table.Lr("other:xpath");
			parentPath.Kh(text);
			// The parent name is the path segment right after "Response_Data/" (num2 skips its 14
			// characters), ending at the next '/' or at the end of the string, with '-' and '_'
			// removed. For example, ".../Response_Data/Job_Profile/..." yields "JobProfile", and a
			// path without that marker yields "Parent_Unknown".
			int num = text.IndexOf("Response_Data/");
			string parentName;
			if (num == -1)
			{
				parentName = "Parent_Unknown";
			}
			else
			{
				int num2 = num + 14;
				int num3 = text.IndexOf('/', num2);
				if (num3 == -1)
				{
					num3 = text.Length;
				}
				parentName = DDE.M(text, num2, num3);
				parentName = parentName.Replace("-", "").Replace("_", "");
			}
			string responseType = table.Lr("other:responsetype");
			DMI responseElement = this.schemaTypes.t("urn:com.workday/bsvc:" + responseType);
			// Only table names that contain '_' get parent columns, which also ensures that
			// IndexOf('_') in AddParentReferenceColumns finds a position.
			if (this.tableName.Contains("_") && responseElement is DME)
			{
				AddParentReferenceColumns((DME)responseElement, parentPath, parentName);
			}
			childPath.Kh(childXPath);
			DMI childElement = this.schemaTypes.t("urn:com.workday/bsvc:" + childType);
			CollectColumns(childPath, childElement, true, false, false, null, null);
		}

		/// <summary>
		/// Scans the response type's direct children and emits columns for the first candidate
		/// only. Every branch that adds columns ends in return, and a candidate whose type has no
		/// ID child still returns after its loop, so at most one element is used.
		/// </summary>
		private void AddParentReferenceColumns(DME responseType, DDv path, string columnName)
		{
			foreach (DMI element in responseType.D)
			{
				// Candidates are string elements whose names end in _ID, elements whose names end
				// in _Reference, and elements whose type names end in _DataType. Names listed in
				// DlM.I are left out, and candidates that are not _ID strings need a non-null
				// element.N to go further.
				bool isStringId = element.d.EndsWith("_ID") && element.C.Equals("string");
				bool isCandidate = isStringId || element.d.EndsWith("_Reference") || element.g.EndsWith("_DataType");
				if (!isCandidate || DlM.I.ContainsKey(element.d))
				{
					continue;
				}
				if (!isStringId && element.N == null)
				{
					continue;
				}
				path.Kh("/").Kh(element.d);
				columnName = columnName + "_" + element.d;
				string referencedColumn = element.d;
				string parentTable = this.tableName;
				// The parent table is the table name up to its first '_'; for example,
				// "Worker_Jobs" gives "Worker".
				parentTable = DDE.M(parentTable, 0, parentTable.IndexOf('_'));
				if (isStringId)
				{
					DIw column = AddColumn(columnName, "string", path.ToString(), I(element), null);
					column.vL("other:enumattrvalue", element.d);
					// A References link to the parent table is written only when element.K is not
					// "unbounded".
					if (!element.K.Equals("unbounded"))
					{
						column.vL("References", "[" + schemaName + "].[" + parentTable + "].[" + referencedColumn + "]");
					}
					return;
				}
				foreach (DMI child in ((DME)element.N).D)
				{
					if (!child.d.Equals("ID"))
					{
						continue;
					}
					if (child.N != null)
					{
						// Each attribute named "type" adds one column using only the first value
						// of its enumeration. "/ID[@type=value]" is appended to the path, and
						// "_value" to both the column name and the referenced name.
						foreach (DMI attribute in ((DME)child.N).K)
						{
							if (!attribute.d.Equals("type"))
							{
								continue;
							}
							Egx<string> requestIdTypes = null;
							// A request reference with the same name that H accepts against this
							// element's info has its ID types kept and its entry removed, so no
							// later column can claim it. Columns whose ID type is in that list get
							// other:requestref.
							if (requestReferences.ContainsKey(element.d))
							{
								DlR expected = requestReferences.t(element.d);
								DlR actual = this.GetReferenceInfo(element);
								if (expected.H(actual))
								{
									requestIdTypes = expected.d;
									requestReferences.k(element.d);
								}
							}
							string idType = ((DMf)attribute.N).s.S(0);
							path.Kh("/ID[@type=").Kh(idType).Kh("]");
							columnName = columnName + "_" + idType;
							referencedColumn = referencedColumn + "_" + idType;
							DIw column = AddColumn(columnName, "string", path.ToString(), I(attribute), null);
							column.vL("other:enumattrvalue", idType);
							if (!element.K.Equals("unbounded"))
							{
								column.vL("References", "[" + schemaName + "].[" + parentTable + "].[" + referencedColumn + "]");
							}
							if (Hw.gw(requestIdTypes, idType, false))
							{
								column.vL("other:requestref", element.d);
							}
						}
					}
					else if (child.C.Equals("string"))
					{
						// A plain string ID child gives a single "/ID" column, with "_ID" suffixed
						// to both the column name and the referenced name.
						path.Kh("/ID");
						columnName += "_ID";
						referencedColumn += "_ID";
						DIw column = AddColumn(columnName, "string", path.ToString(), child.h, null);
						if (!element.K.Equals("unbounded"))
						{
							column.vL("References", "[" + schemaName + "].[" + parentTable + "].[" + referencedColumn + "]");
						}
					}
					return;
				}
				return;
			}
		}

		/// <summary>
		/// MarkKeyColumns uses this '/' count as the nesting depth of an xpath.
		/// </summary>
		private int CountSlashes(string value)
		{
			int num = 0;
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] == '/')
				{
					num++;
				}
			}
			return num;
		}

		/// <summary>
		/// Picks the key column and, when expandMultiValues is on, adds generated int key columns.
		/// Tables whose name contains '_' never get a key from their own columns and go straight to
		/// the generated ones.
		/// </summary>
		private void MarkKeyColumns()
		{
			int keyIndex = -1;
			if (!this.tableName.Contains("_"))
			{
				for (int i = 0; i < this.columns.cE(); i++)
				{
					// The first column named "ID" is the default key, and the depth of its xpath
					// is kept for the comparison below.
					if ("ID".Equals(this.columns.vw(i).Kx("ColumnName")))
					{
						keyIndex = i;
						break;
					}
				}
				int idDepth = -1;
				if (keyIndex != -1)
				{
					string idXPath = this.columns.vw(keyIndex).Kx("other:xpath");
					idDepth = this.CountSlashes(idXPath);
				}
				if (this.columns.cE() > 0)
				{
					string firstName = this.columns.vw(0).Kx("ColumnName");
					// A first column ending in _Reference_WID wins when there is no ID column, or
					// when its depth minus one is below the ID depth. With an ID depth of 4, a
					// first column at depth 4 gives 3 < 4 and takes the key. One at depth 5 gives
					// 4, so the ID column stays the key.
					if (!Hw.Fe(firstName) && firstName.EndsWith("_Reference_WID") && (idDepth == -1 || this.CountSlashes(this.columns.vw(0).Kx("other:xpath")) - 1 < idDepth))
					{
						keyIndex = 0;
					}
				}
			}
			DIw indexColumn = null;
			// indexColumn stays null when expansion is off, and it is placed in the list only when
			// expansion is on.
			if (this.expandMultiValues)
			{
				indexColumn = s.jv();
				indexColumn.vL("TableName", this.tableName);
				indexColumn.vL("Description", "Generated column that counts rows created by ExpandMultiValues");
				indexColumn.vL("BaseCatalogName", this.catalogName);
				indexColumn.vL("BaseSchemaName", this.schemaName);
				indexColumn.vL("DataTypeName", "int");
				indexColumn.vL("ColumnName", "IDIndex");
				indexColumn.vL("IsKey", "true");
			}
			if (keyIndex != -1)
			{
				this.columns.vw(keyIndex).vL("IsKey", "true");
				if (this.expandMultiValues)
				{
					// IDIndex is placed at keyIndex + 1, directly after the key, and carries IsKey
					// as well.
					this.columns.t(keyIndex + 1, indexColumn);
				}
				return;
			}
			// Without a key and without expansion, the table gets no key column at all.
			if (!this.expandMultiValues)
			{
				return;
			}
			DIw rowColumn = s.jv();
			rowColumn.vL("TableName", this.tableName);
			rowColumn.vL("Description", "Generated column that counts original Workday rows");
			rowColumn.vL("BaseCatalogName", this.catalogName);
			rowColumn.vL("BaseSchemaName", this.schemaName);
			rowColumn.vL("DataTypeName", "int");
			rowColumn.vL("ColumnName", "RowID");
			rowColumn.vL("IsKey", "true");
			// RowID goes to position 0 and IDIndex to position 1, so both generated keys lead the
			// written column order.
			this.columns.t(0, rowColumn);
			this.columns.t(1, indexColumn);
		}

		/// <summary>
		/// Emits the columns in list order by calling s.jP, Hw.kB and s.jL in that sequence for
		/// each column. The list must be complete, including key columns, before this runs.
		/// </summary>
		private void WriteColumns()
		{
			Dfl<DIw> enumerator = this.columns.I();
			try
			{
				while (enumerator.MoveNext())
				{
					DIw column = enumerator.Current;
					s.jP().Kc(false);
					Hw.kB(column, s.jP(), false);
					s.jL();
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// b fills both the flat item list and the name-keyed groups that AddColumns needs for
		/// naming. A root item is built from the element and xpath only when isRoot is set;
		/// otherwise null is passed.
		/// </summary>
		private void CollectColumns(DDv xpath, DMI element, bool includeAggregateColumns, bool isRoot, bool tableFlag, string text, string text2)
		{
			Egx<Dlg> elements = new Egx<Dlg>();
			fgH<string, Egx<Dlg>> elementsByName = new fgH<string, Egx<Dlg>>();
			Dlg root = (isRoot ? new Dlg(element, null, xpath.ToString()) : null);
			b(schemaTypes, element, elements, elementsByName, root, new DDv(), xpath, text, text2, true, tableFlag);
			AddColumns(elementsByName, elements, includeAggregateColumns);
		}

		/// <summary>
		/// Recursively gathers request criteria. Elements in the xsd namespace are leaves, and
		/// unbounded elements get "[x]" after their name. Children of an unbounded element are
		/// visited with skipUnbounded set, so an unbounded element nested inside another one is
		/// dropped.
		/// </summary>
		private void CollectCriteria(DDv path, DMI element, bool skipUnbounded, Egx<Dlg> criteria)
		{
			bool isUnbounded = element.K.Equals("unbounded");
			if (isUnbounded && skipUnbounded)
			{
				return;
			}
			int length = path.b();
			W(path, "bsvc:" + element.d);
			if (isUnbounded)
			{
				path.Kh("[x]");
			}
			if (element.V.Equals("xsd"))
			{
				criteria.Add(new Dlg(element, null, path.ToString()));
				path.Q(length);
				return;
			}
			DMI elementType = element.N;
			if (elementType == null)
			{
				// An element with no inline type has its type looked up by element.g under the
				// bsvc prefix; a type that is not a DME yields no criteria.
				elementType = schemaTypes.t("urn:com.workday/bsvc:" + element.g);
			}
			if (!(elementType is DME))
			{
				path.Q(length);
				return;
			}
			DME complexType = (DME)elementType;
			// A complex type whose only child is "ID" becomes one criterion per value of the
			// enumeration on that ID's first attribute, each path ending in "@" plus the value;
			// BuildCriteriaColumns later splits on that '@'.
			if (complexType.D.H() == 1 && complexType.D.S(0).d.Equals("ID"))
			{
				DMI idElement = complexType.D.S(0);
				DMI typeAttribute = ((DME)idElement.N).K.S(0);
				DMf enumType = (DMf)typeAttribute.N;
				int idLength = path.b();
				foreach (string value in enumType.s)
				{
					path.Q(idLength);
					W(path, "");
					path.Kh("@").Kh(value);
					criteria.Add(new Dlg(element, null, path.ToString()));
				}
			}
			else if (!isUnbounded || complexType.D.H() == 1)
			{
				// Other complex types are walked only when the element is bounded or the type has
				// exactly one child, so an unbounded element with several children adds no
				// criteria.
				foreach (DMI child in complexType.D)
				{
					CollectCriteria(path, child, isUnbounded, criteria);
				}
			}
			path.Q(length);
		}

		/// <summary>
		/// Turns the collected items into columns in one pass. Items whose xpath is listed in DlM.o
		/// are skipped. Every other item is named first, then handled as an expandable multivalue,
		/// as an ID element with type enumerations, or as a plain element column.
		/// </summary>
		private void AddColumns(fgH<string, Egx<Dlg>> elementsByName, Egx<Dlg> elements, bool includeAggregateColumns)
		{
			DDv buffer = new DDv();
			fgH<string, bool> uniqueCandidates = new fgH<string, bool>();
			fgH<string, string> usedNames = new fgH<string, string>();
			Dfl<Dlg> enumerator = elements.I();
			try
			{
				while (enumerator.MoveNext())
				{
					Dlg item = enumerator.Current;
					if (DlM.o.ContainsKey(item.O))
					{
						continue;
					}
					this.AssignUniqueName(item, elementsByName, buffer, uniqueCandidates, usedNames);
					DMI elementType = item.k.N;
					if (elementType == null && schemaTypes.ContainsKey("urn:com.workday/bsvc:" + item.k.g))
					{
						elementType = schemaTypes.t("urn:com.workday/bsvc:" + item.k.g);
					}
					bool isId = item.k.d.Equals("ID");
					bool isPrimitive = false;
					bool isIdDescriptor = false;
					// Expansion applies only when expandMultiValues is on, to non-ID items whose
					// element.K is "unbounded" and whose type was resolved.
					if (expandMultiValues && !isId && "unbounded".Equals(item.k.K) && elementType != null)
					{
						isPrimitive = IsPrimitive(elementType);
						isIdDescriptor = IsIdDescriptorType(elementType);
					}
					if (isPrimitive || isIdDescriptor)
					{
						// Each expandable item takes the next counter value as its group, and all
						// columns made for that item share it.
						string expandGroup = expandGroupCounter + "";
						expandGroupCounter++;
						if (isPrimitive)
						{
							DIw column = this.AddElementColumn(item, includeAggregateColumns, true);
							if (column != null)
							{
								column.vL("other:expandgroup", expandGroup);
							}
							continue;
						}
						string requestRef = null;
						Egx<string> requestIdTypes = null;
						if (requestReferences.ContainsKey(item.k.d))
						{
							DlR expected = requestReferences.t(item.k.d);
							DlR actual = GetReferenceInfo(item.k);
							if (expected.H(actual))
							{
								requestRef = item.k.d;
								requestIdTypes = expected.d;
								requestReferences.k(item.k.d);
							}
						}
						// An ID-descriptor type has exactly one child, "ID". One column is added
						// per value of that ID's first attribute enumeration, named item name +
						// "_" + value. A second attribute on the ID sets other:enumattrparent.
						DMI idElement = ((DME)elementType).D.S(0);
						DMI typeAttribute = ((DME)idElement.N).K.S(0);
						bool hasParentAttribute = ((DME)idElement.N).K.H() > 1;
						DMf enumType = (DMf)typeAttribute.N;
						Dlg idItem = new Dlg(idElement, item, item.O + "/ID");
						string prefix = item.b + "_";
						foreach (string value in enumType.s)
						{
							this.AddEnumColumn(value, idItem, typeAttribute, prefix, expandGroup, hasParentAttribute, requestRef, requestIdTypes);
						}
					}
					else if (isId && item.k.N is DME)
					{
						DMI typeAttribute = ((DME)item.k.N).K.S(0);
						bool hasParentAttribute = ((DME)item.k.N).K.H() > 1;
						DMf enumType = (DMf)typeAttribute.N;
						string xpath = item.O;
						string prefix = item.b;
						bool trimmed = false;
						// Names longer than two characters lose their last two. For example,
						// "Worker_Reference_ID" gives the prefix "Worker_Reference_", so the enum
						// columns read "Worker_Reference_" + value. The xpath is trimmed the same
						// way, but only the aggregate branch uses it.
						if (prefix.Length > 2)
						{
							xpath = DDE.M(xpath, 0, xpath.Length - 2);
							prefix = DDE.M(prefix, 0, prefix.Length - 2);
							trimmed = true;
						}
						if (enumType != null)
						{
							string requestRef = null;
							Egx<string> requestIdTypes = null;
							// The reference name used for request matching comes from Hw.IZ on the
							// prefix. The reference info compared is that of item.p.k, not that of
							// the ID element itself.
							string referenceName = Hw.IZ(prefix, '_');
							if (requestReferences.ContainsKey(referenceName))
							{
								DlR expected = requestReferences.t(referenceName);
								DlR actual = GetReferenceInfo(item.p.k);
								if (expected.H(actual))
								{
									requestRef = referenceName;
									requestIdTypes = expected.d;
									requestReferences.k(referenceName);
								}
							}
							foreach (string value in enumType.s)
							{
								this.AddEnumColumn(value, item, typeAttribute, prefix, null, hasParentAttribute, requestRef, requestIdTypes);
							}
						}
						else
						{
							if (!includeAggregateColumns)
							{
								continue;
							}
							// When there is no enumeration, an aggregate column is added only if
							// aggregates are on. A trimmed prefix also drops its final character,
							// so "Worker_Reference_" becomes "Worker_Reference".
							string columnName = (trimmed ? DDE.M(prefix, 0, prefix.Length - 1) : prefix);
							string description = this.I(item.k);
							this.AddColumn(columnName, "primitiveaggregate", xpath, description, item.k);
						}
					}
					else
					{
						this.AddElementColumn(item, includeAggregateColumns, false);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// DMf types count as primitive. Any other type is cast to DME and counts only when it is
		/// in the xsd namespace and has no children.
		/// </summary>
		private bool IsPrimitive(DMI elementType)
		{
			bool result;
			if (elementType is DMf)
			{
				result = true;
			}
			else
			{
				DME complexType = (DME)elementType;
				result = "xsd".Equals(elementType.V) && complexType.D.H() == 0;
			}
			return result;
		}

		/// <summary>
		/// True only for a DME with exactly one child, named "ID", and exactly one attribute, named
		/// "Descriptor".
		/// </summary>
		private bool IsIdDescriptorType(DMI elementType)
		{
			bool result;
			if (!(elementType is DME))
			{
				result = false;
			}
			else
			{
				DME complexType = (DME)elementType;
				if (complexType.D.H() != 1 || complexType.K.H() != 1)
				{
					result = false;
				}
				else if (!complexType.D.S(0).d.Equals("ID"))
				{
					result = false;
				}
				else if (!complexType.K.S(0).d.Equals("Descriptor"))
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		private void AddEnumColumn(string value, Dlg item, DMI attribute, string prefix, string expandGroup, bool hasParentAttribute, string requestRef, Egx<string> requestIdTypes)
		{
			// Builds an xpath predicate on the attribute. For example, item xpath ".../ID" with
			// attribute "type" and value "X" gives ".../ID[@type=X]" and the column prefix + "X".
			// The element's own type is used only in the xsd namespace; otherwise the type is
			// string.
			string text = item.O + "[@" + attribute.d + "=" + value + "]";
			string dataType = (item.k.V.Equals("xsd") ? item.k.C : "string");
			string description = I(item.k);
			DIw column = AddColumn(prefix + value, dataType, text, description, item.k);
			column.vL("other:enumattrvalue", value);
			if (expandGroup != null)
			{
				column.vL("other:expandgroup", expandGroup);
			}
			if (hasParentAttribute)
			{
				column.vL("other:enumattrparent", "true");
			}
			// other:requestref is set only when a matched request reference supplied ID types and
			// this value is one of them.
			if (requestIdTypes != null && Hw.gw(requestIdTypes, value, false))
			{
				column.vL("other:requestref", requestRef);
			}
		}

		/// <summary>
		/// Returns null and adds nothing when the item is not primitive, aggregates are off and its
		/// name does not end in _Reference. With resolveType, the looked-up type's namespace and C
		/// replace the element's own, so a named type based on xsd yields a typed column instead of
		/// an aggregate.
		/// </summary>
		private DIw AddElementColumn(Dlg item, bool includeAggregateColumns, bool resolveType)
		{
			string text = item.k.C;
			bool flag = item.k.V.Equals("xsd");
			DMI elementType = null;
			if (!flag)
			{
				elementType = schemaTypes.t("urn:com.workday/bsvc:" + item.k.C);
				if (resolveType)
				{
					flag = "xsd".Equals(elementType.V);
					text = elementType.C;
				}
			}
			if (!flag)
			{
				// A looked-up type in the xsd namespace is marked primitiveaggregate and any other
				// type aggregate; AddColumn stores both as string.
				text = ((!elementType.V.Equals("xsd")) ? "aggregate" : "primitiveaggregate");
				if (!includeAggregateColumns && !item.k.d.EndsWith("_Reference"))
				{
					return null;
				}
			}
			string description = I(item.k);
			DIw result = AddColumn(item.b, text, item.O, description, item.k);
			return result;
		}

		/// <summary>
		/// Gives each item in a group that shares a base name a distinct name by walking up
		/// ancestors in rounds. The names found are written to each member's b, so later members of
		/// the same group return at the first check.
		/// </summary>
		private void AssignUniqueName(Dlg item, fgH<string, Egx<Dlg>> elementsByName, DDv buffer, fgH<string, bool> uniqueCandidates, fgH<string, string> usedNames)
		{
			if (item.b != null)
			{
				return;
			}
			string baseName = l(item, buffer);
			Egx<Dlg> sameNamed = elementsByName.t(baseName);
			// A base name held by only one item is used as is and recorded in usedNames.
			if (sameNamed.cE() == 1)
			{
				item.b = baseName;
				usedNames.xK(baseName, baseName);
				return;
			}
			DDv[] prefixes = new DDv[sameNamed.cE()];
			bool[] named = new bool[sameNamed.cE()];
			bool[] climbed = new bool[sameNamed.cE()];
			for (int i = 0; i < named.Length; i++)
			{
				named[i] = false;
				climbed[i] = false;
				prefixes[i] = new DDv();
			}
			Egx<Dlg> ancestors = new Egx<Dlg>(sameNamed.cE());
			for (int i = 0; i < sameNamed.cE(); i++)
			{
				ancestors.Add(sameNamed.vw(i));
			}
			bool done;
			while (true)
			{
				done = true;
				uniqueCandidates.Clear();
				// Each round prepends the current ancestor's element name to the prefix of every
				// unnamed entry, then counts the candidates, so uniqueCandidates holds true only
				// for prefixes that no other entry produced in the same round.
				for (int i = 0; i < ancestors.cE(); i++)
				{
					if (named[i])
					{
						continue;
					}
					done = false;
					Dlg ancestor = ancestors.vw(i);
					if (prefixes[i].b() == 0)
					{
						prefixes[i].Kh(ancestor.k.d);
					}
					else
					{
						prefixes[i].vd(0, "_").vd(0, ancestor.k.d);
					}
					string candidate = prefixes[i].ToString();
					if (uniqueCandidates.ContainsKey(candidate))
					{
						uniqueCandidates.xK(candidate, false);
					}
					else
					{
						uniqueCandidates.xK(candidate, true);
					}
				}
				for (int i = 0; i < ancestors.cE(); i++)
				{
					if (named[i])
					{
						continue;
					}
					Dlg ancestor = ancestors.vw(i);
					string candidate = prefixes[i].ToString();
					// An entry is named once its prefix is unique or its ancestor has no parent;
					// the name comes from J applied to the ancestor's element name and the base
					// name.
					if (uniqueCandidates.t(candidate) || ancestor.p == null)
					{
						Dlg original = sameNamed.vw(i);
						string name = J(ancestor.k.d, baseName);
						// A name that is already taken sends the entry up the tree. The first
						// time, it jumps to the original item's parent and sets climbed; after
						// that, it moves to the ancestor's parent. At a parentless ancestor after
						// climbing, the taken name is accepted.
						if (usedNames.ContainsKey(name) && !(ancestor.p == null && climbed[i]))
						{
							if (!climbed[i])
							{
								ancestors.k(i, original.p);
								climbed[i] = true;
							}
							else if (ancestor.p != null)
							{
								ancestors.k(i, ancestor.p);
							}
							continue;
						}
						original.b = name;
						usedNames.xK(name, name);
						named[i] = true;
					}
					else
					{
						// A non-unique prefix moves the entry to its ancestor's parent for the
						// next round.
						ancestors.k(i, ancestor.p);
					}
				}
				// done stays true only when a round found every entry already named.
				if (done)
				{
					break;
				}
			}
		}

		private DIw AddColumn(string columnName, string dataType, string xpath, string description, DMI elementType)
		{
			// Every column takes its table, catalog and schema from the current fields and is
			// appended to columns, so the order of calls is the order of columns.
			DIw column = s.jv();
			column.vL("TableName", this.tableName);
			column.vL("Description", description);
			column.vL("BaseCatalogName", this.catalogName);
			column.vL("BaseSchemaName", this.schemaName);
			fgH<string, string> facets = null;
			// Only simple types (DMf) carry facets. maxLength, totalDigits and fractionDigits map
			// to ColumnSize, NumericPrecision and NumericScale, each only when Hw.Fe is false for
			// it.
			if (elementType is DMf)
			{
				facets = ((DMf)elementType).t;
			}
			if (facets != null)
			{
				string text = facets.t("maxLength");
				string text2 = facets.t("totalDigits");
				string text3 = facets.t("fractionDigits");
				if (!Hw.Fe(text))
				{
					column.vL("ColumnSize", text);
				}
				if (!Hw.Fe(text2))
				{
					column.vL("NumericPrecision", text2);
				}
				if (!Hw.Fe(text3))
				{
					column.vL("NumericScale", text3);
				}
			}
			// Both aggregate kinds are written with DataTypeName string, and the kind is kept in
			// other:aggregatetype.
			if (dataType.Equals("aggregate") || dataType.Equals("primitiveaggregate"))
			{
				column.vL("DataTypeName", "string");
				column.vL("other:aggregatetype", dataType);
			}
			else
			{
				column.vL("DataTypeName", dataType);
			}
			column.vL("ColumnName", columnName);
			column.vL("other:xpath", xpath);
			columns.Add(column);
			return column;
		}

		/// <summary>
		/// Returns an empty map unless the request type's complex type starts with a
		/// Request_References child whose prefixed type is itself a DME. Each child of that type
		/// becomes one entry, keyed by reference.U.
		/// </summary>
		private fgH<string, DlR> GetRequestReferences(string requestType)
		{
			fgH<string, DlR> references = new fgH<string, DlR>();
			if (!schemaTypes.ContainsKey(requestType) || !(schemaTypes.t(requestType).N is DME))
			{
				return references;
			}
			DME requestElement = (DME)schemaTypes.t(requestType).N;
			if (requestElement.D.H() == 0 || !requestElement.D.S(0).d.Equals("Request_References"))
			{
				return references;
			}
			string text = "urn:com.workday/bsvc:" + requestElement.D.S(0).C;
			if (!schemaTypes.ContainsKey(text) || !(schemaTypes.t(text) is DME))
			{
				return references;
			}
			DME referencesType = (DME)schemaTypes.t(text);
			foreach (DMI item in referencesType.D)
			{
				DlR reference = this.GetReferenceInfo(item);
				references.xK(reference.U, reference);
			}
			return references;
		}

		/// <summary>
		/// Follows a chain under the bsvc prefix: the element's type, its first child "ID", that
		/// child's type, its first attribute "type", and that attribute's simple type. Any missing
		/// or mismatched link returns the reference with no ID types; otherwise every enumeration
		/// value is added to reference.d.
		/// </summary>
		private DlR GetReferenceInfo(DMI element)
		{
			DlR reference = new DlR(element.d, element.C);
			string text = "urn:com.workday/bsvc:" + element.C;
			if (!schemaTypes.ContainsKey(text) || !(schemaTypes.t(text) is DME))
			{
				return reference;
			}
			DME referenceType = (DME)schemaTypes.t(text);
			if (referenceType.D.H() == 0 || !referenceType.D.S(0).d.Equals("ID"))
			{
				return reference;
			}
			string text2 = "urn:com.workday/bsvc:" + referenceType.D.S(0).C;
			if (!schemaTypes.ContainsKey(text2) || !(schemaTypes.t(text2) is DME))
			{
				return reference;
			}
			DME idType = (DME)schemaTypes.t(text2);
			if (idType.K.H() == 0 || !idType.K.S(0).d.Equals("type"))
			{
				return reference;
			}
			string text3 = "urn:com.workday/bsvc:" + idType.K.S(0).C;
			if (!schemaTypes.ContainsKey(text3) || !(schemaTypes.t(text3) is DMf))
			{
				return reference;
			}
			DMf enumType = (DMf)schemaTypes.t(text3);
			foreach (string item in enumType.s)
			{
				reference.d.Add(item);
			}
			return reference;
		}
	}
}
