/*
 * RowPager holds one page of query rows and reads them lazily from a cursor the first time they
 * are asked for. Rows flagged "@isschema" are set aside, and the column descriptors are built from
 * them. Pages form a chain: in modes 0 and 4, PageAdvanceHandler passes an entry carrying a
 * "rows@next" token to FollowNextLink. That reruns the query with the token added and stores the
 * new pager as next. Pagers built from a ready row list skip the cursor entirely, but others need
 * SetCursor before GetRows or GetRowCount.
 */
using System;

namespace QueryEngine;

internal class RowPager
{
	private QueryHandlerBase queryHandler;

	private ExpressionContext context;

	private ResultList<QueryParameter> parameters;

	private object state;

	private ColumnOptions options;

	private int mode;

	private PageAdvanceHandler errorHandler;

	private long rowOffset;

	private DescriptorCollection columns;

	private ResultList<IRequestParameters> rows;

	private bool readSchemaRows;

	private CommandHandle cursor;

	private string nextToken;

	private ICompletable completable;

	private RowPager next;

	private bool loaded;

	public RowPager(QueryHandlerBase queryHandler, ExpressionContext context, ResultList<QueryParameter> parameters, object state, ColumnOptions options, int mode)
	{
		this.queryHandler = queryHandler;
		this.context = context;
		this.parameters = parameters;
		this.state = state;
		this.options = options;
		this.mode = mode;
		// Other modes get no handler, so GetHandler returns null and they never follow a next-page
		// token.
		if (mode == 0 || mode == 4)
		{
			errorHandler = new PageAdvanceHandler(this);
		}
		else
		{
			errorHandler = null;
		}
		columns = null;
		rows = null;
		readSchemaRows = !MetadataHelper.Hs(ConnectorRegistry.Settings.r(SettingKey.ReadSchemaRows));
		cursor = null;
		nextToken = null;
		completable = null;
		loaded = false;
	}

	public RowPager(ResultList<IRequestParameters> rows)
	{
		queryHandler = null;
		context = null;
		parameters = null;
		state = null;
		options = null;
		mode = 0;
		columns = null;
		this.rows = rows;
		readSchemaRows = false;
		cursor = null;
		nextToken = null;
		errorHandler = null;
		completable = null;
		// Marked as loaded so EnsureLoaded returns at once and the given list is returned as it
		// is; columns stay null.
		loaded = true;
	}

	public ExpressionContext GetSource()
	{
		return context;
	}

	public string NextToken()
	{
		return nextToken;
	}

	public long GetRowOffset()
	{
		return rowOffset;
	}

	public ResultList<IRequestParameters> GetRows()
	{
		EnsureLoaded();
		return rows;
	}

	public int GetRowCount()
	{
		EnsureLoaded();
		int result = 0;
		if (rows != null)
		{
			result = rows.h();
		}
		return result;
	}

	public RowPager GetNext()
	{
		return next;
	}

	internal void SetRowOffset(long offset)
	{
		rowOffset = offset;
	}

	internal void SetCursor(CommandHandle handle)
	{
		cursor = handle;
	}

	internal IErrorHandler GetHandler()
	{
		return errorHandler;
	}

	private void EnsureLoaded()
	{
		if (loaded)
		{
			return;
		}
		// Set before reading, so the cursor is read at most once per pager.
		loaded = true;
		TableReference2 table = null;
		// Table fallback order is the context's table, then one built from the context when its
		// index is 4, then "DUMMY". It is used only when no schema row supplies a TableName.
		if (context.GetContext().T() != null)
		{
			table = context.GetContext().T().Qb();
		}
		else if (context.GetIndex() == 4)
		{
			table = new TableReference2(context.GetContext().C());
		}
		if (table == null)
		{
			table = new TableReference2("DUMMY");
		}
		ResultList<IRequestParameters> schemaRows = new ResultList<IRequestParameters>();
		rows = new ResultList<IRequestParameters>();
		// Local copy, so turning off schema detection during this read leaves the field unchanged.
		bool flag = readSchemaRows;
		string text = null;
		while (!cursor.q() && cursor.l(-1))
		{
			IRequestParameters row = cursor.G();
			if (flag && row.GetText("@isschema") != null)
			{
				if (text == null)
				{
					// Only the first schema row's TableName is kept.
					text = row.GetText("TableName");
				}
				schemaRows.Add(row);
				continue;
			}
			if (flag && schemaRows.h() > 0)
			{
				flag = false;
			}
			rows.Add(row);
		}
		if (MetadataHelper.Hs(text))
		{
			text = table.GetTableName();
		}
		columns = BuildColumnDescriptors(queryHandler.GetConnection(), text, schemaRows);
	}

