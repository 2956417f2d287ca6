/*
 * Turns a parsed query node into the parts of a request: a comma-joined list of columns to select,
 * filter values pulled out of the criterion tree, property/value pairs, and line-item rows written
 * into an IStringStore. Callers first configure the builder through the Set methods, then call a
 * Build or Add entry point, then read the results through the Get methods. SetMetadata has to come
 * first, because BuildColumnList returns an empty list without metadata and most other steps
 * dereference it. Results pile up in private fields across calls: extracted filters stay set, the
 * type buffers keep appending, and lineItems keeps growing.
 */
using System;
using System.Globalization;

namespace QuickBooksAdapter
{
	internal partial class QueryRequestBuilder : QueryBuilderBase
	{
		/// <summary>
		/// Used only by ResolveTempTable, which passes Session.ro() to ResponseFetcher.x when
		/// line-item input names a #TEMP table.
		/// </summary>
		protected internal ConnectionInfo Session;

		/// <summary>
		/// Set from name, fullname, parentname or Initial comparisons after wildcard handling; its
		/// match kind is kept in nameMatchType.
		/// </summary>
		private string nameFilter;

		/// <summary>
		/// Set from referencenumber or refnumber comparisons; its match kind is kept in
		/// refNumberMatchType.
		/// </summary>
		private string refNumberFilter;

		/// <summary>
		/// Filled by GetFilterValue for entity or entityid comparisons and paired with
		/// entityFilterType. The item, account and class filters below follow the same pattern.
		/// </summary>
		private string entityFilter;

		private string itemFilter;

		private string accountFilter;

		private string classFilter;

		/// <summary>
		/// Holds "Name", "NameWithChildren", "ID" or "", as chosen by GetFilterType. The account,
		/// item and class type fields are filled by the same rule.
		/// </summary>
		private string entityFilterType;

		private string accountFilterType;

		private string itemFilterType;

		private string classFilterType;

		/// <summary>
		/// The column list is built first, then criteria are extracted in field mode, where only
		/// classname/classid equalities reach the store. After that the count mode is derived from
		/// the selected columns, and line items are written last.
		/// </summary>
		public void BuildFilters(QueryNode node, IStringStore store)
		{
			this.requestFields = this.BuildColumnList(node);
			this.ApplyCriteria(node, false, store);
			this.DetermineCountMode(node);
			this.WriteLineItems(node, store);
		}

		/// <summary>
		/// Builds the select list with the ListID, TxnID and EditSequence columns plus the select
		/// names of the include columns, then writes property values. Custom fields are parsed in
		/// responseFormat, but contact info always takes the XML path. Unlike
		/// BuildFullReportRequest, no criteria are applied here.
		/// </summary>
		public void BuildCustomFieldRequest(ReportRequest request, IStringStore store)
		{
			this.requestFields = this.BuildColumnList(request);
			this.AppendSelectColumns(this.includeColumns);
			this.WriteProperties(request, store);
			this.WriteNameValuePairs(store, request, "customfields", "CustomField", "customfield_name", "customfield_value", this.responseFormat);
			this.WriteNameValuePairs(store, request, "additionalcontactinfo", "ContactInfo", "contactinfo_name", "contactinfo_value", "XML");
			this.WriteLineItems(request, store);
		}

		/// <summary>
		/// Same sequence as BuildCustomFieldRequest, with criteria extracted last, after all store
		/// writes. Filter fields therefore reflect this request only after everything else has been
		/// written.
		/// </summary>
		public void BuildFullReportRequest(FullReportRequest request, IStringStore store)
		{
			this.requestFields = this.BuildColumnList(request);
			this.AppendSelectColumns(this.includeColumns);
			this.WriteProperties(request, store);
			this.WriteNameValuePairs(store, request, "customfields", "CustomField", "customfield_name", "customfield_value", this.responseFormat);
			this.WriteNameValuePairs(store, request, "additionalcontactinfo", "ContactInfo", "contactinfo_name", "contactinfo_value", "XML");
			this.WriteLineItems(request, store);
			this.ApplyCriteria(request, false, store);
		}

		/// <summary>
		/// Extracts criterion values into the filter fields and passes no store down to
		/// ApplyCriterion.
		/// </summary>
		public void AddFilterFields(FilterRequest request)
		{
			this.ApplyCriteria(request, false, null);
		}

		/// <summary>
		/// Same as AddFilterFields, for an item-filter request.
		/// </summary>
		public void AddFilterFromItem(ItemFilterRequest request)
		{
			this.ApplyCriteria(request, false, null);
		}

		/// <summary>
		/// With writeAll set, each NameField/ValueField comparison is written to the store as name
		/// and value. Nothing is captured into the filter fields.
		/// </summary>
		public void AddAllFilters(QueryNode node, IStringStore store)
		{
			this.ApplyCriteria(node, true, store);
		}

		public string GetRequestFields()
		{
			return this.requestFields;
		}

		public string GetEntityId()
		{
			return this.entityId;
		}

		public string GetModifiedFrom()
		{
			return this.modifiedFrom;
		}

		public string GetModifiedTo()
		{
			return this.modifiedTo;
		}

		public string GetFromDate()
		{
			return this.fromDate;
		}

		public string GetToDate()
		{
			return this.toDate;
		}

		public string GetNameMatchType()
		{
			return this.nameMatchType;
		}

		public string GetRefNumberMatchType()
		{
			return this.refNumberMatchType;
		}

		public string GetBalanceExact()
		{
			return this.balanceExact;
		}

		public string GetBalanceFrom()
		{
			return this.balanceFrom;
		}

		public string GetBalanceTo()
		{
			return this.balanceTo;
		}

		public string GetNameFilter()
		{
			return this.nameFilter;
		}

		public string GetRefNumberFilter()
		{
			return this.refNumberFilter;
		}

		public string GetEntityFilter()
		{
			return this.entityFilter;
		}

		public string GetItemFilter()
		{
			return this.itemFilter;
		}

		public string GetAccountFilter()
		{
			return this.accountFilter;
		}

		public string GetClassFilter()
		{
			return this.classFilter;
		}

