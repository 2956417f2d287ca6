/*
 * Shared base for the metadata tables. It holds the connection, the column descriptors, the
 * product version and edition strings and a cache lifetime, and it builds the commands that
 * subclasses keep as templates. A subclass constructor calls Initialize, adds descriptors, and
 * then calls the Build methods, all of which read connection. The readers use the OrDefault
 * helpers and ValidateCacheExpiry, and the by-name queries use CreateFilterSet to keep only the
 * parameters their condition refers to.
 */
using System;

namespace Ado.Email;

internal abstract class SchemaCollectionBase
{
	protected internal readonly string ProductVersion;

	protected internal readonly string ProductEdition;

	protected internal TableRef connection;

	protected internal ColumnCollection<ColumnDescriptor> columns;

	protected internal SelectCommand2 listQuery;

	protected internal CollectionCommand collectionQuery;

	/// <summary>
	/// ValidateCacheExpiry adds this lifetime to a row's stored time; zero or a negative value
	/// turns the check off.
	/// </summary>
	protected internal long cacheExpiryTicks;

	protected internal SchemaCollectionBase()
	{
		ProductVersion = ProviderConstants.s("Version");
		ProductEdition = ProviderConstants.s("Edition");
	}

	/// <summary>
	/// The value is used as a lifetime added to each row's stored time, not as a point in time.
	/// </summary>
	public void SetCacheExpiry(long pCacheWriteTime)
	{
		cacheExpiryTicks = pCacheWriteTime;
	}

	public TableRef GetConnection()
	{
		return connection;
	}

	public SchemaQuery CreateColumnsQuery2()
	{
		return new SchemaQuery(new SqlParser(collectionQuery), new ParameterCache());
	}

	public SchemaQuery CreateListQuery()
	{
		return new SchemaQuery(new SqlParser(listQuery), new ParameterCache());
	}

	/// <summary>
	/// The select list keeps the given order, which fixes the cursor positions for the readers.
	/// Where names and values pair by index, so values must be at least as long as names. A string
	/// becomes a typed string literal, a RowData is used as is, and any other value, null included,
	/// adds no condition. All order columns sort ascending.
	/// </summary>
	protected internal CommandTemplate BuildParameterizedQuery(string[] pSelColumnNames, string[] pWhereColumnNames, object[] pWhereColumnValues, string[] pOrderByColumnNames)
	{
		CommandTemplate template = new CommandTemplate((CommandOptions)null);
		template.xl(connection);
		ColumnCollection<ColumnDefinition> selectColumns = new ColumnCollection<ColumnDefinition>(pSelColumnNames.Length);
		for (int i = 0; i < pSelColumnNames.Length; i++) {
			selectColumns.Add(new ColumnValue(pSelColumnNames[i]));
		}
		template.hj(selectColumns);
		if (pWhereColumnNames != null && pWhereColumnNames.Length > 0) {
			ResultList<ColumnSource> conditions = new ResultList<ColumnSource>();
			for (int i = 0; i < pWhereColumnNames.Length; i++) {
				object obj = pWhereColumnValues[i];
				if (obj is string) {
					conditions.Add(new ComparisonCondition(new ColumnValue(pWhereColumnNames[i]), ComparisonOperator.Equal, (RowData)new ParameterValue(TypeCode.String, (string)obj)));
				}
				else if (obj is RowData) {
					conditions.Add(new ComparisonCondition(new ColumnValue(pWhereColumnNames[i]), ComparisonOperator.Equal, (RowData)obj));
				}
			}
			template.hZ(ParameterCollector.w(conditions, CombineMode.And));
		}
		if (pOrderByColumnNames != null && pOrderByColumnNames.Length > 0) {
			ColumnCollection<ParameterDefinition> orderColumns = new ColumnCollection<ParameterDefinition>();
			for (int i = 0; i < pOrderByColumnNames.Length; i++) {
				orderColumns.Add(new ParameterDefinition(new ColumnValue(pOrderByColumnNames[i]), ParameterDirection2.Ascending, false, false));
			}
			template.xc(orderColumns);
		}
		return template;
	}

