/*
 * Runs an INSERT by one of four paths and reduces its outcome to a single affected-row count built
 * through ResultFactory. Prepare sets mode, either from the ExecutionMode setting or from
 * GetInsertMode, and Execute dispatches on it to ExecuteStatement, ExecuteBulk, ExecuteMultiple or
 * ExecuteBatchManager. The three multi-row paths fetch schema columns once through GetColumns,
 * which caches them in cachedColumns, and match them by name to the inserted columns. When
 * useSchemaFallback is set, they build columns from the row values instead if the schema lookup
 * fails. When "UpdateLastResultInfo" is on and HasRowSource is false, success and failure rows are
 * written under RecordOperator.dlf, with EnsureTransaction called first.
 */
using System;

namespace ProviderMetadata;

internal class BatchInsertCommand : ExecutionState
{
	/// <summary>
	/// Selects the Execute path: 0 gives ExecuteStatement, 1 gives ExecuteBulk, 3 gives
	/// ExecuteBatchManager, and any other value, including 2, gives ExecuteMultiple.
	/// </summary>
	protected internal int mode = 0;

	/// <summary>
	/// Filled on the first GetColumns call and reused afterwards, so later calls ignore their
	/// schema argument.
	/// </summary>
	protected internal ResultColumn[] cachedColumns = null;

	/// <summary>
	/// Set in Initialize when the ExecuteReaderArgs entries contain "PreBuildBatchParameters";
	/// ExecuteBatchManager then clears each row's parameter set after queuing it.
	/// </summary>
	protected internal bool usePreBuildParameters = false;

	/// <summary>
	/// Zero means not yet computed; GetBatchSize fills it lazily.
	/// </summary>
	protected internal int batchSize = 0;

	/// <summary>
	/// When true, a failed schema lookup in the multi-row paths falls back to
	/// BuildColumnsFromValues, and the original exception is rethrown only if that fallback also
	/// fails.
	/// </summary>
	protected internal bool useSchemaFallback = false;

	public BatchInsertCommand()
	{
	}

	public override void Initialize()
	{
		base.Initialize();
		useSchemaFallback = base.F.sH(ConfigKey.CreateParamsFromSchema, false);
		string[] readerArgs = base.F.ss(ConfigKey.ExecuteReaderArgs, null);
		if (StringHelper.hu(readerArgs, "PreBuildBatchParameters"))
		{
			usePreBuildParameters = true;
		}
	}

	public override void Release()
	{
		// Performs the same target release as the finally block of ExecuteStatement; it runs
		// before base.Release.
		if (HasRowSource() && C)
		{
			RecordOperator recordOperator = base.F.GZ();
			OperationRequest target = GetTargetTable();
			if (target != null && recordOperator.g(target))
			{
				recordOperator.B(target);
			}
		}
		base.Release();
	}

	protected internal override IResultReader Execute()
	{
		// Any mode other than 0, 1 or 3 goes to ExecuteMultiple, so an unexpected value still runs
		// per-row statements.
		IResultReader result = ((mode == 0) ? ExecuteStatement() : ((mode == 1) ? ExecuteBulk() : ((mode != 3) ? ExecuteMultiple() : ExecuteBatchManager())));
		return result;
	}

	protected internal IResultReader ExecuteStatement()
	{
		CommandExecutor executor = t();
		IResultReader result = null;
		try
		{
			// The prepared execution object in dll is rebuilt only when dll or dlm is missing, and
			// dlr is refreshed alongside it.
			if (dll == null || dlm == null)
			{
				dlr = NS();
				dll = sE(executor, new ExecutionRequest(dln, dlo, null, q()));
			}
			result = executor.wk(dll, base.T, w);
		}
		catch (Exception ex)
		{
			// On failure, one row is recorded before rethrowing: "false", null, the exception
			// text, null, "0", then nulls up to the operator's column count. For example, a count
			// of 7 gets two trailing nulls.
			if (base.F.so("UpdateLastResultInfo", false))
			{
				if (!HasRowSource())
				{
					RecordOperator recordOperator = base.F.GZ();
					EnsureTransaction();
					int columnCount = recordOperator.t().IE();
					ArrayValue values = new ArrayValue();
					values.Add("false");
					values.Add(null);
					values.Add(StringHelper.DV(ex));
					values.Add(null);
					values.Add("0");
					for (; values.O() < columnCount; values.Add(null))
					{
					}
					recordOperator.t(RecordOperator.dlf, values);
				}
			}
			throw;
		}
		finally
		{
			// Runs whether or not execution threw, releasing the target table only if the
			// operator's g check holds for it.
			if (C && HasRowSource())
			{
				RecordOperator recordOperator = base.F.GZ();
				OperationRequest target = GetTargetTable();
				if (target != null && recordOperator.g(target))
				{
					recordOperator.B(target);
				}
			}
		}
		// InvalidateCache follows a successful run. If anything here throws, the reader is closed,
		// with any error from closing ignored, so the result is not leaked before the exception
		// propagates.
		try
		{
			InvalidateCache();
			return result;
		}
		catch (Exception)
		{
			if (result != null)
			{
				try
				{
					result.Fa();
				}
				catch (Exception)
				{
				}
			}
			throw;
		}
	}

