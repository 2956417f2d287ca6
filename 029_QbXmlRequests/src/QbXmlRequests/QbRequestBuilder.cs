/*
 * Prepares request values for an entity operation and turns result rows back into output records.
 * Initialize must run first: it stores the context, connection settings and message that the other
 * methods read or write, and it rejects a missing entity name or a LineItem request without a line
 * key. SetIdAndLineKey, AddChildTables with AddChildRows, AddLineBehaviors, AddCustomFieldList and
 * AddTxnDateFilters write ids, child-table rows, per-line behaviors, custom fields and date bounds
 * into the message. BuildResultRows, AddRowFields, GetNextPageToken and ApplyRenamedOutputs walk
 * Records and pass values to Context.EJ, calling Context.MK after each record's values.
 * ChildTables, filled by AddChildTables, decides which columns BuildResultRows folds into nested
 * table XML.
 */
using System;
using System.Globalization;

namespace QbXmlRequests
{
	internal class QbRequestBuilder
	{
		/// <summary>
		/// Holds one child table's settings and the XML buffers built for it while BuildResultRows
		/// walks a record.
		/// </summary>
		protected internal sealed class ChildTableInfo
		{
			/// <summary>
			/// Used both as the XPath root in AddChildRows and as the wrapping element name in
			/// BuildResultRows.
			/// </summary>
			public string TableName = "";

			/// <summary>
			/// Name of the input that carries this table's XML, and the output column that receives
			/// the rebuilt table XML.
			/// </summary>
			public string AggregateColumn = "";

			/// <summary>
			/// Maps each lower-cased column name whose "islist" attribute is "true" to its original
			/// spelling; BuildResultRows uses the original spelling as the element name.
			/// </summary>
			public ListReference ColumnNames = new ListReference();

			/// <summary>
			/// Collects the elements of the row currently being built; it is appended to TableXml
			/// and then j(0) is called on it before the next line index.
			/// </summary>
			public InfoBuilder RowXml = new InfoBuilder(512);

			/// <summary>
			/// Collects the wrapped &lt;Row&gt; blocks of one record; it is written out and j(0) is
			/// called on it after each record.
			/// </summary>
			public InfoBuilder TableXml = new InfoBuilder(512);

			public string LineKeyName = "";

			public ChildTableInfo()
			{
			}
		}

		/// <summary>
		/// ResponseRow entries read by every output method; nothing in this class adds to it.
		/// </summary>
		protected internal ResultList Records = new ResultList();

		/// <summary>
		/// ChildTableInfo entries added by AddChildTables; BuildResultRows finds none unless
		/// AddChildTables ran first.
		/// </summary>
		protected internal ResultList ChildTables = new ResultList();

		protected internal RequestContext Context = null;

		protected internal ResponseData Message = null;

		protected internal ConnectionSettings Connection = null;

		protected internal string EntityName = "";

		protected internal string ObjectType = "";

		/// <summary>
		/// Second part of a "|"-joined id set by SetIdAndLineKey; an empty value turns off line
		/// filtering in GetNextPageToken and AddRowFields.
		/// </summary>
		protected internal string FilterValue = "";

		protected internal string LineKey = "";

		private DateConverter dateConverter = new DateConverter();

		protected internal static ListReference NameIndex = new ListReference();

		protected internal static LineKeyCache KeyCache = new LineKeyCache();

		/// <summary>
		/// The order is needed: Connection and Message must be set before the entity-name check,
		/// because the later methods use them without checking for null.
		/// </summary>
		protected internal void Initialize(RequestContext context)
		{
			this.Context = context;
			this.Connection = (ConnectionSettings)context.TC("connection");
			this.Message = context.MB();
			// The message is prepared from MO() and connection parameters before any
			// field-specific value is added.
			FlagHelper.Dg(context.MO(), this.Message, false);
			ConnectionSettingsBuilder.ApplyConnectionParameters(context, this.Message);
			this.EntityName = context.TF("entityname");
			bool flag = FlagHelper.rW(this.EntityName);
			if (flag)
			{
				throw ErrorFactory.b("500", "The name of the entity must be specified to perform a delete.", new object[0]);
			}
			this.ObjectType = context.TF("objecttype");
			this.LineKey = context.TF("linekey");
			// A missing line key is only an error when the object type is exactly "LineItem"
			// (case-sensitive); other types may leave LineKey unset.
			flag = (FlagHelper.rW(this.LineKey) && this.ObjectType.Equals("LineItem"));
			if (flag)
			{
				throw ErrorFactory.b("500", "The line key must be specified if the object type is LineItem.", new object[0]);
			}
		}

