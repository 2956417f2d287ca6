/*
 * Turns a report's JSON into column metadata and into grouping trees. DescribeColumnsHandler
 * fetches a report's describe JSON over HTTP and passes it to ReportColumnReader. For each column
 * found, that reader calls back WriteColumn, which writes one row into the statement context saved
 * in Run. ReportMetadataParser reads report JSON that also carries grouping arrays: Load records
 * the report format, then sorts the grouping columns into row and column groupings by grouping
 * level. GetGroupingsDown and GetGroupingsAcross walk those arrays into leaf-keyed entries. Both
 * parsers dispose their JsonReader in Close.
 */
namespace SalesforceConnector
{
	using System;

    /// <summary>
    /// Serves both as the describe operation and as the IDescribeHandler that ReportColumnReader
    /// calls back, so Run and WriteColumn share the fields below.
    /// </summary>
    internal class DescribeColumnsHandler : TableColumnMapper, IDescribeHandler
	{
		/// <summary>
		/// Set at the start of Run; WriteColumn is called from inside columnReader.Load and writes
		/// into this context, so it must be assigned before parsing.
		/// </summary>
		private IStatementContext statementContext;
		/// <summary>
		/// Read once per Run; decides whether WriteColumn passes the raw dataType string or null as
		/// SystemDataType.
		/// </summary>
		private bool supportNativeDataType;