	protected internal override void Complete()
	{
		// A row-source insert gets EnsureTransaction before base completion.
		if (HasRowSource())
		{
			EnsureTransaction();
		}
		base.Complete();
	}

	protected internal override void Prepare()
	{
		if (!base.F.Ni())
		{
			Nm();
			if (ProcessColumns())
			{
				dlr = NS();
			}
			// ValidateNotView runs only when dlt is true.
			if (dlt)
			{
				ValidateNotView();
			}
			if (base.F.sH(ConfigKey.WillInsertGetStatement, false))
			{
				CheckReadOnlyColumns(dln.xM(), GetColumns(base.V()));
			}
			// The mode is chosen only when HasRowSource is false. An ExecutionMode value not
			// matching any of the four names leaves mode unchanged, which is 0 unless it was set
			// before.
			if (!HasRowSource())
			{
				if (StringHelper.Tm(base.F.@in(ConfigKey.ExecutionMode)))
				{
					mode = GetInsertMode(base.V(), dln.t());
					return;
				}
				string executionMode = base.F.@in(ConfigKey.ExecutionMode);
				if (StringHelper.hJ(executionMode, "NONE"))
				{
					mode = 0;
				}
				else if (StringHelper.hJ(executionMode, "BULK"))
				{
					mode = 1;
				}
				else if (StringHelper.hJ(executionMode, "MULTIPLE"))
				{
					mode = 2;
				}
				else if (StringHelper.hJ(executionMode, "BATCH_MANAGER"))
				{
					mode = 3;
				}
			}
		}
	}

	protected internal override void Validate()
	{
		base.Validate();
		// Equivalent to: the "readonly" flag is set and Ni is false.
		if (!(!base.F.so("readonly", false) || base.F.Ni()))
		{
			throw MessageFormatter.O("ExecuteException", "The read-only data source supports only SELECT queries.");
		}
		if (M && !base.F.iV(Capability.W) && dln.xM() != null)
		{
			throw MessageFormatter.O("InsertStatement", "The provider does not allow the \"{0}\" operation.", "INSERT");
		}
		// A row-source insert that IsBulkInsert rejects is refused outright.
		if (!base.F.Ni() && HasRowSource() && !IsBulkInsert())
		{
			throw MessageFormatter.O("", MessageFormatter.S("Batch operations are not supported."));
		}
	}

	protected internal override IResultReader BuildResult(IResultReader reader)
	{
		reader = base.BuildResult(reader);
		ResultSetBuilder builder = base.F.GI();
		builder.q(dlr, dln, reader);
		// Writes one success row per builder row: "true", three nulls, the builder's t() value as
		// text, and then, for operator columns from index 5 on, the row's value looked up by that
		// column's R() name.
		if (base.F.so("UpdateLastResultInfo", false))
		{
			if (!HasRowSource())
			{
				EnsureTransaction();
				RecordOperator recordOperator = base.F.GZ();
				ItemList<OperationContext> rows = builder.O();
				for (int i = 0; i < rows.IE(); i++)
				{
					OperationContext row = rows.rL(i);
					ArrayValue values = new ArrayValue();
					values.Add("true");
					values.Add(null);
					values.Add(null);
					values.Add(null);
					values.Add(builder.t() + "");
					ItemList<ResultColumn> columns = recordOperator.t();
					for (int j = 5; j < columns.IE(); j++)
					{
						values.Add(row.ar(columns.rL(j).R()));
					}
					recordOperator.t(RecordOperator.dlf, values);
				}
			}
		}
		int affected;
		// Fa runs in finally, so it runs even when Fx throws. Fx's value becomes the returned
		// count.
		try
		{
			affected = reader.Fx();
		}
		finally
		{
			reader.Fa();
		}
		return new ResultFactory(base.F, null).W(affected).m();
	}