	private void FollowNextLink(KeywordEntry entry)
	{
		// A pager follows its link at most once, and only when an entry is given.
		if (next != null || entry == null)
		{
			return;
		}
		string text = entry.n("rows@next");
		// Skips an empty token and the token that produced this page, which would fetch the same
		// page again.
		if (text != null && !text.Equals("") && (nextToken == null || !text.Equals(nextToken)))
		{
			LoadNextPage(text);
		}
	}

	private void LoadNextPage(string token)
	{
		try
		{
			if (completable != null)
			{
				completable.Complete();
			}
			// The token goes into a copy, so this pager's own options are not changed.
			ColumnOptions property = CopyOptions(options);
			property.r("rows@next", token);
			next = queryHandler.ExecuteRetryingReader(context, parameters, 0, state, property, mode, LoadOptions.AUTO);
			// The new pager records its token so its own FollowNextLink ignores a repeat of it.
			next.nextToken = token;
		}
		catch (Exception ex)
		{
			WriteTrace("Error: " + MetadataHelper.QN(ex), 0);
			// The original exception is traced first, then rethrown as a MetadataException.
			throw new MetadataException("", ExceptionMapper.n(ex));
		}
	}

	private void WriteTrace(string message, int level)
	{
		ITableStore connection = queryHandler.GetConnection();
		// Trace output is dropped unless the connection is a ConnectionBase.
		if (connection is ConnectionBase)
		{
			((ConnectionBase)connection).WriteTrace(message, level);
		}
	}

	private static DescriptorCollection BuildColumnDescriptors(ITableStore store, string tableName, ResultList<IRequestParameters> schemaRows)
	{
		if (schemaRows != null && schemaRows.h() > 0)
		{
			SysConnection sysConnection = new SysConnection(null);
			sysConnection.SetConnection(store);
			ColumnInfo[] array = sysConnection.BuildColumns(tableName, schemaRows, false);
			ColumnInfo[] array2 = new ColumnInfo[array.Length];
			for (int i = 0; i < array.Length; i++)
			{
				ColumnInfo column = array[i];
				// Each column is paired with the schema row at the same index; that row's
				// BaseColumnName, when present, replaces the built name.
				string text = schemaRows.Ru(i).GetText("BaseColumnName");
				if (text == null)
				{
					text = column.x();
				}
				// Columns are renumbered by position from 0.
				array2[i] = new ColumnInfo(i, column.k(), column.j(), text, column.r(), column);
			}
			return new DescriptorCollection(array2);
		}
		return new DescriptorCollection(new ColumnInfo[0]);
	}

	private static ColumnOptions CopyOptions(ColumnOptions source)
	{
		if (source == null)
		{
			return new ColumnOptions();
		}
		ColumnOptions copy = new ColumnOptions();
		ConnectionStringEntries entries = source.y();
		// Every source entry is copied key by key into the new options.
		while (entries.cS())
		{
			object obj = entries.cY();
			copy.r(obj, source.a(obj));
		}
		return copy;
	}

	internal sealed class PageAdvanceHandler : IErrorHandler
	{
		private RowPager owner;

		public PageAdvanceHandler(RowPager owner)
		{
			this.owner = owner;
		}

		public void HandleError(PageContext pageContext, KeywordEntry entry)
		{
			// The page context is ignored; the entry alone decides whether a next page is loaded.
			owner.FollowNextLink(entry);
		}
	}
}
