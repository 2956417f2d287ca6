/*
 * Answers every IQueryStage call with a fixed empty result: array-returning lookups give
 * zero-length arrays, object-returning calls give null, GetCount gives 0 and IsEnabled gives
 * false. No arguments are read and the class has no fields, so calls can come in any order and
 * none affects another. Lifecycle and setting methods such as Connect, Start, SetTimeout and
 * CloseSession return without acting.
 */
namespace SalesforceConnector
{
internal sealed class StubDataSource : IQueryStage
{
	public IQueryStage FindParent()
	{
		IQueryStage result = null;
		return result;
	}

	public int GetCount()
	{
		int result = 0;
		return result;
	}

	public bool IsEnabled()
	{
		bool result = false;
		return result;
	}

	public RecordItem[] GetRecords()
	{
		// The array has zero length rather than being null, so callers can loop over it or read
		// its Length without a null check.
		RecordItem[] result = new RecordItem[0];
		return result;
	}

	public LookupRow[] FindByName(string catalog)
	{
		LookupRow[] result = new LookupRow[0];
		return result;
	}

	public IFieldDescription[] SearchBatches(string catalog, string schema, string table, string[] types)
	{
		IFieldDescription[] result = new IFieldDescription[0];
		return result;
	}

	public ColumnDescriptor[] GetFiles(string catalog, string schema, string table)
	{
		ColumnDescriptor[] result = new ColumnDescriptor[0];
		return result;
	}

	public FolderEntry[] GetFolders(string catalog, string schema, string table)
	{
		FolderEntry[] result = new FolderEntry[0];
		return result;
	}

	public RangeQuery[] GetRange(string catalog, string schema, string table, int count)
	{
		RangeQuery[] result = new RangeQuery[0];
		return result;
	}

	public ItemInfo[] GetItems(string catalog, string schema, string table)
	{
		ItemInfo[] result = new ItemInfo[0];
		return result;
	}

	public UserAccount[] GetUsers(string catalog, string schema, string table)
	{
		UserAccount[] result = new UserAccount[0];
		return result;
	}

	public GroupInfo[] GetGroups(string catalog, string schema, string table)
	{
		GroupInfo[] result = new GroupInfo[0];
		return result;
	}

	/// <summary>
	/// A caller that passes this null on to CreateToken, OpenSession or CloseSession hands them
	/// null, and they ignore it.
	/// </summary>
	public IStatement BeginSession(IExecutionContext2 context)
	{
		IStatement result = null;
		return result;
	}

	public SessionToken CreateToken(IStatement statement)
	{
		SessionToken result = null;
		return result;
	}

	public MetadataRow OpenSession(IStatement statement, QueryParameters parameters, int maxRows)
	{
		MetadataRow result = null;
		return result;
	}

	public void Reset()
	{
	}

	public void Connect()
	{
	}

	public void Disconnect()
	{
	}

	public void Flush()
	{
	}

	/// <summary>
	/// Nothing is stored, so IsEnabled still returns false after SetEnabled(true).
	/// </summary>
	public void SetEnabled(bool enabled)
	{
	}

	public void Start()
	{
	}

	public void Stop()
	{
	}

	public void Refresh()
	{
	}

	public void SetTimeout(int timeout)
	{
	}

	public void CloseSession(IStatement statement)
	{
	}
}
}