	public override bool ProcessColumns()
	{
		if (!base.F.Ni())
		{
			BitColumnNormalizer normalizer = new BitColumnNormalizer(base.F);
			if (base.F.so("AllowNormalizeBitAsBool", false))
			{
				normalizer.d(GetColumns(base.V()));
			}
			if (normalizer.Fk(dln))
			{
				i(dln);
			}
		}
		string[] columnNames = (NI() ? ((string[])base.p.Fx(ConfigKey.ColumnNames)) : ColumnCollection.x);
		ColumnCollection collection = ColumnCollection.X(columnNames);
		d(dln, collection);
		// The non-short-circuit | makes base.ProcessColumns run even when the collection's pk() is
		// already true.
		return collection.pk() | base.ProcessColumns();
	}

	protected internal virtual bool HasRowSource()
	{
		// True only when dln, its xM() and that object's O() are all non-null; this decides
		// whether the row-source handling in Release, Complete and Validate applies.
		return dln != null && dln.xM() != null && dln.xM().O() != null;
	}

	protected internal virtual OperationRequest GetTargetTable()
	{
		OperationRequest result;
		if (dln != null && dln.xM() != null && dln.xM().O() != null)
		{
			Payload holder = dln.xM().O();
			result = holder.Ix();
		}
		else
		{
			result = null;
		}
		return result;
	}

	protected internal virtual bool IsBulkInsert()
	{
		// A "General" DriverType counts as bulk regardless of the table's listed features.
		return StringHelper.hJ("General", base.F.@in(ConfigKey.DriverType)) || StringHelper.hu(base.F.iM(dln.t()), "BULK_INSERT");
	}

	protected internal virtual string BuildInsertSelectSql(ColumnSet<ColumnDef> columns, ResultColumn[] resultColumns)
	{
		SqlDialect dialect = SqlDialect.q();
		string columnList = dialect.HR(columns);
		TextBuilder builder = new TextBuilder();
		// For columns a and b, the result is INSERT INTO <target> (a, b) SELECT a, b FROM
		// <source>, with the source name derived from dlr by TableNameHelper.R.
		builder.Lc("INSERT INTO ").Lc(dialect.Hz(dlr)).Lc(" (")
			.Lc(columnList)
			.Lc(") ")
			.Lc("SELECT ")
			.Lc(columnList)
			.Lc(" FROM " + dialect.Hz(TableNameHelper.R(dlr)));
		return builder.ToString();
	}

	protected internal virtual int GetInsertMode(SchemaProvider schema, SqlStatement statement)
	{
		if (statement is RowSource rowSource)
		{
			ColumnSet<BaseNode[]> rows = rowSource.d();
			// Zero or one row gives mode 0. With three rows, "General" gives 3, another
			// bulk-capable driver gives 1, and anything else gives 2. The "General" test comes
			// first because IsBulkInsert would also accept it.
			if (rows.g() <= 1)
			{
				return 0;
			}
			if (StringHelper.hJ("General", base.F.@in(ConfigKey.DriverType)))
			{
				return 3;
			}
			if (IsBulkInsert())
			{
				return 1;
			}
			return 2;
		}
		return 0;
	}

	protected internal void ValidateNotView()
	{
		// IgnoreChecks skips the check entirely; otherwise any unique key returned for dlr makes
		// the insert fail.
		if (base.F.ia(ConfigKey.IgnoreChecks))
		{
			return;
		}
		if (dlr != null)
		{
			IConnectionProperties[] keys = GetUniqueKeys(base.V());
			if (keys != null && keys.Length > 0)
			{
				throw MessageFormatter.O("Statement", "Views cannot be inserted, updated or deleted.");
			}
		}
	}

	protected internal virtual int GetBatchSize()
	{
		if (batchSize == 0)
		{
			// If SettingsReader.V returns 0, the value is not retained and is recomputed on every
			// call.
			batchSize = SettingsReader.V(base.F, 1);
		}
		return batchSize;
	}

	protected internal ResultColumn[] GetColumns(SchemaProvider schema)
	{
		if (cachedColumns == null)
		{
			cachedColumns = schema.MI(dlr.R(), dlr.f(), dlr.O());
		}
		return cachedColumns;
	}