		public string GetEntityFilterType()
		{
			return this.entityFilterType;
		}

		public string GetAccountFilterType()
		{
			return this.accountFilterType;
		}

		public string GetItemFilterType()
		{
			return this.itemFilterType;
		}

		public string GetClassFilterType()
		{
			return this.classFilterType;
		}

		public string GetTxnDeleteTypes()
		{
			// Holds the comma-joined values of each TxnDelType/ListDelType equality in the order
			// they were met. For example, conditions with "Invoice" and then "Bill" give
			// "Invoice,Bill".
			return this.txnDeleteTypes.ToString();
		}

		public string GetTxnTypes()
		{
			// Built the same way as the delete types, from Type equalities.
			return this.txnTypes.ToString();
		}

		public string GetPaidStatus()
		{
			return this.paidStatus;
		}

		public string GetActiveStatus()
		{
			return this.activeStatus;
		}

		public string GetDetailLevel()
		{
			return this.detailLevel;
		}

		/// <summary>
		/// True only when the last id equality named the prefixed column (entityPrefix + "id"), not
		/// the bare "id".
		/// </summary>
		public bool IsEntityIdSet()
		{
			return this.entityIdSet;
		}

		/// <summary>
		/// Maps countMode to its request name. The default NoReturns, and any mode not listed,
		/// yields "None".
		/// </summary>
		public string GetCountModeName()
		{
			string result;
			if (this.countMode == CountMode.IncludeReturns)
			{
				result = "InlineCount";
			}
			else if (this.countMode == CountMode.ReturnsOnly)
			{
				result = "CountOnly";
			}
			else
			{
				result = "None";
			}
			return result;
		}

		public LineItemList GetLineItems()
		{
			return this.lineItems;
		}

		public void SetEntityPrefix(string prefix)
		{
			this.entityPrefix = prefix;
		}

		public void SetMetadata(ResultColumns columns)
		{
			this.metadata = columns;
		}

		/// <summary>
		/// A null selection is ignored, so the previous value (initially "") is kept.
		/// </summary>
		public void SetColumnSelection(string selection)
		{
			if (selection != null)
			{
				this.columnSelection = selection;
			}
		}

		/// <summary>
		/// Compared in AddSelectColumn against each column's minimum version. The default is 8.0.
		/// </summary>
		public void SetRequestVersion(double version)
		{
			this.requestVersion = version;
		}

		public void SetAggregatesEnabled(bool enabled)
		{
			this.aggregatesEnabled = enabled;
		}

		public void SetResponseFormat(string format)
		{
			// Falls back to "XML" whenever StringHelper2.No flags the given format.
			this.responseFormat = ((StringHelper2.No(format)) ? "XML" : format);
		}

		public void SetIncludeColumns(string columns)
		{
			this.includeColumns = columns;
		}

		public void SetTargetFieldNames(string names)
		{
			this.targetFieldNames = names;
		}

		public void SetSourceFieldNames(string names)
		{
			this.sourceFieldNames = names;
		}

		public void SetPreserveWhitespace(bool preserve)
		{
			this.preserveWhitespace = preserve;
		}

		public void SetPrefixColumns(string columns)
		{
			this.prefixColumns = columns;
		}

		/// <summary>
		/// Appends ",ListID,TxnID,EditSequence," to requestFields. Then, for each entry split from
		/// columns, it appends a comma and that column's "other:selectcolumnname" attribute taken
		/// from metadata.
		/// </summary>
		private void AppendSelectColumns(string columns)
		{
			this.requestFields += ",ListID,TxnID,EditSequence,";
			bool flag = !StringHelper2.No(columns);
			if (flag)
			{
				string[] array = StringHelper2.KK(columns, true);
				foreach (string text in array)
				{
					this.requestFields = this.requestFields + "," + this.metadata.u(text).CX("other:selectcolumnname");
				}
			}
		}

		/// <summary>
		/// Sorts columns into count-named CollectionFields (matched through StringHelper2.sC
		/// against "count") and everything else. Count columns alone give ReturnsOnly
		/// ("CountOnly"), and a mix gives IncludeReturns ("InlineCount"). With no count column,
		/// countMode is left as it was.
		/// </summary>
		private void DetermineCountMode(QueryNode node)
		{
			bool flag = false;
			bool flag2 = false;
			foreach (ColumnDef column in node.Lw())
			{
				bool flag3 = column is CollectionField && StringHelper2.sC(column.l(), "count");
				if (flag3)
				{
					flag = true;
				}
				else
				{
					flag2 = true;
				}
			}
			bool flag4 = flag && !flag2;
			if (flag4)
			{
				this.countMode = CountMode.ReturnsOnly;
			}
			else if (flag)
			{
				this.countMode = CountMode.IncludeReturns;
			}
		}

