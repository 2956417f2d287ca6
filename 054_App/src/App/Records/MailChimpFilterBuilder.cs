/*
 * Turns a parsed statement into a MailChimp JSON request body and gathers key-column values from
 * its filter and assignments. BuildJsonBody drives BuildBody. BuildBody first lets ValidateColumns
 * reject read-only or missing required columns and write defaults, then writes each remaining
 * value through WriteValue. WriteValue picks a JSON type code and converts the text through
 * ConvertValue. ScanFilter and LoadMemberUpdates both fill the shared MemberUpdates map, which
 * GetMemberUpdates hands out as the same instance.
 */
using System;
using System.Globalization;

namespace App.Records
{
	/// <summary>
	/// Builds the JSON body of a MailChimp update from a parsed statement and collects the key filters used by it.
	/// </summary>
	internal class MailChimpFilterBuilder : FilterWriterBase
	{
		/// <summary>
		/// Culture name used by ConvertValue when parsing numeric text of column type 8.
		/// </summary>
		private string culture;

		/// <summary>
		/// Column metadata, looked up by name for every posted value, default value and key
		/// parameter.
		/// </summary>
		private ColumnList columns = null;

		/// <summary>
		/// When true, an OR node in the filter ends the scan of that branch instead of raising an
		/// error.
		/// </summary>
		private bool allowOr = false;

		/// <summary>
		/// Key parameters by column name. ScanNode stores lower-cased names, while
		/// LoadMemberUpdates stores the metadata name from H(), so the two fillers do not normalise
		/// keys the same way.
		/// </summary>
		protected internal ParameterMap<string, ColumnParameter> MemberUpdates = new ParameterMap<string, ColumnParameter>();

		public MailChimpFilterBuilder(ColumnList columnList, string cultureName, bool allowOrFilters)
		{
			columns = columnList;
			culture = cultureName;
			allowOr = allowOrFilters;
		}

		/// <summary>
		/// Scans the WHERE part of the statement for key columns.
		/// </summary>
		public string ScanFilter(QueryDefinition query)
		{
			TextAppender text = new TextAppender();
			// Only the filter part is walked, and what it finds lands in MemberUpdates rather than
			// in the returned text.
			ScanNode(query.U().Xu(), text, columns);
			string result = "";
			return result;
		}