	/// <summary>
	/// The condition rules are the same as in BuildParameterizedQuery, without a select list; the
	/// schema classes pass null, which leaves the command unfiltered.
	/// </summary>
	protected internal SelectCommand2 BuildRestrictionQuery(string[] pWhereColumnNames, object[] pWhereColumnValues)
	{
		SelectCommand2 command = new SelectCommand2((CommandOptions)null);
		command.xl(connection);
		if (pWhereColumnNames != null && pWhereColumnNames.Length > 0) {
			ResultList<ColumnSource> conditions = new ResultList<ColumnSource>();
			for (int i = 0; i < pWhereColumnNames.Length; i++) {
				object obj = pWhereColumnValues[i];
				if (obj is string) {
					conditions.Add(new ComparisonCondition(new ColumnValue(pWhereColumnNames[i]), ComparisonOperator.Equal, (RowData)new ParameterValue(TypeCode.String, (string)obj)));
				}
				else if (obj is RowData) {
					conditions.Add(new ComparisonCondition(new ColumnValue(pWhereColumnNames[i]), ComparisonOperator.Equal, (RowData)obj));
				}
			}
			command.hZ(ParameterCollector.w(conditions, CombineMode.And));
		}
		return command;
	}

	/// <summary>
	/// Names and values pair by index: null becomes ParameterValue(DataTypeInfo.m()), a string
	/// becomes a typed literal, a ParameterValue is placed as is, and any other type drops that
	/// column.
	/// </summary>
	protected internal InsertSource BuildParameterQuery(string[] pColumnNames, object[] pColumnValues)
	{
		InsertSource insertSource = new InsertSource((CommandOptions)null);
		insertSource.xl(connection);
		ColumnCollection<ColumnDefinition> valueColumns = new ColumnCollection<ColumnDefinition>(pColumnNames.Length);
		for (int i = 0; i < pColumnNames.Length; i++) {
			object obj = pColumnValues[i];
			if (obj == null) {
				valueColumns.Add(new ColumnValue(pColumnNames[i], (RowData)new ParameterValue(DataTypeInfo.m())));
				continue;
			}
			if (obj is string) {
				valueColumns.Add(new ColumnValue(pColumnNames[i], (RowData)new ParameterValue(TypeCode.String, (string)obj)));
				continue;
			}
			if (obj is ParameterValue) {
				valueColumns.Add(new ColumnValue(pColumnNames[i], (RowData)(ParameterValue)obj));
			}
		}
		insertSource.hj(valueColumns);
		return insertSource;
	}

	protected internal ColumnDescriptor CreateColumnDescriptor(string pColumnName, string pMySqlTypeName, string pMySqlTypeLength)
	{
		ColumnDescriptor descriptor = new ColumnDescriptor();
		descriptor.x = pColumnName;
		descriptor.O = pMySqlTypeName;
		descriptor.S = pMySqlTypeLength;
		return descriptor;
	}

	protected internal string GetStringOrDefault(DataCursor pReader, int pIndex, string pDefaultValue)
	{
		// If the cell is null or DBNull this returns the default. Any other non-string value makes
		// the cast throw.
		object value = pReader.GetValueAt(pIndex, 16);
		string text = (value == DBNull.Value) ? null : (string)value;
		// An empty string is returned as is; only null or DBNull yield the default.
		if (text != null) {
			return text;
		}
		return pDefaultValue;
	}

	protected internal bool GetBoolOrDefault(DataCursor pReader, int pIndex, bool pDefaultValue)
	{
		object obj = pReader.GetValueAt(pIndex, 3);
		bool result;
		// A non-bool value throws InvalidCastException when unboxed.
		if (obj != null && obj != DBNull.Value) {
			result = (bool)obj;
		}
		else {
			result = pDefaultValue;
		}
		return result;
	}

	protected internal int GetIntOrDefault(DataCursor pReader, int pIndex, int pDefaultValue)
	{
		object o = pReader.GetValueAt(pIndex, 11);
		int result;
		// Unboxing needs an exact int, so a boxed long or short throws InvalidCastException
		// instead of converting.
		if (o == null || o == DBNull.Value) {
			result = pDefaultValue;
		}
		else {
			result = (int)o;
		}
		return result;
	}