		/// <summary>
		/// Writes a value for each query column that metadata recognises, in an order set by a
		/// per-column numeric key. A "#n" suffix on a column name selects a zero-based instance
		/// index. In aggregate mode each column becomes a property#/propertytype#/propertyvalue#
		/// triple; otherwise it goes to the store through XU at that index.
		/// </summary>
		private void WriteProperties(QueryNode node, IStringStore store)
		{
			// A one-element array keeps the matching loops valid when no include columns are
			// configured.
			string[] array = new string[]
			{
				""
			};
			bool flag = !StringHelper2.No(this.includeColumns);
			if (flag)
			{
				array = StringHelper2.KQ(this.includeColumns, ",");
			}
			// Same default for prefix columns when none are configured.
			string[] array2 = new string[]
			{
				""
			};
			bool flag2 = !StringHelper2.No(this.prefixColumns);
			if (flag2)
			{
				array2 = StringHelper2.KQ(this.prefixColumns, ",");
			}
			ColumnList<ColumnDef> sortedColumns = new ColumnList<ColumnDef>();
			QbXmlBuffer buffer = new QbXmlBuffer();
			// Builds "key:position," for each column, where key is metadata.u(name).l() looked up
			// after removing any "#..." suffix. For example, keys 5 and 2 for positions 0 and 1
			// give "5:0,2:1,".
			for (int i = 0; i < node.Lw().m(); i++)
			{
				ColumnDef column = node.Lw().d(i);
				string text = column.l();
				text = ((text.IndexOf('#') <= 0) ? text : StringHelper.g(text, 0, text.IndexOf('#')));
				buffer.wX(this.metadata.u(text).l()).wX(':').wX(i).wX(',');
			}
			buffer.c(buffer.B() - 1);
			string[] array3 = StringHelper2.Ks(buffer.ToString(), ',');
			// An exchange sort on the numeric key before the colon, so "5:0,2:1" becomes
			// "2:1,5:0". Columns are then emitted in key order, not in the order the query listed
			// them.
			for (int i = 0; i < array3.Length; i++)
			{
				for (int j = i + 1; j < array3.Length; j++)
				{
					bool flag3 = StringHelper2.NR(array3[i].Substring(0, array3[i].IndexOf(':'))) > StringHelper2.NR(array3[j].Substring(0, array3[j].IndexOf(':')));
					if (flag3)
					{
						string text2 = array3[i];
						array3[i] = array3[j];
						array3[j] = text2;
					}
				}
			}
			// The number after the colon indexes back into node.Lw() to pick the column in sorted
			// order.
			foreach (string str in array3)
			{
				sortedColumns.Add(node.Lw().d(StringHelper2.NR(StringHelper2.KQ(str, ":")[1])));
			}
			foreach (ColumnDef column in sortedColumns)
			{
				string text3 = column.l();
				int num = 0;
				// A "#" only counts when it is neither the first nor the last character. For
				// example, "Line#3" becomes name "Line" with num 2, unless StringHelper2.gp
				// returns true for the suffix, in which case the name is kept whole and num stays
				// 0.
				bool flag4 = text3.IndexOf('#') > 0 && text3.IndexOf('#') < text3.Length - 1;
				if (flag4)
				{
					string text4 = StringHelper.g(text3, text3.IndexOf('#') + 1);
					bool flag5 = !StringHelper2.gp(text4);
					if (flag5)
					{
						num = StringHelper2.NR(text4) - 1;
						text3 = StringHelper.g(text3, 0, text3.IndexOf('#'));
					}
				}
				// Columns that metadata.rC does not recognise produce no output at all.
				bool flag6 = this.metadata.rC(text3);
				if (flag6)
				{
					string text5 = "";
					// Any failure while reading the value is swallowed, and a Null value is
					// skipped, so in both cases an empty string is written.
					try
					{
						FieldValue value = column.h();
						bool flag7 = value.n() != ValueFlag.Null;
						if (flag7)
						{
							text5 = value.v("", CultureInfo.InvariantCulture);
						}
					}
					catch (Exception)
					{
					}
					bool flag8 = this.aggregatesEnabled;
					if (flag8)
					{
						string text6 = this.metadata.q(text3);
						string text7 = QueryRequestBuilder.GetPropertyTypeName(this.metadata.W(text3));
						// When the column name is among the include columns, its type becomes
						// "aggregate". If the name ends in "Aggregate", the property name from
						// metadata.q goes through ReplaceIfPresent to swap "Aggregate" for "Ret".
						for (int i = 0; i < array.Length; i++)
						{
							bool flag9 = array[i].Equals(text3);
							if (flag9)
							{
								text7 = "aggregate";
								bool flag10 = text3.EndsWith("Aggregate");
								if (flag10)
								{
									text6 = QbRequestBase2.ReplaceIfPresent(text6, "Aggregate", "Ret");
								}
							}
						}
						// Only the first prefix that the column name starts with is used. It is
						// rewritten in the property name with "#" plus the one-based instance, so
						// prefix "Ship" with num 1 gives "Ship#2".
						for (int i = 0; i < array2.Length; i++)
						{
							string text8 = array2[i];
							bool flag9 = text3.StartsWith(text8);
							if (flag9)
							{
								text6 = QbRequestBase2.ReplaceIfPresent(text6, text8, text8 + "#" + (num + 1));
								break;
							}
						}
						store.QT("property#", text6);
						store.QT("propertytype#", text7);
						// Date values go through FormatDateIso and datetime values through
						// FormatDateDefault. All other types are stored as read.
						bool flag11 = text7.Equals("date");
						if (flag11)
						{
							store.QT("propertyvalue#", QbRequestBase2.FormatDateIso(text5));
						}
						else
						{
							bool flag12 = text7.Equals("datetime");
							if (flag12)
							{
								store.QT("propertyvalue#", QbRequestBase2.FormatDateDefault(text5));
							}
							else
							{
								store.QT("propertyvalue#", text5);
							}
						}
					}
					else
					{
						store.XU(StringHelper2.ND(text3), text5, num);
					}
				}
			}
		}

		/// <summary>
		/// Returns "" while metadata is null. Any ValueNode among the columns clears the names
		/// gathered so far and switches ResolveSelectColumns to select-all mode. That mode yields
		/// columns only when columnSelection matches "selectindividualcolumns".
		/// </summary>
		private string BuildColumnList(QueryNode node)
		{
			JsonFragmentList<string> fieldNames = new JsonFragmentList<string>();
			bool flag = false;
			string result = "";
			bool flag2 = this.metadata != null;
			if (flag2)
			{
				foreach (ColumnDef column in node.Lw())
				{
					bool flag3 = column is ValueNode;
					if (flag3)
					{
						fieldNames.Clear();
						flag = true;
						break;
					}
					this.CollectFieldNames(fieldNames, column);
				}
				result = this.ResolveSelectColumns(node, fieldNames, flag);
			}
			return result;
		}