		/// <summary>
		/// Returns 8.0 when nothing is left after the leading non-digit characters are handled, and
		/// also passes 8.0 to FlagHelper.O as its fallback.
		/// </summary>
		public static double ParseDecimal(string value)
		{
			double num = 8.0;
			value = value.ToLower();
			// Each pass breaks once the first character is a digit; otherwise the value is passed
			// to StringHelpers.q with 0 and Length-1, and i is decremented so the loop bound is
			// checked again against the new value.
			for (int i = 0; i < value.Length; i++)
			{
				bool flag = value[0] >= '0' && value[0] <= '9';
				if (flag)
				{
					break;
				}
				value = StringHelpers.q(value, 0, value.Length - 1);
				i--;
			}
			bool flag2 = value.Length > 0;
			if (flag2)
			{
				num = FlagHelper.O(value, 8.0, CultureInfo.InvariantCulture);
			}
			return num;
		}

		/// <summary>
		/// Finds the largest count that Tz gives across the PH names of the incoming data, then
		/// writes the behavior once per line. For example, with LineKey "ExpenseLineId", a largest
		/// count of 3 and behavior "UPDATE", it writes expensebehavior#1 to expensebehavior#3.
		/// </summary>
		protected internal void AddLineBehaviors(RequestContext context, string behavior)
		{
			ResponseData data = context.MO();
			string[] array = data.PH();
			int num = 0;
			for (int i = 0; i < array.Length; i++)
			{
				bool flag = data.Tz(array[i]) > num;
				if (flag)
				{
					num = data.Tz(array[i]);
				}
			}
			string text = "item_behavior";
			// The comparisons are case-insensitive because LineKey is lower-cased. An unmatched
			// key keeps "item_behavior", while GetBehaviorName returns "" for the same case.
			// "contactid" is matched here but not in GetBehaviorName.
			bool flag2 = this.LineKey.ToLower().Equals("itemlineid") || this.LineKey.ToLower().Equals("lineitemid");
			if (flag2)
			{
				text = "item_behavior";
			}
			else
			{
				flag2 = this.LineKey.ToLower().Equals("expenselineid");
				if (flag2)
				{
					text = "expensebehavior";
				}
				else
				{
					flag2 = this.LineKey.ToLower().Equals("appliedtorefid");
					if (flag2)
					{
						text = "appliedto_behavior";
					}
					else
					{
						flag2 = this.LineKey.ToLower().Equals("earningsid");
						if (flag2)
						{
							text = "earningsbehavior";
						}
						else
						{
							flag2 = this.LineKey.ToLower().Equals("lineid");
							if (flag2)
							{
								text = "linebehavior";
							}
							else
							{
								flag2 = this.LineKey.ToLower().Equals("shiptoname");
								if (flag2)
								{
									text = "shiptobehavior";
								}
								else
								{
									flag2 = this.LineKey.ToLower().Equals("noteid");
									if (flag2)
									{
										text = "notebehavior";
									}
									else
									{
										flag2 = this.LineKey.ToLower().Equals("contactid");
										if (flag2)
										{
											text = "contactbehavior";
										}
									}
								}
							}
						}
					}
				}
			}
			// When no name has a count above zero, num stays 0 and nothing is written.
			for (int j = 0; j < num; j++)
			{
				this.Message.EB(text + "#" + (j + 1), behavior);
			}
		}

		/// <summary>
		/// Maps a line key to the behavior property that AddChildRows sets per row. The match
		/// ignores case, and an unmatched key gives "", which makes AddChildRows skip the
		/// ADD/UPDATE marker.
		/// </summary>
		protected internal string GetBehaviorName(string lineKey)
		{
			string result = "";
			bool flag = lineKey.ToLower().Equals("itemlineid") || lineKey.ToLower().Equals("lineitemid");
			string result2;
			if (flag)
			{
				result2 = "item_behavior";
			}
			else
			{
				flag = lineKey.ToLower().Equals("expenselineid");
				if (flag)
				{
					result2 = "expensebehavior";
				}
				else
				{
					flag = lineKey.ToLower().Equals("appliedtorefid");
					if (flag)
					{
						result2 = "appliedto_behavior";
					}
					else
					{
						flag = lineKey.ToLower().Equals("earningsid");
						if (flag)
						{
							result2 = "earningsbehavior";
						}
						else
						{
							flag = lineKey.ToLower().Equals("lineid");
							if (flag)
							{
								result2 = "linebehavior";
							}
							else
							{
								flag = lineKey.ToLower().Equals("shiptoname");
								if (flag)
								{
									result2 = "shiptobehavior";
								}
								else
								{
									flag = lineKey.ToLower().Equals("noteid");
									if (flag)
									{
										result2 = "notebehavior";
									}
									else
									{
										result2 = "";
									}
								}
							}
						}
					}
				}
			}
			return result2;
		}

		/// <summary>
		/// Splits the id with tl on "|", the same separator GetNextPageToken and AddRowFields use
		/// when they build the composite "id" value. The first part always goes to "id". A second
		/// part becomes FilterValue and is also written under the LineKey name.
		/// </summary>
		protected internal void SetIdAndLineKey(string id)
		{
			string[] array = FlagHelper.tl(id, "|");
			this.Message.EB("id", array[0]);
			bool flag = array.Length > 1;
			if (flag)
			{
				this.FilterValue = array[1];
				this.Message.EB(this.LineKey, this.FilterValue);
			}
		}