	protected internal IResultReader ExecuteWithParameters(SqlQuery query, CommandInfo parameters)
	{
		SqlStatement statement = query.t();
		// The statement is re-rendered through the dialect before binding, and dll is replaced by
		// the new execution object.
		query = SqlQuery.X(SqlDialect.q().IJ(statement));
		QE(query);
		if (parameters != null && parameters.g() > 0)
		{
			K(query, parameters, base.p.GN());
		}
		CommandExecutor executor = t();
		ExecutionRequest request = new ExecutionRequest(query, e(), null, null);
		dll = sE(executor, request);
		return executor.wk(dll, parameters, B());
	}

	protected internal void EnsureTransaction()
	{
		RecordOperator recordOperator = base.F.GZ();
		// Every write under RecordOperator.dlf is preceded by this call: f(dlf) when g(dlf) holds,
		// otherwise K().
		if (recordOperator.g(RecordOperator.dlf))
		{
			recordOperator.f(RecordOperator.dlf);
		}
		else
		{
			recordOperator.K();
		}
	}

	protected internal IResultReader ExecuteInsert(SqlQuery query, CommandInfo parameters)
	{
		EnsureTransaction();
		ExecuteWithParameters(query, parameters).Fa();
		OperationResult results = base.F.GZ().S(RecordOperator.dlf);
		int total = 0;
		int successIndex = results.QY("Success");
		int affectedIndex = results.QY("AffectedRows");
		// Only rows with Success true are counted, each adding its AffectedRows, or 1 when that
		// value is not positive. For example, rows (true, 3), (true, 0) and (false, 5) give 4.
		while (results.Nc())
		{
			int affected = StringHelper.hC(results.Qu(affectedIndex), 1);
			if (StringHelper.hV(results.Qu(successIndex), false))
			{
				total += ((affected > 0) ? affected : 1);
			}
		}
		return new ResultFactory(base.F, null).W(total).m();
	}

	protected internal IConnectionProperties[] GetUniqueKeys(SchemaProvider schema)
	{
		if (dlr == null)
		{
			return null;
		}
		string catalog;
		// An empty part of dlr falls back to the connection's own catalog or schema, and an empty
		// fallback becomes null.
		if (!StringHelper.Tm(dlr.R()))
		{
			catalog = dlr.R();
		}
		else
		{
			catalog = ((ConnectionSettings)base.p).Gw();
			if (catalog != null && catalog.Length == 0)
			{
				catalog = null;
			}
		}
		string schemaName;
		if (!StringHelper.Tm(dlr.f()))
		{
			schemaName = dlr.f();
		}
		else
		{
			schemaName = base.p.GM();
			if (schemaName != null && schemaName.Length == 0)
			{
				schemaName = null;
			}
		}
		return schema.Mb(catalog, schemaName, dlr.O());
	}

	private IResultReader ExecuteBatchManager()
	{
		TableMetadata table = base.F.iC(dln.t());
		RowSource rowSource = dln.xM();
		ColumnSet<ColumnDef> columns = rowSource.IZ();
		ResultColumn[] schemaColumns = null;
		try
		{
			schemaColumns = GetColumns(base.V());
		}
		catch (Exception ex)
		{
			if (useSchemaFallback)
			{
				try
				{
					schemaColumns = BuildColumnsFromValues(rowSource.IZ());
				}
				catch (Exception)
				{
					throw ex;
				}
			}
			else
			{
				throw ex;
			}
		}
		// matched[i] lines up with the i-th inserted column only when each column name matches
		// exactly one schema column.
		ResultColumn[] matched = MatchColumns(columns, schemaColumns);
		ColumnSet<BaseNode[]> rows = rowSource.d();
		TextBuilder builder = new TextBuilder();
		SqlDialect dialect = SqlDialect.q();
		// For columns a and b this yields INSERT INTO <table> (a, b) VALUES (@a, @b), with one
		// placeholder per column name.
		builder.Lc("INSERT INTO ").Lc(dlr.i()).Lc(" (")
			.Lc(dialect.HR(columns))
			.Lc(") VALUES (");
		for (int index = 0; index < columns.g(); index++)
		{
			if (index != 0)
			{
				builder.Lc(", ");
			}
			builder.Lc("@" + columns.i(index).g());
		}
		builder.Lc(")");
		SqlQuery sql = SqlQuery.X(builder.ToString());
		int affected = 0;
		int rowCount = rows.g();
		for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
		{
			CommandInfo parameters = new CommandInfo(rowCount);
			BaseNode[] rowValues = rows.i(rowIndex);
			for (int i = 0; i < rowValues.Length; i++)
			{
				object value = rowValues[i].pc().j();
				parameters.Add(new ParameterBinding(columns.i(i).g(), matched[i].m(), value));
			}
			table.Ms(sql, parameters);
			// Each row slot is nulled once its parameters are queued, and the row set is cleared
			// after the loop, so the rows cannot be processed again.
			rows.h(rowIndex, null);
			if (usePreBuildParameters)
			{
				parameters.Clear();
			}
		}
		rows.Clear();
		try
		{
			// Per-entry counts are summed, but the first non-null kF error is thrown instead. kw
			// runs in finally either way.
			int[] counts = table.kM();
			if (counts != null)
			{
				for (int j = 0; j < counts.Length; j++)
				{
					Exception error = table.kF(j);
					if (error != null)
					{
						throw error;
					}
					affected += counts[j];
				}
			}
		}
		finally
		{
			table.kw();
		}
		return new ResultFactory(base.F, null).W(affected).m();
	}