	protected internal void ValidateCacheExpiry(object pReaderCacheTime)
	{
		if (cacheExpiryTicks <= 0)
		{
			return;
		}
		// A time that is not a DateTimeValue, such as DBNull, skips the check.
		if (pReaderCacheTime is DateTimeValue)
		{
			long now = DateTimeValue.I().Na();
			// Example: stored time 1000 plus lifetime 500 gives 1500, which throws when now is
			// 1600 and passes when now is 1400.
			if (((DateTimeValue)pReaderCacheTime).Na() + cacheExpiryTicks < now)
			{
				throw new CacheExpiredException("DbMetadataStorage", "Cache is expired.");
			}
		}
	}

	/// <summary>
	/// With no condition the result is an empty ParameterCache(0); otherwise a new cache receives
	/// only the matching entries, in the order the condition tree is walked.
	/// </summary>
	protected internal ParameterCache CreateFilterSet(ProcedureMetadata pFilter, ParameterCache pProcAccessor)
	{
		ParameterCache matched;
		ParameterCache result;
		if (pFilter != null && pFilter.WV() != null)
		{
			matched = new ParameterCache();
			CollectMatchingRestrictions(pFilter.WV(), pProcAccessor, matched);
			result = matched;
		}
		else {
			result = new ParameterCache(0);
		}
		return result;
	}

	/// <summary>
	/// Walks the left side and then the right side of each composite and looks only at the
	/// right-hand side of comparisons; other expression kinds add nothing.
	/// </summary>
	protected internal void CollectMatchingRestrictions(RowData pExpression, ParameterCache pAccessor, ParameterCache pResult)
	{
		if (pExpression is CompositeExpression)
		{
			CompositeExpression composite = (CompositeExpression)pExpression;
			RowData left = composite.P();
			CollectMatchingRestrictions(left, pAccessor, pResult);
			RowData right = composite.t();
			CollectMatchingRestrictions(right, pAccessor, pResult);
			return;
		}
		if (pExpression is ComparisonCondition)
		{
			ComparisonCondition condition = (ComparisonCondition)pExpression;
			if (!(condition.r() is ParameterValue))
			{
				if (condition.r() is ExpressionList)
				{
					RowData[] array = ((ExpressionList)condition.r()).w();
					foreach (RowData item in array)
					{
						if (!(item is ParameterValue))
						{
							continue;
						}
						string itemName = ((ParameterValue)item).E();
						// Names starting with '@' go through TextUtil.g(name, 1) before the
						// comparison; the placeholders built in GetColumnsByName carry '@' while
						// their cache entries do not, e.g. @SchemaName against SchemaName.
						itemName = (StringUtil2.DZ(itemName) ? itemName : ((itemName[0] == '@') ? TextUtil.g(itemName, 1) : itemName));
						for (int num = 0; num < pAccessor.v(); num++)
						{
							if (StringUtil2.Dy(itemName, pAccessor.g(num).P()))
							{
								pResult.Add(pAccessor.g(num));
								break;
							}
						}
					}
				}
				return;
			}
			ParameterValue value = (ParameterValue)condition.r();
			string text = value.E();
			text = (StringUtil2.DZ(text) ? text : ((text[0] == '@') ? TextUtil.g(text, 1) : text));
			// Only the first entry for which StringUtil2.Dy holds is added, so duplicate names add
			// one entry, and a placeholder with no entry adds nothing.
			for (int i = 0; i < pAccessor.v(); i++)
			{
				if (StringUtil2.Dy(text, pAccessor.g(i).P()))
				{
					pResult.Add(pAccessor.g(i));
					break;
				}
			}
		}
	}

	protected void Initialize(TableRef pConnection, int pWidth)
	{
		// The connection and columns must be set before the two commands are built; columns is
		// passed to the collection command while still empty, and subclasses fill it afterward.
		connection = pConnection;
		columns = new ColumnCollection<ColumnDescriptor>(pWidth);
		collectionQuery = CreateCollectionCommand();
		listQuery = CreateSelectCommand();
	}

	private CollectionCommand CreateCollectionCommand()
	{
		CollectionCommand command = new CollectionCommand((CommandOptions)null);
		command.xl(connection);
		command.o(columns);
		return command;
	}

	private SelectCommand2 CreateSelectCommand()
	{
		SelectCommand2 command = new SelectCommand2((CommandOptions)null);
		command.xl(connection);
		return command;
	}
}