		/// <summary>
		/// Column list for a table name; ApplyQueryOutput and AddChildTables both read their
		/// columns through this wrapper.
		/// </summary>
		protected internal static ColumnDescriptor[] GetChildColumns(RequestContext context, string tableName)
		{
			return QueryHelpers.t(context, tableName);
		}

		protected internal static ColumnCollection GetChildDefinition(RequestContext context, string tableName)
		{
			return QueryHelpers.p(context, tableName);
		}

		/// <summary>
		/// Turns a numeric column type code into a type name. For example, 7 gives "decimal", 12
		/// gives "long", and any code not listed gives "string".
		/// </summary>
		public static string MapColumnType(int dataType)
		{
			string result = "string";
			bool flag = dataType == 8;
			string result2;
			if (flag)
			{
				result2 = "double";
			}
			else
			{
				flag = (dataType == 7);
				if (flag)
				{
					result2 = "decimal";
				}
				else
				{
					flag = (dataType == 3);
					if (flag)
					{
						result2 = "boolean";
					}
					else
					{
						flag = (dataType == 17);
						if (flag)
						{
							result2 = "time";
						}
						else
						{
							flag = (dataType == 5);
							if (flag)
							{
								result2 = "date";
							}
							else
							{
								flag = (dataType == 6);
								if (flag)
								{
									result2 = "datetime";
								}
								else
								{
									flag = (dataType == 11);
									if (flag)
									{
										result2 = "integer";
									}
									else
									{
										flag = (dataType == 12);
										if (flag)
										{
											result2 = "long";
										}
										else
										{
											result2 = "string";
										}
									}
								}
							}
						}
					}
				}
			}
			return result2;
		}