	private IResultReader ExecuteBulk()
	{
		RowSource rowSource = dln.xM();
		OperationRequest target = dlr;
		ColumnSet<ColumnDef> columns = rowSource.IZ();
		RecordOperator recordOperator = base.F.GZ();
		ValueConverter converter = base.F.GY();
		ResultColumn[] schemaColumns = null;
		try
		{
			schemaColumns = GetColumns(base.V());
		}
		catch (Exception ex)
		{
			if (useSchemaFallback)
			{
				try
				{
					schemaColumns = BuildColumnsFromValues(rowSource.IZ());
				}
				catch (Exception)
				{
					throw ex;
				}
			}
			else
			{
				throw ex;
			}
		}
		try
		{
			// The target is registered with the matched columns, and the finally block's B and l
			// calls run even if row loading or the INSERT ... SELECT fails.
			recordOperator.O(target, MatchColumns(rowSource.IZ(), schemaColumns));
			ElementMap columnMap = new ElementMap();
			int position = 0;
			using ColumnEnumerator<ColumnDef> enumerator = columns.X();
			while (enumerator.MoveNext())
			{
				ColumnDef current = enumerator.Current;
				// Lower-cased column names map to their positions, so that a gets 0 and b gets 1.
				columnMap.V(current.g().ToLower(), position++);
			}
			ColumnSet<BaseNode[]> rows = rowSource.d();
			for (int i = 0; i < rows.g(); i++)
			{
				BaseNode[] rowValues = rows.i(i);
				ArrayValue values = new ArrayValue();
				for (int j = 0; j < rowValues.Length; j++)
				{
					// Only ResultSet elements contribute values. Parameter-kind values become a
					// SettingsReader.y result sized by GetBatchSize; the rest go through the
					// converter.
					if (rowValues[j] is ResultSet)
					{
						Descriptor descriptor = rowValues[j].pc();
						if (ValueKind.Parameter == descriptor.V())
						{
							values.Add(SettingsReader.y(null, GetBatchSize()));
						}
						else
						{
							values.Add(converter.ie(descriptor.j()));
						}
					}
				}
				OperationContext row = BatchOptions.V();
				row.aE(true);
				row.aD(columnMap);
				row.aa(values);
				recordOperator.K(target, row);
			}
			// The loaded rows are then copied into the real table by one INSERT ... SELECT, and
			// the count comes from ExecuteInsert's recorded result rows.
			return ExecuteInsert(SqlQuery.X(BuildInsertSelectSql(columns, null)), null);
		}
		finally
		{
			recordOperator.B(target);
			recordOperator.l();
		}
	}