		/// <summary>
		/// Walks a filter tree and adds each NameField's lowercased name once. It recurses into
		/// CollectionField children and into both sides of a ReferenceField, or of the
		/// ReferenceField wrapped by a WrapperField. ValueNodes and all other node types add
		/// nothing.
		/// </summary>
		private void CollectFieldNames(JsonFragmentList<string> names, FilterNode field)
		{
			bool flag = field is ValueNode;
			if (!flag)
			{
				bool flag2 = field is NameField;
				if (flag2)
				{
					NameField nameField = (NameField)field;
					bool flag3 = !names.Contains(nameField.l().ToLower());
					if (flag3)
					{
						names.Add(nameField.l().ToLower());
					}
				}
				else
				{
					bool flag4 = field is CollectionField;
					if (flag4)
					{
						CollectionField collectionField = (CollectionField)field;
						foreach (FilterNode child in collectionField.O())
						{
							this.CollectFieldNames(names, child);
						}
					}
					else
					{
						bool flag5 = field is WrapperField || field is ReferenceField;
						if (flag5)
						{
							ReferenceField referenceField = (field is ReferenceField) ? ((ReferenceField)field) : ((ReferenceField)((WrapperField)field).ey());
							this.CollectFieldNames(names, referenceField.c());
							this.CollectFieldNames(names, referenceField.i());
						}
					}
				}
			}
		}

		/// <summary>
		/// An empty columnSelection is set to "selectindividualcolumns" when node.n() ends in
		/// "shippingaddresses". This write persists for later calls on the same instance. Named
		/// mode resolves each collected name through FindColumn; select-all mode walks every
		/// metadata column. In both modes, columns for which wI() is true are skipped.
		/// </summary>
		private string ResolveSelectColumns(QueryNode node, JsonFragmentList<string> names, bool selectAll)
		{
			JsonFragmentList<string> columns = new JsonFragmentList<string>();
			bool flag = this.columnSelection.Equals("");
			if (flag)
			{
				string text = node.n();
				bool flag2 = text.EndsWith("shippingaddresses");
				if (flag2)
				{
					this.columnSelection = "selectindividualcolumns";
				}
			}
			bool flag3 = !selectAll;
			if (flag3)
			{
				foreach (string text2 in names)
				{
					ColumnInfo columnInfo = this.FindColumn(text2);
					bool flag4 = columnInfo.wI();
					if (!flag4)
					{
						this.AddSelectColumn(columnInfo, this.requestVersion, columns);
					}
				}
			}
			else
			{
				bool flag5 = selectAll && StringHelper.O(this.columnSelection, "selectindividualcolumns");
				if (flag5)
				{
					for (int i = 0; i < this.metadata.g(); i++)
					{
						ColumnInfo columnInfo = this.metadata.O(i);
						bool flag6 = columnInfo.wI();
						if (!flag6)
						{
							this.AddSelectColumn(columnInfo, this.requestVersion, columns);
						}
					}
				}
			}
			// Joins the chosen select names with commas, with no leading or trailing separator.
			QbXmlBuffer buffer = new QbXmlBuffer();
			foreach (string value in columns)
			{
				buffer.wX((buffer.B() > 0) ? (","+value) : value);
			}
			string result = buffer.ToString();
			return result;
		}