		public override void Run(IStatementContext context)
		{
			this.statementContext = context;
			base.Initialize(context);
			// originalTableName and dui are inherited from TableColumnMapper and are used only
			// after base.Initialize has run; the report id is the metadata's other:reportId entry.
			ObjectMetadata metadata = QueryMetadata.W(context, this.originalTableName, true);
			string reportId = metadata.Il("other:reportId");
			supportNativeDataType = ((ConnectionHandle)dui).ES("SupportNativeDataType", false);
			HttpRequestBuilder request = QueryMetadata.AU((ConnectionHandle)dui);
			// The URL is the report endpoint from BuildDescribeUrl with /describe appended.
			request.ce(ReportHelper.BuildDescribeUrl(context, reportId) + "/describe");
			request.Oq("Bearer " + SoapRequestBase.GetSessionId(context));
			HttpCall call = new HttpCall(request);
			ResponseReader responseReader = new ResponseReader();
			call.d(responseReader);
			string s;
			try
			{
				// The returned text is the parser's only input; u() sits in finally, so it runs
				// even when H throws and the method leaves before parsing.
				s = responseReader.H(call, "GET");
			}
			finally
			{
				call.u();
			}
			// Parse the information that was returned by SalesForce
			ReportColumnReader columnReader = new ReportColumnReader((ConnectionHandle)dui, this);
			try
			{
				columnReader.Load(s);
			}
			finally
			{
				// Close errors are swallowed so that an exception already propagating from Load is
				// not replaced by one thrown in this finally block.
				try
				{
					columnReader.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Passes one name and value per Fj call and calls xI last, once per column; catalog,
		/// schema and table values repeat for every column of the report, and IsKey is fixed to
		/// false.
		/// </summary>
		public void WriteColumn(ColumnDescriptor column)
		{
			this.statementContext.Fj("BaseCatalogName", dui.KZ());
			this.statementContext.Fj("BaseSchemaName", dui.wS());
			this.statementContext.Fj("TableName", this.originalTableName);
			this.statementContext.Fj("IsKey", "false");
			// ColumnName is the report label passed through DataUtils.sY, while internalcolumnname
			// keeps the JSON key the column was read under.
			this.statementContext.Fj("ColumnName", DataUtils.sY(column.ColumnName));
			this.statementContext.Fj("DataTypeName", column.DataTypeName);
			// With SupportNativeDataType off, null is written even though the column carries the
			// raw type.
			this.statementContext.Fj("SystemDataType", this.supportNativeDataType ? column.SystemDataType : null);
			this.statementContext.Fj("internalcolumnname", column.InternalName);
			// These three calls come after DataTypeName has been written. GetPrecision also gets
			// the mapped name, for example decimal for a currency column when
			// CurrencyFieldsAsDouble is off.
			this.statementContext.Fj("NumericScale", GetScale(this.statementContext.xo()));
			this.statementContext.Fj("NumericPrecision", GetPrecision(this.statementContext.xo(), column.DataTypeName));
			ApplyNumericOverrides(this.statementContext.xo());
			this.statementContext.xI();
		}
	}

	/// <summary>
	/// Holds one JsonReader for its lifetime. Load must run before the getters, because the
	/// grouping maps and the cached format are filled there.
	/// </summary>
	internal sealed class ReportMetadataParser
	{
		private readonly JsonReader reader;
		/// <summary>
		/// Connection settings read once in the constructor and passed to ReportHelper.MapDataType
		/// for each grouping column.
		/// </summary>
		private readonly bool reportBinaryType;
		private readonly bool currencyFieldsAsDouble;
		private readonly bool booleansAsStrings;
		/// <summary>
		/// Undefined means not read yet. ParseReportFormat returns only Tabular, Summary, Matrix or
		/// Unknown, so after Load this field holds the cached value.
		/// </summary>
		private ParseState reportFormat = ParseState.Undefined;
		/// <summary>
		/// Keyed by grouping level. ParseGroupings gives the tree depth, starting at 0, as the
		/// argument to t() on this map.
		/// </summary>
		private readonly LookupMap<int, ColumnInfo> rowGroupings = new LookupMap<int, ColumnInfo>();
		/// <summary>
		/// Filled only for non-summary reports, from groupingsAcross. For summary reports it stays
		/// empty, and GetGroupingsAcross returns an empty map.
		/// </summary>
		private readonly LookupMap<int, ColumnInfo> columnGroupings = new LookupMap<int, ColumnInfo>();

		public ReportMetadataParser(ConnectionHandle connection)
		{
			reader = new JsonReader();
			reader.u(true);
			reportBinaryType = connection.ES("ReportBinaryType", false);
			currencyFieldsAsDouble = connection.ES("CurrencyFieldsAsDouble", false);
			booleansAsStrings = connection.ES("DBAmpBooleansAsStrings", false);
		}

		public void Load(string json)
		{
			// Order matters here: the format must be stored before ParseGroupingColumns, which
			// branches on Summary.
			reader.r(json);
			reportFormat = GetReportFormat();
			this.ParseGroupingColumns();
		}

		/// <summary>
		/// Gives each aggregate name listed under reportMetadata/aggregates the label found for it
		/// in aggregateColumnInfo, keeping list order. If there are no labels, the aggregates array
		/// is not read and an empty list is returned.
		/// </summary>
		public ObjectList<string> GetAggregates()
		{
			ObjectList<string> aggregates = new ObjectList<string>();
			LookupMap<string, string> labels = GetAggregateLabels();
			if (labels.q() == 0)
			{
				return aggregates;
			}
			reader.G("/json/reportMetadata/aggregates");
			for (int i = 0; i < reader.t(); i++)
			{
				aggregates.Add(labels.t(DataUtils.Sf(reader.q(i), true)));
			}
			return aggregates;
		}

		/// <summary>
		/// Walks the groupingsDown tree against the row grouping columns; when that map is empty,
		/// ParseGroupings returns at once and the result is empty.
		/// </summary>
		public LookupMap<string, FactMapEntry> GetGroupingsDown()
		{
			LookupMap<string, FactMapEntry> entries = new LookupMap<string, FactMapEntry>();
			ParseGroupings(this.rowGroupings, entries, "/json/groupingsDown/groupings/", null, 0);
			return entries;
		}

		public LookupMap<string, FactMapEntry> GetGroupingsAcross()
		{
			LookupMap<string, FactMapEntry> entries = new LookupMap<string, FactMapEntry>();
			ParseGroupings(this.columnGroupings, entries, "/json/groupingsAcross/groupings/", null, 0);
			return entries;
		}

		/// <summary>
		/// Returns the cached format when set. Otherwise it parses reportMetadata/reportFormat,
		/// where an unrecognised value yields Unknown rather than an exception.
		/// </summary>
		public ParseState GetReportFormat()
		{
			if (reportFormat != ParseState.Undefined)
			{
				return reportFormat;
			}
			reader.G("/json/reportMetadata/reportFormat/");
			return ReportHelper.ParseReportFormat(DataUtils.Sf(reader.J(), true));
		}

		public void Close()
		{
			reader.Dispose();
		}

		/// <summary>
		/// Depth-first walk of one groupings array, using 1-based positions. Each element becomes a
		/// node captioned from the grouping column at this depth. Elements with a non-empty child
		/// groupings array recurse one level deeper with the node as parent, and each leaf adds one
		/// entry keyed by its own key.
		/// </summary>
		private void ParseGroupings(LookupMap<int, ColumnInfo> columns, LookupMap<string, FactMapEntry> entries, string path, GroupingNode parent, int level)
		{
			if (columns.q() == 0)
			{
				return;
			}
			reader.G(path);
			// The path's element is checked against the name groupings through Q(); on a mismatch
			// a SoapFaultException with an empty code is thrown.
			if (!reader.Q().Equals("groupings"))
			{
				throw new SoapFaultException("", "This method should be used to parse the groupings tree.");
			}
			// For path /json/groupingsDown/groupings/ the child template becomes
			// /json/groupingsDown/groupings/[{0}]/groupings/, so each recursion appends one more
			// groupings level.
			string keyPath = path + "[{0}]/key";
			string valuePath = path + "[{0}]/value";
			string labelPath = path + "[{0}]/label";
			string childPath = path + "[{0}]/groupings/";
			for (int position = 1; position <= reader.t(); position++)
			{
				string index = DataUtils.so(position);
				GroupingNode node = new GroupingNode(new FactCell());
				node.SetIndex(level);
				node.SetParent(parent);
				node.SetValue(this.ReadValue(DataUtils.TT(valuePath, index)));
				node.SetKey(this.ReadValue(DataUtils.TT(keyPath, index)));
				node.SetFieldName(this.ReadValue(DataUtils.TT(labelPath, index)));
				// The caption is the grouping column's label, and SetLevel receives
				// DataTypeNames.L of its mapped type, not the depth; the depth goes to SetIndex.
				node.SetCaption(columns.t(level).Label);
				node.SetLevel(DataTypeNames.L(columns.t(level).DataType));
				if (HasGroupings(DataUtils.TT(childPath, index)))
				{
					ParseGroupings(columns, entries, DataUtils.TT(childPath, index), node, level + 1);
					// The recursion handed deeper paths to the shared reader, so this level's path
					// is given to G again before the loop condition calls t() and the next element
					// is read.
					reader.G(path);
				}
				else
				{
					// Only leaves become entries: a Region > Country tree yields one entry per
					// country, keyed by that country node's key.
					FactMapEntry entry = this.BuildFactMapEntry(node);
					entries.aS(entry.Key, entry);
				}
			}
		}

		/// <summary>
		/// Rows holds the leaf's cell first and then each ancestor up to the top level, so a
		/// Country leaf under Region gives [Country, Region]. Key is the leaf cell's Name, which
		/// was set from the JSON key.
		/// </summary>
		private FactMapEntry BuildFactMapEntry(GroupingNode node)
		{
			FactMapEntry entry = new FactMapEntry();
			entry.Key = node.GetRecord().Name;
			entry.Rows = new SortableList<FactCell>();
			entry.Rows.Add(node.GetRecord());
			for (GroupingNode current = node.GetParent(); current != null; current = current.GetParent())
			{
				entry.Rows.Add(current.GetRecord());
			}
			return entry;
		}

		/// <summary>
		/// Returns false when x(path) is false. Otherwise the result is true only if t() at the
		/// path is above 0, and the value saved from b() is handed back to G before returning.
		/// </summary>
		private bool HasGroupings(string path)
		{
			if (!reader.x(path))
			{
				return false;
			}
			string savedPath = reader.b();
			reader.G(path);
			bool hasGroupings = reader.t() > 0;
			reader.G(savedPath);
			return hasGroupings;
		}

		/// <summary>
		/// In summary reports every grouping column becomes a row grouping keyed by its
		/// groupingLevel. Other formats first collect the columns by field name, then let
		/// groupingsDown and groupingsAcross decide which side each column belongs to.
		/// </summary>
		private void ParseGroupingColumns()
		{
			bool summary = reportFormat == ParseState.Summary;
			LookupMap<string, ColumnInfo> columnsByName = null;
			if (!summary)
			{
				columnsByName = new LookupMap<string, ColumnInfo>();
			}
			reader.G("/json/reportExtendedMetadata/groupingColumnInfo/");
			string labelPath = "/json/reportExtendedMetadata/groupingColumnInfo/{0}/label";
			string dataTypePath = "/json/reportExtendedMetadata/groupingColumnInfo/{0}/dataType";
			string levelPath = "/json/reportExtendedMetadata/groupingColumnInfo/{0}/groupingLevel";
			// Entries here are read by 0-based index with B(i) and their properties by that name,
			// unlike the 1-based [n] positions used for the groupings arrays below.
			for (int i = 0; i < reader.t(); i++)
			{
				ColumnInfo column = new ColumnInfo();
				column.FieldName = reader.B(i);
				column.Label = this.ReadValue(DataUtils.TT(labelPath, column.FieldName));
				column.DataType = ReportHelper.MapDataType(this.ReadValue(DataUtils.TT(dataTypePath, column.FieldName)), currencyFieldsAsDouble, booleansAsStrings, reportBinaryType);
				// groupingLevel becomes the key into the grouping maps, so two columns with the
				// same level are stored under one key.
				column.GroupingLevel = DataUtils.uF(this.ReadValue(DataUtils.TT(levelPath, column.FieldName)));
				if (summary)
				{
					column.Section = "Rows";
					this.rowGroupings.aS(column.GroupingLevel, column);
				}
				else
				{
					columnsByName.aS(column.FieldName, column);
				}
			}
			if (!summary)
			{
				ParseGroupingsDown(columnsByName);
				ParseGroupingsAcross(columnsByName);
			}
		}

		/// <summary>
		/// A field named in groupingsAcross but absent from groupingColumnInfo throws with code 500
		/// and the field name; matched columns are tagged Columns and keyed by their grouping
		/// level.
		/// </summary>
		private void ParseGroupingsAcross(LookupMap<string, ColumnInfo> columnsByName)
		{
			reader.G("/json/reportMetadata/groupingsAcross/");
			string namePath = "/json/reportMetadata/groupingsAcross/[{0}]/name";
			for (int i = 1; i <= reader.t(); i++)
			{
				string name = this.ReadValue(DataUtils.TT(namePath, DataUtils.so(i)));
				if (!columnsByName.ContainsKey(name))
				{
					throw MessageResources.CreateException("500", "The report grouping information could not be found for field: {0}", new object[] { name });
				}
				ColumnInfo column = columnsByName.t(name);
				column.Section = "Columns";
				columnGroupings.aS(column.GroupingLevel, column);
			}
		}

		/// <summary>
		/// Same matching as the across side, but matched columns are tagged Rows and go into
		/// rowGroupings.
		/// </summary>
		private void ParseGroupingsDown(LookupMap<string, ColumnInfo> columnsByName)
		{
			reader.G("/json/reportMetadata/groupingsDown/");
			string namePath = "/json/reportMetadata/groupingsDown/[{0}]/name";
			for (int i = 1; i <= reader.t(); i++)
			{
				string name = this.ReadValue(DataUtils.TT(namePath, DataUtils.so(i)));
				if (!columnsByName.ContainsKey(name))
				{
					throw MessageResources.CreateException("500", "The report grouping information could not be found for field: {0}", new object[] { name });
				}
				ColumnInfo column = columnsByName.t(name);
				column.Section = "Rows";
				this.rowGroupings.aS(column.GroupingLevel, column);
			}
		}

		/// <summary>
		/// Keys are the aggregateColumnInfo entry names; values come from ReadValue and are null
		/// when a label is missing.
		/// </summary>
		private LookupMap<string, string> GetAggregateLabels()
		{
			LookupMap<string, string> labels = new LookupMap<string, string>();
			reader.G("/json/reportExtendedMetadata/aggregateColumnInfo/");
			string labelPath = "/json/reportExtendedMetadata/aggregateColumnInfo/{0}/label";
			for (int i = 0; i < reader.t(); i++)
			{
				labels.aS(reader.B(i), this.ReadValue(DataUtils.TT(labelPath, reader.B(i))));
			}
			return labels;
		}

		/// <summary>
		/// Returns null when x(path) is false, when p() is 5, or when p() is 1 with no items. When
		/// p() is 1 the items are joined with ; placed only between them, so three items give two
		/// separators. Any other type yields the single value. Each branch that called G(path)
		/// hands the saved b() value back to G.
		/// </summary>
		private string ReadValue(string path)
		{
			if (!reader.x(path))
			{
				return null;
			}
			string savedPath = reader.b();
			reader.G(path);
			int tokenType = reader.p();
			if (tokenType == 5)
			{
				reader.G(savedPath);
				return null;
			}
			SqlBuilder builder = new SqlBuilder();
			if (tokenType == 1)
			{
				int count = reader.t();
				if (count == 0)
				{
					reader.G(savedPath);
					return null;
				}
				for (int i = 0; i < count; i++)
				{
					builder.Rb(DataUtils.Sf(reader.q(i), true));
					if (i < count - 1)
					{
						builder.Rb(";");
					}
				}
			}
			else
			{
				builder.Rb(DataUtils.Sf(reader.J(), true));
			}
			reader.G(savedPath);
			return builder.ToString();
		}

		/// <summary>
		/// One FactCell of the grouping tree plus a parent link. The setters write straight into
		/// the cell: key to Name, label to LookupValue, caption to Column and level to DataType.
		/// The same object is later added to FactMapEntry.Rows.
		/// </summary>
		internal sealed class GroupingNode
		{
			private readonly FactCell cell;
			private GroupingNode parent;
			private readonly ObjectList<GroupingNode> children;
			private int index;

			public GroupingNode(FactCell cell)
			{
				this.cell = cell;
				children = new ObjectList<GroupingNode>();
			}

			public FactCell GetRecord()
			{
				return this.cell;
			}

			public GroupingNode GetParent()
			{
				return parent;
			}

			public void SetValue(string value)
			{
				this.cell.Value = value;
			}

			public void SetKey(string key)
			{
				this.cell.Name = key;
			}

			public void SetLevel(int level)
			{
				this.cell.DataType = level;
			}

			public void SetCaption(string caption)
			{
				this.cell.Column = caption;
			}

			public void SetFieldName(string fieldName)
			{
				this.cell.LookupValue = fieldName;
			}

			public void SetParent(GroupingNode node)
			{
				parent = node;
			}

			public void SetIndex(int value)
			{
				index = value;
			}
		}

		/// <summary>
		/// Grouping column details read from groupingColumnInfo; Section becomes Rows or Columns
		/// once assigned, and GroupingLevel is the key used in the grouping maps.
		/// </summary>
		internal sealed class ColumnInfo
		{
			public string Label;
			public string DataType;
			public string FieldName;
			public string Section;
			public int GroupingLevel;
		}
	}

	/// <summary>
	/// Carries one column from ReportColumnReader to WriteColumn: InternalName is the JSON key,
	/// ColumnName the label, SystemDataType the raw dataType and DataTypeName its mapped form.
	/// </summary>
	internal class ColumnDescriptor
	{
		public string ColumnName;
		public string DataTypeName;
		public string InternalName;
		public string SystemDataType;
	}

	/// <summary>
	/// Reads column definitions and hands each to its handler as soon as it is built, so it keeps
	/// no column list of its own.
	/// </summary>
	internal sealed class ReportColumnReader
	{
		private readonly bool reportBinaryType;
		private readonly bool currencyFieldsAsDouble;
		private readonly bool booleansAsStrings;
		private readonly JsonReader reader;
		private readonly IDescribeHandler handler;
		private ParseState reportFormat = ParseState.Undefined;

		public ReportColumnReader(ConnectionHandle connection, IDescribeHandler handler)
		{
			reader = new JsonReader();
			reader.u(true);
			this.handler = handler;
			reportBinaryType = connection.ES("ReportBinaryType", false);
			this.currencyFieldsAsDouble = connection.ES("CurrencyFieldsAsDouble", false);
			this.booleansAsStrings = connection.ES("DBAmpBooleansAsStrings", false);
		}

		public void Load(string json)
		{
			this.reader.r(json);
			this.reportFormat = this.GetReportFormat();
			this.ReadColumns();
		}

		public void Close()
		{
			this.reader.Dispose();
		}

		private void ReadColumns()
		{
			// Tabular reports describe columns in detailColumnInfo. Summary, matrix and unknown
			// formats read aggregate columns first and then grouping columns, which fixes the
			// order WriteColumn sees.
			if (reportFormat == ParseState.Tabular)
			{
				this.ReadColumns("/json/reportExtendedMetadata/detailColumnInfo/");
			}
			else
			{
				this.ReadColumns("/json/reportExtendedMetadata/aggregateColumnInfo/");
				this.ReadColumns("/json/reportExtendedMetadata/groupingColumnInfo/");
			}
		}

		private ParseState GetReportFormat()
		{
			if (reportFormat != ParseState.Undefined)
			{
				return reportFormat;
			}
			reader.G("/json/reportMetadata/reportFormat/");
			return ReportHelper.ParseReportFormat(DataUtils.Sf(reader.J(), true));
		}

		private void ReadColumns(string path)
		{
			reader.G(path);
			string labelPath = path + "{0}/label";
			string dataTypePath = path + "{0}/dataType";
			for (int i = 0; i < reader.t(); i++)
			{
				ColumnDescriptor column = new ColumnDescriptor();
				column.InternalName = reader.B(i);
				column.ColumnName = ReadValue(DataUtils.TT(labelPath, column.InternalName));
				column.SystemDataType = ReadValue(DataUtils.TT(dataTypePath, column.InternalName));
				column.DataTypeName = ReportHelper.MapDataType(column.SystemDataType, this.currencyFieldsAsDouble, this.booleansAsStrings, reportBinaryType);
				handler.WriteColumn(column);
			}
		}

		/// <summary>
		/// Unlike the parser's ReadValue, this returns null only when x(path) is false; otherwise
		/// it reads a single value through J(), with no separate case for p() values.
		/// </summary>
		private string ReadValue(string path)
		{
			string s;
			if (!this.reader.x(path))
			{
				s = null;
			}
			else
			{
				string s2 = this.reader.b();
				this.reader.G(path);
				string s3 = DataUtils.Sf(this.reader.J(), true);
				this.reader.G(s2);
				s = s3;
			}
			return s;
		}
	}
}