	private IResultReader ExecuteMultiple()
	{
		RowSource rowSource = dln.xM();
		ColumnSet<ColumnDef> columns = rowSource.IZ();
		ResultColumn[] matched = null;
		try
		{
			matched = MatchColumns(columns, GetColumns(base.V()));
		}
		catch (Exception ex)
		{
			if (useSchemaFallback)
			{
				try
				{
					matched = BuildColumnsFromValues(columns);
				}
				catch (Exception)
				{
					throw ex;
				}
			}
			else
			{
				throw ex;
			}
		}
		ColumnSet<BaseNode[]> rows = rowSource.d();
		TextBuilder builder = new TextBuilder();
		SqlDialect dialect = SqlDialect.q();
		builder.Lc("INSERT INTO ").Lc(dlr.i()).Lc(" (")
			.Lc(dialect.HR(columns))
			.Lc(") VALUES (");
		for (int index = 0; index < columns.g(); index++)
		{
			if (index != 0)
			{
				builder.Lc(", ");
			}
			builder.Lc("@" + columns.i(index).g());
		}
		builder.Lc(")");
		int affected = 0;
		int rowIndex = 0;
		int rowCount = rows.g();
		// One statement runs per row. Each reader is closed in finally before the next row, and
		// their counts are summed.
		while (rowIndex < rowCount)
		{
			BaseNode[] rowValues = rows.i(rowIndex);
			CommandInfo parameters = new CommandInfo();
			int valueIndex = 0;
			int valueCount = rowValues.Length;
			while (valueIndex < valueCount)
			{
				object value = rowValues[valueIndex].pc().j();
				parameters.Add(new ParameterBinding(columns.i(valueIndex).g(), matched[valueIndex].m(), value));
				valueIndex++;
			}
			IResultReader reader = null;
			try
			{
				reader = ExecuteWithParameters(SqlQuery.X(builder.ToString()), parameters);
				affected += reader.Fx();
			}
			finally
			{
				reader?.Fa();
			}
			rowIndex++;
		}
		return new ResultFactory(base.F, null).W(affected).m();
	}

	private ResultColumn[] MatchColumns(ColumnSet<ColumnDef> columns, ResultColumn[] schemaColumns)
	{
		ColumnSchema matches = new ColumnSchema();
		using (ColumnEnumerator<ColumnDef> enumerator = columns.X())
		{
			while (enumerator.MoveNext())
			{
				ColumnDef current = enumerator.Current;
				ResultColumn[] candidates = schemaColumns;
				// Every schema column whose R() name matches is appended, so the output follows
				// the inserted-column order and can contain duplicates or skip columns.
				foreach (ResultColumn column in candidates)
				{
					if (StringHelper.hJ(current.g(), column.R()))
					{
						matches.e(column);
					}
				}
			}
		}
		return matches.t();
	}

	private ResultColumn[] BuildColumnsFromValues(ColumnSet<ColumnDef> columns)
	{
		ColumnSchema result = new ColumnSchema();
		TypeMapper2 typeMapper = base.F.QI();
		for (int index = 0; index < columns.g(); index++)
		{
			ColumnDef column = columns.i(index);
			Descriptor descriptor = column.pk().pc();
			string source = column.X();
			string columnName = column.g();
			// The source and the column name each fill two arguments; the type comes from the
			// column's descriptor, and typeMapper derives the second type argument from it.
			result.e(new ResultColumn(source, source, columnName, columnName, descriptor.W(), typeMapper.C(descriptor.W())));
		}
		return result.t();
	}

	private void InvalidateCache()
	{
		try
		{
			CacheHandle cache = base.F.GF().i(false);
			cache?.X(StringHelper.Au(dlr.O()));
		}
		catch (Exception ex)
		{
			// A cache failure is only logged, with level 4 under "META", and does not affect the
			// insert result.
			base.F.wo(global::MessageFormatter.d("Cache failed: {0}", StringHelper.DV(ex)), 4, "META", "Cache ");
		}
	}

	private static void CheckReadOnlyColumns(RowSource rowSource, ResultColumn[] schemaColumns)
	{
		// A missing row source or schema column list skips the check.
		if (rowSource == null || schemaColumns == null)
		{
			return;
		}
		using (ColumnEnumerator<ColumnDef> enumerator = rowSource.IZ().X())
		{
			while (enumerator.MoveNext())
			{
				ColumnDef current = enumerator.Current;
				ResultColumn[] candidates = schemaColumns;
				foreach (ResultColumn column in candidates)
				{
					// The first inserted column matching a schema column whose Lo() is true raises
					// the exception.
					if (StringHelper.hJ(current.g(), column.R()) && column.Lo())
					{
						throw MessageFormatter.O("ReadOnlyException", "Column [{0}] could not be inserted. This column is read-only.", current.g());
					}
				}
			}
		}
	}
}