		/// <summary>
		/// Writes the columns of the query's table from the incoming data as repeated
		/// property#/propertytype#/propertyvalue# triples, one triple for each value of each
		/// column.
		/// </summary>
		protected internal void ApplyQueryOutput(RequestContext context, IResponseSink sink)
		{
			// Without a "listtype" input, the object type decides: "List" stays "List" and every
			// other type becomes "Txn".
			bool flag = FlagHelper.rW(this.Context.TF("listtype"));
			if (flag)
			{
				bool flag2 = this.ObjectType.Equals("List");
				if (flag2)
				{
					this.Message.EB("objecttype", "List");
				}
				else
				{
					this.Message.EB("objecttype", "Txn");
				}
			}
			else
			{
				this.Message.EB("objecttype", this.Context.TF("listtype"));
			}
			this.Message.EB("objectname", this.EntityName);
			QueryRequest query = (QueryRequest)this.Context.TC("query");
			string text = query.i().U();
			ColumnDescriptor[] array = QbRequestBuilder.GetChildColumns(this.Context, text);
			ResponseData data = context.MO();
			ResultList collections = new ResultList();
			// Names listed under "qbcollections" act as prefixes; a column starting with one gets
			// a 1-based index added after that prefix for each value.
			for (int i = 0; i < data.Tz("qbcollections"); i++)
			{
				collections.Add(data.EW("qbcollections", i));
			}
			// The default one-element array holding "" lets the aggregate loop below run without
			// special-casing a missing "aggregatecolumns" input.
			string[] array2 = new string[]
			{
				""
			};
			bool flag3 = !FlagHelper.rW(context.TF("aggregatecolumns"));
			if (flag3)
			{
				array2 = FlagHelper.tl(context.TF("aggregatecolumns"), ",");
			}
			ColumnDescriptor[] array3 = array;
			for (int j = 0; j < array3.Length; j++)
			{
				ColumnDescriptor column = array3[j];
				string text2 = column.y();
				string text3 = QbRequestBuilder.MapColumnType(column.p());
				// Column names may carry "#", which is removed before the name is used to count
				// and read values.
				text2 = this.ReplaceSuffix(text2, "#", "");
				// The skip test counts values under the name before "#" is removed, while the loop
				// below counts them under the name after removal.
				bool flag4 = data.Tz(column.y()) == 0 || column.Kx();
				if (!flag4)
				{
					for (int k = 0; k < data.Tz(text2); k++)
					{
						string text4 = text2;
						for (int l = 0; l < array2.Length; l++)
						{
							// Once a column matches an aggregate name, its type stays "aggregate"
							// for the rest of its values. For example, "ItemAggregate" is sent as
							// property "ItemRet".
							bool flag5 = array2[l].Equals(text2);
							if (flag5)
							{
								text3 = "aggregate";
								bool flag6 = text2.EndsWith("Aggregate");
								if (flag6)
								{
									text4 = this.ReplaceSuffix(text2, "Aggregate", "Ret");
								}
							}
						}
						for (int m = 0; m < collections.L(); m++)
						{
							string text5 = (string)collections.A(m);
							bool flag7 = text2.StartsWith(text5);
							if (flag7)
							{
								// For example, with collection "Line" and the second value (k =
								// 1), "LineAmount" becomes "Line#2Amount". Only the first matching
								// prefix is used.
								text4 = this.ReplaceSuffix(text2, text5, text5 + "#" + (k + 1));
								break;
							}
						}
						string text6 = data.EW(text2, k);
						this.Message.EB("property#", text4);
						this.Message.EB("propertytype#", text3);
						// Date and datetime values are reformatted through DateConverter; every
						// other type is passed through as read.
						bool flag8 = text3.Equals("date");
						if (flag8)
						{
							this.Message.EB("propertyvalue#", this.FormatDate(text6));
						}
						else
						{
							flag8 = text3.Equals("datetime");
							if (flag8)
							{
								this.Message.EB("propertyvalue#", this.FormatDateTime(text6));
							}
							else
							{
								this.Message.EB("propertyvalue#", text6);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Emits each record once, resolving custom fields, the entity id and renamed columns
		/// before Context.MK is called.
		/// </summary>
		public void ApplyRenamedOutputs()
		{
			string[] array = new string[0];
			bool flag = !FlagHelper.rW(this.Context.TF("renameoutputs"));
			if (flag)
			{
				// Entries are used in pairs: an even position names the value read through TK, and
				// the next position names the output written with EJ.
				array = FlagHelper.tu(this.Context.TF("renameoutputs"), ',');
			}
			// An empty custom-field mode setting falls back to XmlFormat, so WriteCustomFields
			// always gets a format.
			string text = this.Connection.lW(ConnectionSettingsBuilder.CustomFieldMode);
			bool flag2 = FlagHelper.rW(text);
			if (flag2)
			{
				text = ConnectionSettingsBuilder.XmlFormat;
			}
			for (int i = 0; i < this.Records.L(); i++)
			{
				ResponseRow record = (ResponseRow)this.Records.A(i);
				ResponseRow row = ((ResponseAccessor)this.Context.Mn()).y();
				// The record is copied into a fresh row from the accessor, so the lookups below
				// read that row and not the stored record.
				row.L(record.S());
				flag2 = !FlagHelper.rW(row.i("customfield_name", 1));
				if (flag2)
				{
					this.WriteCustomFields(row, "customfield_name", text);
				}
				bool flag3 = this.ObjectType.Equals("List");
				if (flag3)
				{
					string text2 = row.p("listid");
					flag2 = !FlagHelper.rW(text2);
					if (flag2)
					{
						this.Context.EJ("id", text2);
					}
				}
				else
				{
					bool flag4 = this.ObjectType.Equals("Transaction");
					if (flag4)
					{
						string text3 = row.p("txnid");
						flag2 = !FlagHelper.rW(text3);
						if (flag2)
						{
							this.Context.EJ("id", text3);
						}
					}
				}
				for (int j = 0; j < array.Length; j += 2)
				{
					this.Context.EJ(array[j + 1], this.Context.Mn().TK(array[j]));
				}
				this.Context.MK();
			}
		}

		/// <summary>
		/// Writes one output per record. Plain columns are copied directly, and the columns owned
		/// by child tables are gathered, line by line, into one XML value per child table.
		/// </summary>
		public void BuildResultRows()
		{
			// The column names of every child table are merged into one set; these columns are
			// left out of the plain copy below.
			UniqueSet<string> uniqueSet = new UniqueSet<string>();
			int num = this.ChildTables.L();
			for (int i = 0; i < num; i++)
			{
				QbRequestBuilder.ChildTableInfo info = (QbRequestBuilder.ChildTableInfo)this.ChildTables.A(i);
				var enumerator = info.ColumnNames.L();
				while (enumerator.Pv())
				{
					uniqueSet.Add((string)enumerator.PQ());
				}
			}
			for (int i = 0; i < this.Records.L(); i++)
			{
				ResponseRow record = (ResponseRow)this.Records.A(i);
				string text = this.Connection.lW(ConnectionSettingsBuilder.CustomFieldMode);
				bool flag = FlagHelper.rW(text);
				if (flag)
				{
					text = ConnectionSettingsBuilder.XmlFormat;
				}
				ResultList columns = record.A("*");
				// num2 becomes the largest value count of any column in the record; it sets how
				// many child rows this record can produce.
				int num2 = 0;
				int j = 0;
				while (j < columns.L())
				{
					bool flag2 = record.m((string)columns.q(j)) > num2;
					if (flag2)
					{
						num2 = record.m((string)columns.q(j));
					}
					j++;
				}
				int num3 = columns.L();
				int k = 0;
				while (k < num3)
				{
					string text2 = (string)columns.q(k);
					bool flag3 = uniqueSet.Contains(text2);
					if (!flag3)
					{
						bool flag4 = this.ObjectType.Equals("List");
						if (flag4)
						{
							bool flag5 = text2.Equals("listid");
							if (flag5)
							{
								this.Context.EJ("id", record.p(text2));
							}
						}
						else
						{
							bool flag6 = this.ObjectType.Equals("Transaction");
							if (flag6)
							{
								bool flag7 = text2.Equals("txnid");
								if (flag7)
								{
									this.Context.EJ("id", record.p(text2));
								}
							}
						}
						bool flag8 = text2.Equals("customfield_name");
						if (flag8)
						{
							this.WriteCustomFields(record, text2, text);
						}
						else
						{
							// Only the first value of a plain column is written, even when the
							// column has more than one.
							this.Context.EJ(text2, record.i(text2, 1));
						}
					}
					k++;
				}
				int num4 = uniqueSet.f();
				// Line indexes are 1-based. For example, a record whose columns hold at most 2
				// values produces up to two <Row> blocks for each child table.
				for (int l = 1; l <= num2; l++)
				{
					for (int m = 0; m < num4; m++)
					{
						string text3 = uniqueSet.L(m);
						bool flag9 = record.m(text3) >= l;
						if (flag9)
						{
							string text4 = record.i(text3, l);
							bool flag10 = !FlagHelper.rW(text4);
							if (flag10)
							{
								string key = text3;
								// A column is placed in the first child table that lists it, then
								// written under that table's original spelling of the name. Blank
								// values add no element.
								for (int n = 0; n < num; n++)
								{
									QbRequestBuilder.ChildTableInfo info = (QbRequestBuilder.ChildTableInfo)this.ChildTables.A(n);
									bool flag11 = info.ColumnNames.ContainsKey(key);
									if (flag11)
									{
										key = (string)info.ColumnNames.N(key);
										this.AppendElement(info.RowXml, key, text4);
										break;
									}
								}
							}
						}
					}
					// Child tables with no elements at this index get no <Row> block, so row
					// counts can differ between tables.
					for (int num5 = 0; num5 < num; num5++)
					{
						QbRequestBuilder.ChildTableInfo info = (QbRequestBuilder.ChildTableInfo)this.ChildTables.A(num5);
						bool flag12 = info.RowXml.p() > 0;
						if (flag12)
						{
							info.TableXml.MP(string.Concat(new string[]
							{
								"  <Row>\r\n",
								info.RowXml.ToString(),
								"  </Row>\r\n"
							}));
							info.RowXml.j(0);
						}
					}
				}
				for (int num6 = 0; num6 < num; num6++)
				{
					QbRequestBuilder.ChildTableInfo info = (QbRequestBuilder.ChildTableInfo)this.ChildTables.A(num6);
					// A table with no rows for this record writes nothing to its aggregate column.
					bool flag13 = info.TableXml.p() > 0;
					if (flag13)
					{
						this.Context.EJ(info.AggregateColumn, string.Concat(new string[]
						{
							"<",
							info.TableName,
							">\r\n",
							info.TableXml.ToString(),
							"</",
							info.TableName,
							">"
						}));
						info.TableXml.j(0);
					}
				}
				this.Context.MK();
			}
		}

		/// <summary>
		/// Emits the records that pass the line filter with a composite "id|linekey" value. It
		/// returns the "rows@next" value when no matching record carries an id, and returns "" once
		/// any matching record does.
		/// </summary>
		public string GetNextPageToken(string lineKeyColumn, bool lastOnly)
		{
			string text = this.Connection.lW(ConnectionSettingsBuilder.CustomFieldMode);
			bool flag = FlagHelper.rW(text);
			if (flag)
			{
				text = ConnectionSettingsBuilder.XmlFormat;
			}
			string result = "";
			bool flag2 = false;
			int num = 0;
			// With lastOnly set, only the final record is checked; with no records, the loop does
			// not run and "" is returned.
			bool flag3 = lastOnly && this.Records.L() > 0;
			if (flag3)
			{
				num = this.Records.L() - 1;
			}
			for (int i = num; i < this.Records.L(); i++)
			{
				ResponseRow record = (ResponseRow)this.Records.A(i);
				bool flag4 = this.FilterValue.Equals("") || record.p(lineKeyColumn).Equals(this.FilterValue);
				if (flag4)
				{
					ResponseRow row = ((ResponseAccessor)this.Context.Mn()).y();
					row.L(record.S());
					string text2 = "";
					// The id column is chosen in this order: "id", then "txnid", then "listid". If
					// all three are blank, the name stays "".
					bool flag5 = FlagHelper.rW(row.p("id"));
					if (flag5)
					{
						bool flag6 = FlagHelper.rW(row.p("txnid"));
						if (flag6)
						{
							bool flag7 = FlagHelper.rW(row.p("listid"));
							if (!flag7)
							{
								text2 = "listid";
							}
						}
						else
						{
							text2 = "txnid";
						}
					}
					else
					{
						text2 = "id";
					}
					// For example, with prefix "BillPayment", txnid "12" and line key value "3",
					// this writes BillPaymentid = "12" and id = "12|3".
					bool flag8 = !FlagHelper.rW(text2) && !FlagHelper.rW(lineKeyColumn) && !FlagHelper.rW(row.p(lineKeyColumn));
					if (flag8)
					{
						string str = this.GetEntityPrefix();
						this.Context.EJ(str + "id", row.p(text2));
						this.Context.EJ("id", row.p(text2) + "|" + row.p(lineKeyColumn));
					}
					flag5 = !FlagHelper.rW(row.i("customfield_name", 1));
					if (flag5)
					{
						// Custom fields here are read from the stored record, not from the copied
						// row.
						this.WriteCustomFields(record, "customfield_name", text);
					}
					// Only records with an id value cause Context.MK to be called. Records without
					// one can supply the paging value, but only until the first record with an id
					// clears it and sets flag2.
					flag5 = !FlagHelper.rW(row.p(text2));
					if (flag5)
					{
						this.Context.MK();
						result = "";
						flag2 = true;
					}
					else
					{
						flag5 = !flag2;
						if (flag5)
						{
							result = row.p("rows@next");
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Emits one record per line of the line-key column. Header values are repeated on each
		/// line, and multi-valued columns give their value for that line.
		/// </summary>
		public void AddRowFields(string lineKeyColumn)
		{
			for (int i = 0; i < this.Records.L(); i++)
			{
				ResponseRow record = (ResponseRow)this.Records.A(i);
				ResultList columns = record.A("*");
				// Line indexes run from 1 to the count of the line-key column, so a record with no
				// line-key values emits nothing.
				for (int j = 1; j <= record.m(lineKeyColumn); j++)
				{
					// With an empty FilterValue every line is emitted; otherwise only the line
					// whose key equals it exactly.
					bool flag = this.FilterValue.Equals("") || record.i(lineKeyColumn, j).Equals(this.FilterValue);
					if (flag)
					{
						for (int k = 0; k < columns.L(); k++)
						{
							string text = (string)columns.q(k);
							// Each id column yields both the prefixed id and the composite
							// "id|linekey" value; a record holding more than one of these columns
							// writes "id" once per column.
							bool flag2 = text.Equals("id") || text.Equals("txnid") || text.Equals("listid");
							if (flag2)
							{
								string str = this.GetEntityPrefix();
								this.Context.EJ(str + "id", record.p(text));
								this.Context.EJ("id", record.p(text) + "|" + record.i(lineKeyColumn, j));
							}
							else
							{
								// A column with a single value is treated as a header field and
								// repeated on every line.
								bool flag3 = record.m(text) == 1;
								if (flag3)
								{
									this.Context.EJ(text, record.p(text));
								}
								else
								{
									this.Context.EJ(text, record.i(text, j));
								}
							}
						}
						this.Context.MK();
					}
				}
			}
		}

		/// <summary>
		/// Appends one indented element with a line break. Only the value goes through
		/// FlagHelper.aH; the element name is written as given.
		/// </summary>
		private void AppendElement(InfoBuilder builder, string name, string value)
		{
			InfoBuilder target = builder;
			string[] array = new string[7];
			array[0] = "    <";
			array[1] = name;
			array[2] = ">";
			array[3] = FlagHelper.aH(value);
			array[4] = "</";
			array[5] = name;
			array[6] = ">\r\n";
			target.MP(string.Concat(array));
		}

		/// <summary>
		/// Start and end dates are written in yyyy-MM-dd form. A missing input leaves its bound
		/// unset.
		/// </summary>
		public void AddTxnDateFilters(ResponseData data)
		{
			bool flag = FlagHelper.rW(this.Context.TF("startdate"));
			if (!flag)
			{
				data.EB("starttxndate", DateConverter.j(this.Context.TF("startdate")).bb("yyyy-MM-dd"));
			}
			flag = FlagHelper.rW(this.Context.TF("enddate"));
			if (!flag)
			{
				data.EB("endtxndate", DateConverter.j(this.Context.TF("enddate")).bb("yyyy-MM-dd"));
			}
		}

		/// <summary>
		/// Registers one ChildTableInfo per listed child table and turns any supplied table XML
		/// into indexed message properties.
		/// </summary>
		public void AddChildTables(IResponseSink sink)
		{
			bool flag = !FlagHelper.rW(this.Context.TF("aggregatecolumns")) && !FlagHelper.rW(this.Context.TF("childtables"));
			if (flag)
			{
				string text = "";
				string[] array = FlagHelper.tl(this.Context.TF("aggregatecolumns"), ",");
				string[] array2 = FlagHelper.tl(this.Context.TF("childtables"), ",");
				string[] array3 = FlagHelper.tl(this.Context.TF("childlinekeys"), ",");
				// The aggregate-column and child-table lists are paired by position, so they must
				// be the same length. When they differ, no table is registered, but
				// "deleteabsentlines" is still written as "".
				bool flag2 = array.Length >= 1 && array.Length == array2.Length;
				if (flag2)
				{
					for (int i = 0; i < array2.Length; i++)
					{
						QbRequestBuilder.ChildTableInfo info = new QbRequestBuilder.ChildTableInfo();
						info.TableName = array2[i];
						info.AggregateColumn = array[i];
						// childlinekeys is read at the same position as the table, so it is
						// expected to have at least as many entries.
						info.LineKeyName = array3[i];
						ColumnDescriptor[] array4 = QbRequestBuilder.GetChildColumns(this.Context, info.TableName);
						for (int j = 0; j < array4.Length; j++)
						{
							ColumnDescriptor column = array4[j];
							string text2 = column.y();
							string text3 = column.f("islist");
							bool flag3 = !FlagHelper.rW(text3) && text3.Equals("true");
							if (flag3)
							{
								info.ColumnNames.N(text2.ToLower(), text2);
							}
						}
						string text4 = this.Context.TF(info.AggregateColumn);
						bool flag4 = !FlagHelper.rW(text4);
						if (flag4)
						{
							// For example, when inputs are given for tables "A" and "B",
							// "deleteabsentlines" becomes "A,B," with a trailing comma.
							text = text + info.TableName + ",";
							this.AddChildRows(info.TableName, info.AggregateColumn, text4, info.LineKeyName);
							// MI is called on the aggregate input name after its rows have been
							// added as indexed properties.
							this.Message.MI(info.AggregateColumn);
						}
						// Tables are registered even without input XML, because BuildResultRows
						// still needs their column lists for output.
						this.ChildTables.Add(info);
					}
				}
				this.Message.EB("deleteabsentlines", text);
			}
		}

		/// <summary>
		/// Builds the "customfields" output from paired name/value columns with the same 1-based
		/// index, either as a JSON-style object or as concatenated &lt;CustomField&gt; elements.
		/// </summary>
		private void WriteCustomFields(ResponseRow row, string nameColumn, string format)
		{
			InfoBuilder builder = new InfoBuilder();
			for (int i = 1; i <= row.m(nameColumn); i++)
			{
				string text = row.i(nameColumn, i);
				string text2 = row.i("customfield_value", i);
				bool flag = StringHelpers.w(format, "JSON");
				if (flag)
				{
					bool flag2 = i > 1;
					if (flag2)
					{
						builder.MP(", ");
					}
					// The JSON pieces are joined with ", " and wrapped in braces afterwards, for
					// example {a:b, c:d} with aE applied to each name and value.
					builder.MP(string.Format("{0}:{1}", FlagHelper.aE(text), FlagHelper.aE(text2)));
				}
				else
				{
					InfoBuilder target = builder;
					string[] array = new string[5];
					// Only the value goes through FlagHelper.aH; the name is inserted as given.
					array[0] = "<CustomField><Name>";
					array[1] = text;
					array[2] = "</Name><Value>";
					array[3] = FlagHelper.aH(text2);
					array[4] = "</Value></CustomField>";
					target.MP(string.Concat(array));
				}
			}
			bool flag3 = StringHelpers.w(format, "JSON");
			if (flag3)
			{
				this.Context.EJ("customfields", "{" + builder.ToString() + "}");
			}
			else
			{
				this.Context.EJ("customfields", builder.ToString());
			}
		}

		/// <summary>
		/// Reads a list of name/value pairs from one input and writes them into data as repeated
		/// nameProperty# and valueProperty# entries. A blank input adds nothing.
		/// </summary>
		protected internal void AddCustomFieldList(ResponseData data, RequestContext context, string inputName, string elementName, string nameProperty, string valueProperty, string format)
		{
			bool flag = FlagHelper.rW(context.TF(inputName));
			if (!flag)
			{
				string text = context.TF(inputName);
				bool flag2 = StringHelpers.w(format, "JSON");
				if (flag2)
				{
					JsonPathNavigator json = new JsonPathNavigator();
					json.X(text);
					json.e("/json/");
					int i = json.R();
					// JSON items are addressed with a 1-based position under /json/; a blank value
					// is written as "", so every item keeps a value entry.
					for (int j = 1; j < i + 1; j++)
					{
						json.e(string.Concat(new object[]
						{
							"/json/[",
							j,
							"]"
						}));
						string text2 = json.p();
						bool flag3 = !FlagHelper.rW(text2);
						if (flag3)
						{
							// Names and values pass through FlagHelper.ag and then TrimQuotes,
							// which removes a surrounding pair of double quotes.
							data.EB(nameProperty + "#", this.TrimQuotes(FlagHelper.ag(text2)));
						}
						string text3 = json.f();
						bool flag4 = FlagHelper.rW(text3);
						if (flag4)
						{
							data.EB(valueProperty + "#", "");
						}
						else
						{
							data.EB(valueProperty + "#", this.TrimQuotes(FlagHelper.ag(text3)));
						}
					}
				}
				else
				{
					XmlPathNavigator navigator = new XmlPathNavigator();
					// The input is wrapped in <Item> so a list of sibling elements can be read
					// under one root.
					navigator.vm("<Item>" + text + "</Item>");
					navigator.vq("/");
					int num = navigator.X();
					try
					{
						for (int k = 1; k < num + 1; k++)
						{
							navigator.vq(string.Concat(new object[]
							{
								"/Item/",
								elementName,
								"[",
								k,
								"]/Name"
							}));
							string text4 = navigator.j();
							bool flag5 = !FlagHelper.rW(text4);
							if (flag5)
							{
								data.EB(nameProperty + "#", FlagHelper.@as(text4));
							}
							else
							{
								// A pair with a blank name is skipped whole, so name# and value#
								// entries stay aligned.
								continue;
							}
							navigator.vq(string.Concat(new object[]
							{
								"/Item/",
								elementName,
								"[",
								k,
								"]/Value"
							}));
							string text5 = navigator.j();
							bool flag6 = FlagHelper.rW(text5);
							if (flag6)
							{
								data.EB(valueProperty + "#", "");
							}
							else
							{
								data.EB(valueProperty + "#", FlagHelper.@as(text5));
							}
						}
					}
					catch (System.Exception)
					{
						// Any failure while reading the XML form is reported as one 500 error; the
						// JSON branch has no such handler.
						throw ErrorFactory.b("500", "The custom fields have an invalid format.", new object[0]);
					}
				}
			}
		}

		private string TrimQuotes(string value)
		{
			// The first and last characters must both be double quotes; for a value of exactly one
			// quote, both tests point at the same character.
			bool flag = !FlagHelper.rW(value) && value.IndexOf('"') == 0 && value.LastIndexOf('"') == value.Length - 1;
			if (flag)
			{
				value = StringHelpers.q(value, 1, value.Length - 1);
			}
			return value;
		}

		/// <summary>
		/// Copies each row of a child table's XML into the message as properties indexed by row,
		/// and marks each row "UPDATE" when it contains the line-key element and "ADD" when it does
		/// not.
		/// </summary>
		protected internal void AddChildRows(string tableName, string inputName, string xml, string lineKey)
		{
			XmlPathNavigator navigator = new XmlPathNavigator();
			navigator.vm(xml);
			lineKey = lineKey.ToLower();
			string text = this.GetBehaviorName(lineKey);
			try
			{
				string text2 = "/" + tableName;
				navigator.vq(text2);
				// Row positions are 1-based in the path but 0-based in the message, which is why
				// IO gets i - 1.
				int num = navigator.X() + 1;
				for (int i = 1; i < num; i++)
				{
					navigator.vq(string.Concat(new object[]
					{
						text2,
						"/Row[",
						i,
						"]"
					}));
					int num2 = navigator.X() + 1;
					bool flag = false;
					for (int j = 1; j < num2; j++)
					{
						navigator.vq(string.Concat(new object[]
						{
							text2,
							"/Row[",
							i,
							"]/[",
							j,
							"]"
						}));
						this.Message.IO(navigator.h(), FlagHelper.@as(navigator.j()), i - 1);
						// The element-name match ignores case because both sides are lower-cased.
						bool flag2 = navigator.h().ToLower().Equals(lineKey);
						if (flag2)
						{
							flag = true;
						}
					}
					// With no behavior name for this line key, the row values are still written
					// but no ADD/UPDATE marker is added.
					bool flag3 = !text.Equals("");
					if (flag3)
					{
						bool flag4 = flag;
						if (flag4)
						{
							this.Message.IO(text, "UPDATE", i - 1);
						}
						else
						{
							this.Message.IO(text, "ADD", i - 1);
						}
					}
				}
			}
			catch (System.Exception)
			{
				// Every failure is reported as a 500 error naming the input, with {0} filled in
				// with inputName.
				throw ErrorFactory.b("500", "The input for {0} could not be parsed.", new object[]
				{
					inputName
				});
			}
		}

		/// <summary>
		/// Shortens some entity names to the prefix used for the "...id" output column, for example
		/// "CreditCardCharge" becomes "CCCharge". Other names are returned unchanged.
		/// </summary>
		protected internal string GetEntityPrefix()
		{
			string text = this.EntityName;
			bool flag = this.EntityName.Equals("BillPaymentCheck") || this.EntityName.Equals("BillPaymentCreditCard");
			string result;
			if (flag)
			{
				text = "BillPayment";
			}
			else
			{
				flag = this.EntityName.Equals("CreditCardCredit");
				if (flag)
				{
					text = "CCCredit";
				}
				else
				{
					flag = this.EntityName.Equals("CreditCardCharge");
					if (flag)
					{
						text = "CCCharge";
					}
				}
			}
			result = text;
			return result;
		}

		public string ReplaceSuffix(string value, string oldValue, string newValue)
		{
			// An empty oldValue returns the input unchanged without calling FlagHelper.Z.
			bool flag = FlagHelper.rW(oldValue);
			string result;
			if (flag)
			{
				result = value;
			}
			else
			{
				value = FlagHelper.Z(value, oldValue, newValue);
				result = value;
			}
			return result;
		}

		protected internal string FormatDate(string value)
		{
			// The value is parsed through the instance DateConverter and written as yyyy-MM-dd.
			string result = this.dateConverter.b(value).bb("yyyy-MM-dd");
			return result;
		}

		protected internal string FormatDateTime(string value)
		{
			// An empty format string is passed to bb, unlike the fixed date pattern in FormatDate.
			string result = this.dateConverter.b(value).bb("");
			return result;
		}
	}
}