		/// <summary>
		/// The minimum version defaults to 1.0 and is replaced by the number parsed from CX("")
		/// when that value is present. The column is added only if version reaches that minimum and
		/// it has a select name; for example, version 8.0 against a minimum of 13.0 skips it. A
		/// select name that contains a comma is split, and each part is added once.
		/// </summary>
		private void AddSelectColumn(ColumnInfo column, double version, JsonFragmentList<string> columns)
		{
			string value = column.CX("other:selectcolumnname");
			double num = 1.0;
			bool flag = !StringHelper2.No(column.CX(""));
			if (flag)
			{
				num = StringHelper2.A(column.CX(""), 1.0, CultureInfo.InvariantCulture);
			}
			bool flag2 = version >= num && !StringHelper2.No(value);
			if (flag2)
			{
				bool flag3 = value.IndexOf(',') > 0;
				if (flag3)
				{
					string[] array = StringHelper2.KK(value, true);
					for (int i = 0; i < array.Length; i++)
					{
						string str = array[i];
						bool flag4 = !columns.Contains(str);
						if (flag4)
						{
							columns.Add(str);
						}
					}
				}
				else
				{
					bool flag5 = !columns.Contains(value);
					if (flag5)
					{
						columns.Add(value);
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when node.LF() is null.
		/// </summary>
		private void ApplyCriteria(QueryNode node, bool writeAll, IStringStore store)
		{
			bool flag = node.LF() != null;
			if (flag)
			{
				this.ApplyCriterion(node.LF(), writeAll, store);
			}
		}

		/// <summary>
		/// Composite expressions recurse into both sides unless their operator is Or. An Or subtree
		/// is dropped whole, so no condition inside it ever sets a field or reaches the store.
		/// Comparisons are used only when one side is a NameField and the other a ValueField.
		/// </summary>
		private void ApplyCriterion(FilterNode criterion, bool writeAll, IStringStore store)
		{
			bool flag = criterion is CompositeExpression;
			if (flag)
			{
				CompositeExpression expression = (CompositeExpression)criterion;
				ExpressionOperator expressionOperator = expression.f();
				bool flag2 = expressionOperator != ExpressionOperator.Or;
				if (flag2)
				{
					this.ApplyCriterion(expression.g(), writeAll, store);
					this.ApplyCriterion(expression.n(), writeAll, store);
				}
			}
			else
			{
				bool flag3 = criterion is ComparisonFilter;
				if (flag3)
				{
					ComparisonFilter comparison = (ComparisonFilter)criterion;
					bool flag4 = (comparison.g() is NameField && comparison.d() is ValueField) || (comparison.g() is ValueField && comparison.d() is NameField);
					if (flag4)
					{
						string text = "";
						string text2 = "";
						FilterOperator op = comparison.m();
						bool flag5 = comparison.g() is NameField;
						if (flag5)
						{
							text = ((NameField)comparison.g()).l();
							text2 = ((ValueField)comparison.d()).eG().J("");
						}
						else
						{
							text = ((NameField)comparison.d()).l();
							text2 = ((ValueField)comparison.g()).eG().J("");
							bool flag6 = op == FilterOperator.GreaterThan;
							if (flag6)
							{
								op = FilterOperator.LessThan;
							}
							else
							{
								bool flag7 = op == FilterOperator.LessThan;
								if (flag7)
								{
									op = FilterOperator.GreaterThan;
								}
								else
								{
									bool flag8 = op == FilterOperator.GreaterThanEquals;
									if (flag8)
									{
										op = FilterOperator.LessThanEquals;
									}
									else
									{
										bool flag9 = op == FilterOperator.LessThanEquals;
										if (flag9)
										{
											op = FilterOperator.GreaterThanEquals;
										}
									}
								}
							}
						}
						// In writeAll mode every pair goes to the store. Otherwise only
						// classname/classid equalities are written, and those are then not
						// extracted into any field.
						bool flag10 = writeAll || ((StringHelper2.sC(text, "classname") || StringHelper2.sC(text, "classid")) && op == FilterOperator.Equals);
						if (flag10)
						{
							store.QT(text, text2);
						}
						else
						{
							// Both the bare "id" and the prefixed form set entityId, and
							// entityIdSet records which one matched. For example, with prefix
							// "Customer", a "Customerid" equality sets it true.
							bool flag11 = (StringHelper.O(text, "id") || StringHelper.O(text, this.entityPrefix + "id")) && op == FilterOperator.Equals;
							if (flag11)
							{
								this.entityId = text2;
								this.entityIdSet = StringHelper.O(text, this.entityPrefix + "id");
							}
							else
							{
								bool flag12 = StringHelper.O(text, "timemodified");
								if (flag12)
								{
									// A strict lower bound is passed through DateParser with u(1),
									// and a strict upper bound with u(-1), before it is stored.
									// Values from >= and <= are kept as given. Equality on
									// timemodified sets nothing.
									bool flag13 = op == FilterOperator.GreaterThan || op == FilterOperator.GreaterThanEquals;
									if (flag13)
									{
										bool flag14 = op == FilterOperator.GreaterThan;
										if (flag14)
										{
											DateParser date = DateParser.l(text2);
											date.u(1);
											text2 = date.yw("");
										}
										this.modifiedFrom = text2;
									}
									else
									{
										bool flag15 = op == FilterOperator.LessThan || op == FilterOperator.LessThanEquals;
										if (flag15)
										{
											bool flag16 = op == FilterOperator.LessThan;
											if (flag16)
											{
												DateParser date = DateParser.l(text2);
												date.u(-1);
												text2 = date.yw("");
											}
											this.modifiedTo = text2;
										}
									}
								}
								else
								{
									// Date bounds are stored as given, with no adjustment for
									// strict operators, and equality on these columns is ignored.
									bool flag17 = StringHelper.O(text, "date") || StringHelper.O(text, "txndate");
									if (flag17)
									{
										bool flag18 = op == FilterOperator.GreaterThan || op == FilterOperator.GreaterThanEquals;
										if (flag18)
										{
											this.fromDate = text2;
										}
										else
										{
											bool flag19 = op == FilterOperator.LessThan || op == FilterOperator.LessThanEquals;
											if (flag19)
											{
												this.toDate = text2;
											}
										}
									}
									else
									{
										// Only Equals and StartsWith affect name columns. A
										// parentname equality becomes a STARTSWITH match on the
										// value with ":" appended, so 'A' becomes "A:". A
										// parentname StartsWith stores the value but leaves
										// nameMatchType unchanged.
										bool flag20 = StringHelper.O(text, "name") || StringHelper.O(text, "fullname") || StringHelper.O(text, "parentname") || StringHelper.O(text, "Initial");
										if (flag20)
										{
											bool flag21 = op == FilterOperator.Equals || op == FilterOperator.StartsWith;
											if (flag21)
											{
												bool flag22 = StringHelper.O(text, "parentname");
												if (flag22)
												{
													bool flag23 = op == FilterOperator.Equals;
													if (flag23)
													{
														this.nameMatchType = "STARTSWITH";
														bool flag24 = !text2.EndsWith(":");
														if (flag24)
														{
															text2 += ":";
														}
													}
												}
												else
												{
													bool flag25 = op == FilterOperator.Equals;
													if (flag25)
													{
														this.nameMatchType = "EXACT";
													}
													else
													{
														bool flag26 = op == FilterOperator.StartsWith;
														if (flag26)
														{
															// The match kind comes from the % markers in the
															// value, so "%abc" gives ENDSWITH.
															this.nameMatchType = this.GetMatchType(text2);
															text2 = this.StripWildcards(text2);
														}
													}
												}
												this.nameFilter = text2;
											}
										}
										else
										{
											// Follows the same EXACT and wildcard rules as the
											// name columns, but without a parent case.
											bool flag27 = (StringHelper.O(text, "referencenumber") || StringHelper.O(text, "refnumber")) && (op == FilterOperator.Equals || op == FilterOperator.StartsWith);
											if (flag27)
											{
												bool flag28 = op == FilterOperator.Equals;
												if (flag28)
												{
													this.refNumberMatchType = "EXACT";
												}
												else
												{
													bool flag29 = op == FilterOperator.StartsWith;
													if (flag29)
													{
														this.refNumberMatchType = this.GetMatchType(text2);
														text2 = this.StripWildcards(text2);
													}
												}
												this.refNumberFilter = text2;
											}
											else
											{
												// Equality fills balanceExact, and range operators
												// fill balanceFrom or balanceTo. Strict and
												// non-strict comparisons store the same value.
												bool flag30 = StringHelper.O(text, "balance");
												if (flag30)
												{
													bool flag31 = op == FilterOperator.Equals;
													if (flag31)
													{
														this.balanceExact = text2;
													}
													else
													{
														bool flag32 = op == FilterOperator.GreaterThan || op == FilterOperator.GreaterThanEquals;
														if (flag32)
														{
															this.balanceFrom = text2;
														}
														else
														{
															bool flag33 = op == FilterOperator.LessThan || op == FilterOperator.LessThanEquals;
															if (flag33)
															{
																this.balanceTo = text2;
															}
														}
													}
												}
												else
												{
													// Value and type are computed by parallel helpers
													// from the same inputs, so the two fields always
													// describe the same condition.
													bool flag34 = (StringHelper.O(text, "entity") || StringHelper.O(text, "entityid")) && (op == FilterOperator.Equals || op == FilterOperator.StartsWith);
													if (flag34)
													{
														this.entityFilter = this.GetFilterValue(text, text2, "entity", "entityid", op);
														this.entityFilterType = this.GetFilterType(text, text2, "entity", "entityid", op);
													}
													else
													{
														bool flag35 = (StringHelper.O(text, "item") || StringHelper.O(text, "itemid")) && (op == FilterOperator.Equals || op == FilterOperator.StartsWith);
														if (flag35)
														{
															this.itemFilter = this.GetFilterValue(text, text2, "item", "itemid", op);
															this.itemFilterType = this.GetFilterType(text, text2, "item", "itemid", op);
														}
														else
														{
															bool flag36 = (StringHelper.O(text, "account") || StringHelper.O(text, "accountid")) && (op == FilterOperator.Equals || op == FilterOperator.StartsWith);
															if (flag36)
															{
																this.accountFilter = this.GetFilterValue(text, text2, "account", "accountid", op);
																this.accountFilterType = this.GetFilterType(text, text2, "account", "accountid", op);
															}
															else
															{
																bool flag37 = (StringHelper.O(text, "class") || StringHelper.O(text, "classid")) && (op == FilterOperator.Equals || op == FilterOperator.StartsWith);
																if (flag37)
																{
																	this.classFilter = this.GetFilterValue(text, text2, "class", "classid", op);
																	this.classFilterType = this.GetFilterType(text, text2, "class", "classid", op);
																}
																else
																{
																	// "1" and the true forms give PAID, and "0" and the
																	// false forms give UNPAID. Any other value leaves
																	// paidStatus as it was, "ALL" by default.
																	bool flag38 = StringHelper.O(text, "PaidStatus") && op == FilterOperator.Equals;
																	if (flag38)
																	{
																		bool flag39 = text2.Equals("1") || StringHelper2.sC(text2, "true") || StringHelper2.sC(text2, "t");
																		if (flag39)
																		{
																			this.paidStatus = "PAID";
																		}
																		else
																		{
																			bool flag40 = text2.Equals("0") || StringHelper2.sC(text2, "false") || StringHelper2.sC(text2, "f");
																			if (flag40)
																			{
																				this.paidStatus = "UNPAID";
																			}
																		}
																	}
																	else
																	{
																		// Follows the same value rules as PaidStatus, giving
																		// ACTIVE or INACTIVE, with "ALL" as the default.
																		bool flag41 = StringHelper.O(text, "ActiveStatus") && op == FilterOperator.Equals;
																		if (flag41)
																		{
																			bool flag42 = text2.Equals("1") || StringHelper2.sC(text2, "true") || StringHelper2.sC(text2, "t");
																			if (flag42)
																			{
																				this.activeStatus = "ACTIVE";
																			}
																			else
																			{
																				bool flag43 = text2.Equals("0") || StringHelper2.sC(text2, "false") || StringHelper2.sC(text2, "f");
																				if (flag43)
																				{
																					this.activeStatus = "INACTIVE";
																				}
																			}
																		}
																		else
																		{
																			bool flag44 = (StringHelper.O(text, "TxnDelType") || StringHelper.O(text, "ListDelType")) && op == FilterOperator.Equals;
																			if (flag44)
																			{
																				// Each matching equality is appended,
																				// comma-separated, so ANDed conditions build a list.
																				this.txnDeleteTypes.wX((this.txnDeleteTypes.B() > 0) ? ("," + text2) : text2);
																			}
																			else
																			{
																				bool flag45 = StringHelper.O(text, "Type") && op == FilterOperator.Equals;
																				if (flag45)
																				{
																					// For example, Type='Bill' AND Type='Check' leaves
																					// txnTypes as "Bill,Check".
																					this.txnTypes.wX((this.txnTypes.B() > 0) ? ("," + text2) : text2);
																				}
																				else
																				{
																					bool flag46 = StringHelper.O(text, "DetailLevel") && op == FilterOperator.Equals;
																					if (flag46)
																					{
																						// The last DetailLevel equality met wins.
																						this.detailLevel = text2;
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
						}
					}
				}
			}
		}

		/// <summary>
		/// Both a leading and a trailing % give CONTAINS. A leading % alone gives ENDSWITH and a
		/// trailing % alone gives STARTSWITH; no marker gives EXACT.
		/// </summary>
		private string GetMatchType(string value)
		{
			string result = "EXACT";
			bool flag = value.StartsWith("%") && value.EndsWith("%");
			if (flag)
			{
				result = "CONTAINS";
			}
			else
			{
				bool flag2 = value.StartsWith("%");
				if (flag2)
				{
					result = "ENDSWITH";
				}
				else
				{
					bool flag3 = value.EndsWith("%");
					if (flag3)
					{
						result = "STARTSWITH";
					}
					else
					{
						result = "EXACT";
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Tests the same three cases in the same order as GetMatchType and trims the matched ends
		/// through StringHelper.g. The two methods must stay in step.
		/// </summary>
		private string StripWildcards(string value)
		{
			string result;
			bool flag = value.StartsWith("%") && value.EndsWith("%");
			if (flag)
			{
				value = StringHelper.g(value, 1, value.Length - 1);
			}
			else
			{
				bool flag2 = value.StartsWith("%");
				if (flag2)
				{
					value = StringHelper.g(value, 1);
				}
				else
				{
					bool flag3 = value.EndsWith("%");
					if (flag3)
					{
						value = StringHelper.g(value, 0, value.Length - 1);
					}
				}
			}
			result = value;
			return result;
		}

		/// <summary>
		/// A name equality returns the value unchanged. A name StartsWith ending in ":%" is cut by
		/// two characters, so "Parts:%" gives "Parts". An id equality returns the value, and any
		/// other combination returns "".
		/// </summary>
		private string GetFilterValue(string column, string value, string nameColumn, string idColumn, FilterOperator op)
		{
			string result = "";
			bool flag = StringHelper.O(column, nameColumn) && op == FilterOperator.Equals;
			if (flag)
			{
				result = value;
			}
			else
			{
				bool flag2 = StringHelper.O(column, nameColumn) && op == FilterOperator.StartsWith && value.EndsWith(":%");
				if (flag2)
				{
					result = StringHelper.g(value, 0, value.Length - 2);
				}
				else
				{
					bool flag3 = StringHelper.O(column, idColumn) && op == FilterOperator.Equals;
					if (flag3)
					{
						result = value;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Mirrors GetFilterValue case by case, giving "Name", "NameWithChildren", "ID" or "". A
		/// change to one of these methods needs the same change in the other.
		/// </summary>
		private string GetFilterType(string column, string value, string nameColumn, string idColumn, FilterOperator op)
		{
			string result = "";
			bool flag = StringHelper.O(column, nameColumn) && op == FilterOperator.Equals;
			if (flag)
			{
				result = "Name";
			}
			else
			{
				bool flag2 = StringHelper.O(column, nameColumn) && op == FilterOperator.StartsWith && value.EndsWith(":%");
				if (flag2)
				{
					result = "NameWithChildren";
				}
				else
				{
					bool flag3 = StringHelper.O(column, idColumn) && op == FilterOperator.Equals;
					if (flag3)
					{
						result = "ID";
					}
				}
			}
			return result;
		}

		private ColumnInfo FindColumn(string name)
		{
			// A "#..." suffix is removed before lookup, but only when "#" is not the first
			// character.
			bool flag = name.IndexOf('#') > 0;
			if (flag)
			{
				name = StringHelper.g(name, 0, name.IndexOf('#'));
			}
			return ColumnFormatter.jk(name, this.metadata);
		}

		/// <summary>
		/// The text comes from the column named sourceName, and nothing is written when
		/// StringHelper2.No flags it. The JSON branch walks entries 1 to count. It writes a name
		/// when one is present and always writes a value, empty if missing. The XML branch writes a
		/// value only after a non-empty name. Any XML read failure becomes a bad-request error.
		/// </summary>
		private void WriteNameValuePairs(IStringStore store, QueryNode node, string sourceName, string elementName, string nameKey, string valueKey, string format)
		{
			string text = ColumnFormatter.jH(node.Lw(), sourceName);
			bool flag = StringHelper2.No(text);
			if (!flag)
			{
				bool flag2 = StringHelper.O(format, "JSON");
				if (flag2)
				{
					JsonNavigator json = new JsonNavigator();
					json.u(text);
					json.O("/json/");
					int num = json.s();
					for (int i = 1; i < num + 1; i++)
					{
						json.O("/json/[" + i + "]");
						string text2 = json.K();
						bool flag3 = !StringHelper2.No(text2);
						if (flag3)
						{
							store.QT(nameKey + "#", this.TrimQuotes(StringHelper2.hW(text2)));
						}
						string text3 = json.W();
						bool flag4 = StringHelper2.No(text3);
						if (flag4)
						{
							store.QT(valueKey + "#", "");
						}
						else
						{
							store.QT(valueKey + "#", this.TrimQuotes(StringHelper2.hW(text3)));
						}
					}
				}
				else
				{
					ResponseReader reader = new ResponseReader();
					// Wrapping the fragment in an Item element lets several sibling entries be
					// read as one document, at paths such as "/Item/CustomField[1]/Name".
					reader.yZ("<Item>" + text + "</Item>");
					reader.yb("/");
					int num = reader.f();
					try
					{
						for (int i = 1; i < num + 1; i++)
						{
							reader.yb(string.Concat(new object[]
							{
								"/Item/",
								elementName,
								"[",
								i,
								"]/Name"
							}));
							string str = reader.h();
							bool flag5 = !StringHelper2.No(str);
							if (flag5)
							{
								store.QT(nameKey + "#", StringHelper2.hh(str));
								reader.yb(string.Concat(new object[]
								{
									"/Item/",
									elementName,
									"[",
									i,
									"]/Value"
								}));
								string str2 = reader.h();
								bool flag6 = StringHelper2.No(str2);
								if (flag6)
								{
									store.QT(valueKey + "#", "");
								}
								else
                                {
                                    store.QT(valueKey + "#", StringHelper2.hh(str2));

                                }
							}
						}
					}
					catch (Exception)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "The custom fields have an invalid format.", new object[0]);
					}
				}
			}
		}

		/// <summary>
		/// Removes one pair of quotes only when the text both starts and ends with a double quote,
		/// so "\"abc\"" gives abc.
		/// </summary>
		private string TrimQuotes(string text)
		{
			bool flag = !StringHelper2.No(text) && text.IndexOf('"') == 0 && text.LastIndexOf('"') == text.Length - 1;
			if (flag)
			{
				text = StringHelper.g(text, 1, text.Length - 1);
			}
			return text;
		}

		/// <summary>
		/// Pairs includeColumns, targetFieldNames and sourceFieldNames by position, with one table
		/// per pair. Each table lists the metadata columns flagged IsArray. When the element-name
		/// and tag lists differ in length, no tables are built and "deleteabsentlines" is written
		/// as "". A table is added to lineItems even when its input column is empty.
		/// </summary>
		private void WriteLineItems(QueryNode node, IStringStore store)
		{
			bool flag = StringHelper2.No(this.includeColumns) || StringHelper2.No(this.targetFieldNames);
			if (!flag)
			{
				string text = "";
				string[] array = StringHelper2.KQ(this.includeColumns, ",");
				string[] array2 = StringHelper2.KQ(this.targetFieldNames, ",");
				string[] array3 = StringHelper2.KQ(this.sourceFieldNames, ",");
				bool flag2 = array.Length >= 1 && array.Length == array2.Length;
				if (flag2)
				{
					for (int i = 0; i < array2.Length; i++)
					{
						TableBuffer table = new TableBuffer();
						table.ElementName = array2[i];
						table.TagName = array[i];
						table.Description = array3[i];
						for (int j = 0; j < this.metadata.g(); j++)
						{
							ColumnInfo columnInfo = this.metadata.O(j);
							string str = columnInfo.f();
							bool flag3 = StringHelper2.sT(columnInfo.CX("IsArray"), false);
							if (flag3)
							{
								table.Columns.l(str.ToLower(), str);
							}
						}
						string text2 = ColumnFormatter.jH(node.Lw(), table.TagName);
						bool flag4 = StringHelper2.No(text2);
						if (!flag4)
						{
							// Only tables that had input are named in "deleteabsentlines", each
							// followed by a comma, for example "Lines,Expenses,".
							text = string.Concat(new object[]
							{
								text,
								table.ElementName,
								","
							});
							this.WriteLineItemRows(store, table.ElementName, table.TagName, text2, table.Description);
							store.bS(table.TagName);
						}
						this.lineItems.Add(table);
					}
				}
				store.QT("deleteabsentlines", text);
			}
		}

		/// <summary>
		/// Reads the rows under "/elementName/Row[i]" and writes each child through XU at
		/// zero-based row index i - 1. When GetBehaviorName gives a column, each row also gets
		/// "UPDATE" if it contained the key column, or "ADD" if it did not. Input containing
		/// "#TEMP" is first replaced by query results. Any failure is reported as a bad request
		/// naming the tag.
		/// </summary>
		private void WriteLineItemRows(IStringStore store, string elementName, string tagName, string input, string keyColumn)
		{
			ResponseReader reader = new ResponseReader();
			bool flag = this.preserveWhitespace;
			if (flag)
			{
				reader.yF("PreserveWhitespace=true");
			}
			bool flag2 = StringHelper2.z(input, "#TEMP", true);
			if (flag2)
			{
				input = this.ResolveTempTable(elementName, input);
			}
			reader.yZ(input);
			keyColumn = keyColumn.ToLower();
			string behaviorColumn = QbRequestBase2.GetBehaviorName(keyColumn);
			try
			{
				string text = "/" + elementName;
				reader.yb(text);
				int num = reader.f() + 1;
				for (int i = 1; i < num; i++)
				{
					reader.yb(string.Concat(new object[]
					{
						text,
						"/Row[",
						i,
						"]"
					}));
					int num2 = reader.f() + 1;
					bool flag3 = false;
					for (int j = 1; j < num2; j++)
					{
						reader.yb(string.Concat(new object[]
						{
							text,
							"/Row[",
							i,
							"]/[",
							j,
							"]"
						}));
						store.XU(reader.n(), StringHelper2.hh(reader.h()), i - 1);
						bool flag4 = reader.n().ToLower().Equals(keyColumn);
						if (flag4)
						{
							flag3 = true;
						}
					}
					bool flag5 = !behaviorColumn.Equals("");
					if (flag5)
					{
						bool flag6 = flag3;
						if (flag6)
						{
							store.XU(behaviorColumn, "UPDATE", i - 1);
						}
						else
						{
							store.XU(behaviorColumn, "ADD", i - 1);
						}
					}
				}
			}
			catch (Exception)
			{
				throw QueryErrorFactory.CreateBadRequest("500", "The input for {0} could not be parsed.", new object[]
				{
					tagName
				});
			}
		}

		/// <summary>
		/// Runs the query through ResponseFetcher.x on the session and turns each returned store
		/// into a Row[i] element, with one child per key. Failures are wrapped in
		/// ProcessingException.
		/// </summary>
		private string ResolveTempTable(string elementName, string query)
		{
			XmlDocumentBuilder builder = new XmlDocumentBuilder();
			builder.g(false);
			try
			{
				IStringStore[] array = ResponseFetcher.x(this.Session.ro(), query, query, "", true, true);
				for (int i = 0; i < array.Length; i++)
				{
					IStringStore row = array[i];
					foreach (string text in row.FC())
					{
						builder.J("/" + elementName + "/Row[" + i + "]/" + text, row.br(text));
					}
				}
			}
			catch (Exception ex)
			{
				throw new ProcessingException(ex);
			}
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Maps a metadata type code to a property type name. Any code not listed falls back to
		/// "string".
		/// </summary>
		private static string GetPropertyTypeName(int typeCode)
		{
			string result;
			if (typeCode == 8)
			{
				result = "double";
			}
			else if (typeCode == 7)
			{
				result = "decimal";
			}
			else if (typeCode == 3)
			{
				result = "boolean";
			}
			else if (typeCode == 17)
			{
				result = "time";
			}
			else if (typeCode == 5)
			{
				result = "date";
			}
			else if (typeCode == 6)
			{
				result = "datetime";
			}
			else if (typeCode == 11)
			{
				result = "integer";
			}
			else if (typeCode == 12)
			{
				result = "long";
			}
			else
			{
				result = "string";
			}
			return result;
		}

		public QueryRequestBuilder()
		{
		}

		/// <summary>
		/// Stays null until SetMetadata is called, and most build steps need it set.
		/// </summary>
		private ResultColumns metadata = null;

		private string requestFields = "";

		private string columnSelection = "";

		private string entityPrefix = "";

		private double requestVersion = 8.0;

		/// <summary>
		/// Remains NoReturns unless DetermineCountMode finds a count column.
		/// </summary>
		private CountMode countMode = CountMode.NoReturns;

		private bool aggregatesEnabled = false;

		private string responseFormat = "";

		private string includeColumns = "";

		private string targetFieldNames = "";

		private string sourceFieldNames = "";

		private bool preserveWhitespace = false;

		private LineItemList lineItems = new LineItemList();

		private string prefixColumns = "";

		private string entityId = "";

		private bool entityIdSet = false;

		private string modifiedFrom = "";

		private string modifiedTo = "";

		private string fromDate = "";

		private string toDate = "";

		private string nameMatchType = "";

		private string refNumberMatchType = "";

		private string balanceExact = "";

		private string balanceFrom = "";

		private string balanceTo = "";

		/// <summary>
		/// Stays "ALL" unless a PaidStatus equality with a recognised value is extracted.
		/// </summary>
		private string paidStatus = "ALL";

		private string activeStatus = "ALL";

		private string detailLevel = "";

		/// <summary>
		/// Appended to by ApplyCriterion on each matching condition. This class does not reset it
		/// between calls.
		/// </summary>
		private QbXmlBuffer txnDeleteTypes = new QbXmlBuffer();

		private QbXmlBuffer txnTypes = new QbXmlBuffer();

	}
}