		/// <summary>
		/// Builds the JSON body for the values of the statement.
		/// </summary>
		public string BuildJsonBody(QueryDefinition query)
		{
			string body = "";
			try
			{
				// A null statement or a missing values part yields an empty body instead of an
				// exception.
				bool missing = query == null || query.UU() == null || query.UU().jZ() == null;
				if (!missing)
				{
					body = BuildBody(columns, query.UU().jZ(), query.U().U());
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a MailChimpException from validation or conversion, is
				// rethrown as a new MailChimpException built from ErrorFormatter.P of the
				// original.
				throw new MailChimpException("", ErrorFormatter.P(ex));
			}

			return body;
		}

		private void ScanNode(FilterNode node, TextAppender text, ColumnList columnList)
		{
			if (node == null)
			{
				return;
			}

			if (node is CompoundFilter)
			{
				CompoundFilter compound = (CompoundFilter)node;
				// AND, and any operator not listed here, descends into both children. With OR the
				// walk either stops, leaving that subtree's keys unrecorded, or throws, depending
				// on allowOr.
				switch (compound.q())
				{
					case LogicalOperator.And:
						break;
					case LogicalOperator.Or:
						if (allowOr)
						{
							return;
						}

						throw new MailChimpException("MailChimp Exception", "OR is not supported when filtering in the MailChimp API.");
				}

				ScanNode((FilterNode)compound.e(), text, columnList);
				ScanNode((FilterNode)compound.m(), text, columnList);
				return;
			}

			// Negated conditions are never taken as key values.
			if (node is NotFilter)
			{
				return;
			}

			// A node that is neither compound nor NOT must be a comparison, or this cast throws
			// InvalidCastException.
			ComparisonFilter comparison = (ComparisonFilter)node;
			ColumnMeta column;
			FilterExpression value;
			// The column may stand on either side. When both sides are columns, the left one wins
			// and the right one becomes the value.
			if (comparison.W() is ColumnMeta)
			{
				column = (ColumnMeta)comparison.W();
				value = comparison.K();
			}
			else if (comparison.K() is ColumnMeta)
			{
				column = (ColumnMeta)comparison.K();
				value = comparison.W();
			}
			else
			{
				return;
			}

			string name = column.P();
			// Only an equality on a name from GetKeyColumns, with a value passing Xt, is kept. For
			// example, ListId = 'abc' is stored under listid, while ListId > 'abc' or Status = 'x'
			// are ignored.
			if (value.Xt() && comparison.l() == ColumnKind.Equal && GetKeyColumns().ContainsKey(name.ToLower()))
			{
				MemberUpdates.m(name.ToLower(), new ColumnParameter(name, value.XR().l(""), comparison.l(), columns.s(name)));
			}
		}

		private string BuildBody(ColumnList columnList, ResultColumns<ColumnMeta> values, string tableName)
		{
			JsonBuilder json = new JsonBuilder();
			ValidateColumns(json, columnList, values, tableName);

			using (ColumnEnumerator<ColumnMeta> enumerator = values.C())
			{
				while (enumerator.MoveNext())
				{
					ColumnMeta column = enumerator.Current;
					// System columns never reach the body.
					if (column is SystemColumn)
					{
						continue;
					}

					string name = column.P();
					ColumnInfo info = columnList.s(name);
					// includeInPostdata is read with true as the given default, and columns that
					// come out false are not posted.
					bool include = PropertyChecker.Nv(info.BL("other:includeInPostdata"), true);
					if (!include)
					{
						continue;
					}

					string jsonPath = info.BL("other:jsonpath");
					if (PropertyChecker.XE(jsonPath))
					{
						return "";
					}

					FieldValue value = column.Xp().XR();
					string text = value.l("");
					// Values whose text fails the XE check or whose kind is Null are left out of
					// the body.
					if (PropertyChecker.XE(text) || value.P() == ValueKind.Null)
					{
						continue;
					}

					// For ListMemberTags every value is written to the same tags[0] name path with
					// status active, whatever the column's jsonpath.
					if (PropertyChecker.NI(tableName, "ListMemberTags"))
					{
						json.F("/json/tags[0]/name", text, JsonTypeCodes<JsonFieldCategory>.L);
						json.F("/json/tags[0]/status", "active", JsonTypeCodes<JsonFieldCategory>.L);
					}
					else
					{
						WriteValue(text, jsonPath, json, info);
					}
				}
			}

			return json.ToString();
		}

		private void WriteValue(string value, string jsonPath, JsonBuilder json, ColumnInfo info)
		{
			// Precedence: an array column is split into items. Otherwise literal true/false text
			// takes the code GetJsonType gives type 3, then aggregate columns take v, and only
			// then does the column type decide.
			bool aggregate = PropertyChecker.Nv(info.BL("other:aggregate"), false);
			bool array = PropertyChecker.Nv(info.BL("other:array"), false);
			int type;
			if (array)
			{
				WriteArray(value, jsonPath, json);
			}
			else
			{
				if (PropertyChecker.NI(value, "true") || PropertyChecker.NI(value, "false"))
				{
					type = JsonTypeCodes<JsonFieldCategory>.dal;
				}
				else if (aggregate)
				{
					type = JsonTypeCodes<JsonFieldCategory>.v;
				}
				else
				{
					type = GetJsonType(info.Y());
				}

				// The converted text is written rather than the raw value, so date, numeric and
				// boolean columns can throw here.
				json.F("/json/" + jsonPath, ConvertValue(value, info.Y()), type);
			}
		}

		private void ValidateColumns(JsonBuilder json, ColumnList columnList, ResultColumns<ColumnMeta> values, string tableName)
		{
			ItemList<string> readOnly = new ItemList<string>();
			ItemList<string> missing = new ItemList<string>();
			// Every metadata column is checked, not only those in the statement. A column counts
			// as supplied when any statement column name matches it through NI.
			for (int index = 0; index < columnList.P(); index++)
			{
				ColumnInfo info = columnList.i(index);
				string name = info.H();
				bool isReadOnly = info.wt();
				bool insertRequired = PropertyChecker.Nv(info.BL("other:insertRequired"), false);
				if (isReadOnly)
				{
					using (ColumnEnumerator<ColumnMeta> enumerator = values.C())
					{
						while (enumerator.MoveNext())
						{
							if (PropertyChecker.NI(enumerator.Current.P(), name))
							{
								readOnly.Add(name);
								break;
							}
						}
					}
				}
				else if (readOnly.jc() == 0 && insertRequired)
				{
					bool provided = false;
					using (ColumnEnumerator<ColumnMeta> enumerator = values.C())
					{
						while (enumerator.MoveNext())
						{
							if (PropertyChecker.NI(enumerator.Current.P(), name))
							{
								provided = true;
								break;
							}
						}
					}

					if (!provided)
					{
						// A missing required column with a defaultValue and a jsonpath gets the
						// default written. Without a default it is reported as missing. With a
						// default but no jsonpath nothing is written.
						string defaultValue = info.BL("other:defaultValue");
						if (PropertyChecker.XE(defaultValue))
						{
							missing.Add(name);
						}
						else
						{
							string jsonPath = info.BL("other:jsonpath");
							if (!PropertyChecker.XE(jsonPath))
							{
								WriteValue(defaultValue, jsonPath, json, info);
							}
						}
					}
				}
			}

			// Read-only violations are reported before missing columns.
			if (readOnly.jc() > 0)
			{
				TextAppender list = new TextAppender();
				using (ObjectEnumerator<string> enumerator = readOnly.T())
				{
					while (enumerator.MoveNext())
					{
						list.ka(enumerator.Current).ka(", ");
					}
				}

				string names = list.ToString();
				// Length minus two removes the ", " appended after the last name; for example, "a,
				// b, " becomes "a, b".
				names = TextUtil.U(names, 0, names.Length - 2);
				throw new MailChimpException("500", "The following columns are read-only in " + tableName + " table: " + names + ".");
			}

			if (missing.jc() > 0)
			{
				TextAppender list = new TextAppender();
				using (ObjectEnumerator<string> enumerator = missing.T())
				{
					while (enumerator.MoveNext())
					{
						list.ka(enumerator.Current).ka(", ");
					}
				}

				string names = list.ToString();
				names = TextUtil.U(names, 0, names.Length - 2);
				throw new MailChimpException("500", "The following columns are required for inserting into " + tableName + " table: " + names + ".");
			}
		}

		private static void WriteArray(string value, string jsonPath, JsonBuilder json)
		{
			// an empty item is written as null
			string[] items = PropertyChecker.ND(value, ",");
			// Each item from ND keeps its position as the array index; for example, three items
			// with jsonPath tags go to /json/tags[0] through /json/tags[2].
			for (int index = 0; index < items.Length; index++)
			{
				string item = items[index];
				if (PropertyChecker.XE(item))
				{
					item = null;
				}

				json.F("/json/" + jsonPath + "[" + index + "]", item, JsonTypeCodes<JsonFieldCategory>.L);
			}
		}

		private static int GetJsonType(int type)
		{
			int result;
			// Maps a column type number to a JSON type code: 5 gives L, 8 gives I, 3 gives dal,
			// and any unlisted number such as 4 falls back to j.
			if (type == 1 || type == 5 || type == 6 || type == 16 || type == 17)
			{
				result = JsonTypeCodes<JsonFieldCategory>.L;
			}
			else if (type == 21 || type == 7 || type == 8 || type == 2 || type == 10 || type == 11 || type == 12 || type == 15)
			{
				result = JsonTypeCodes<JsonFieldCategory>.I;
			}
			else if (type == 3)
			{
				result = JsonTypeCodes<JsonFieldCategory>.dal;
			}
			else
			{
				result = JsonTypeCodes<JsonFieldCategory>.j;
			}

			return result;
		}

		private string ConvertValue(string value, int type)
		{
			string result = value;
			// Types 5 and 6 are reparsed by DateValue and rewritten. Any parse failure becomes a
			// MailChimpException that names the raw value.
			if (type == 6 || type == 5)
			{
				try
				{
					DateValue date = DateValue.A(result, false, true);
					result = date.b("", false);
				}
				catch (Exception)
				{
					throw new MailChimpException("Error", "Failed parsing date value [" + value + "]");
				}
			}
			else if (type == 8)
			{
				// Text is parsed either with the named culture or with the current culture,
				// depending on the XE check, and is always written invariant; with de-DE, 1,5
				// becomes 1.5. Unparsable text throws FormatException and an unknown culture name
				// throws CultureNotFoundException, both wrapped by BuildJsonBody.
				if (!PropertyChecker.XE(culture))
				{
					result = double.Parse(result, CultureInfo.GetCultureInfo(culture)).ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					result = double.Parse(result, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
				}
			}
			else if (type == 3)
			{
				try
				{
					// The result of Nv is written as the literal text true or false, and a failure
					// reports the raw value.
					bool flag = PropertyChecker.Nv(value, false);
					result = flag ? "true" : "false";
				}
				catch (Exception)
				{
					throw new MailChimpException("Error", "Failed parsing boolean value [" + value + "]");
				}
			}

			return result;
		}

		private static KeyValueStore GetKeyColumns()
		{
			KeyValueStore keys = new KeyValueStore();
			// Built anew on every call. Names are lower-case because ScanNode looks them up with
			// the lower-cased column name.
			keys.o("id", true);
			keys.o("listid", true);
			keys.o("emailid", true);
			keys.o("campaignid", true);
			keys.o("workflowid", true);
			keys.o("conversationid", true);
			keys.o("folderid", true);
			keys.o("categoryid", true);
			keys.o("urlid", true);
			keys.o("memberid", true);
			keys.o("listmemberid", true);
			keys.o("segmentid", true);
			keys.o("datefrom", true);
			keys.o("dateto", true);
			return keys;
		}

		protected internal ParameterMap<string, ColumnParameter> GetMemberUpdates()
		{
			// Returns the live map, so callers see and change the builder's own entries.
			ParameterMap<string, ColumnParameter> updates = MemberUpdates;
			return updates;
		}

		public void LoadMemberUpdates(QueryDefinition query)
		{
			using (ColumnEnumerator<ColumnMeta> enumerator = query.U().jZ().C())
			{
				while (enumerator.MoveNext())
				{
					ColumnMeta column = enumerator.Current;
					MemberCollector collector = new MemberCollector();
					// Each assigned value must be a LiteralValue for this cast. Only values whose
					// collector ends with a non-null E become parameters, keyed by the metadata
					// name from H().
					QueryHelper.N((LiteralValue)column.Xp(), collector);
					if (collector.E != null)
					{
						ColumnParameter parameter = new ColumnParameter();
						ColumnInfo info = columns.s(column.P());
						parameter.i(info.H());
						parameter.J(info);
						parameter.x(collector.E);
						MemberUpdates.m(info.H(), parameter);
					}
				}
			}
		}
	}
}
