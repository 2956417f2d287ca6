using System;

namespace SalesforceConnector
{
    // Sliced queries executor
    //	 Execute pushed query slice by slice and unite all into single result.
    class PushdownQueryTranslator : GtI<MetadataRow>
    {
		private IQueryStage provider;
		private GWJ resolver;
        private bool isOwnProvider;
        private bool manualParams;
		private bool isReading = false;

		// Constructor
		internal PushdownQueryTranslator(IQueryStage produced, GWJ resolver, EntityDefinition pushSch, QueryOperation source_prv, GdG execCtx) :
			base(pushSch, source_prv, execCtx)
		{
			provider = produced;
			this.resolver = resolver;
			isOwnProvider = (source_prv == QueryOperation.EvdeFenProvider);
			manualParams = resolver.AN().YV(SettingKey.MANUAL_PARAMS_PROP_NAME, false);
		}

		// Get result descriptor of the pushed query and return a full set of pushable fields
		protected override ColumnDescriptor[] GetResultColumns(MetadataRow q, GdH executor)
		{
			ColumnDescriptor[] ret = q.GetColumns();
			return ret;
		}

		// Close the pushed query
		protected override void ReleaseResult(MetadataRow q)
		{
			if (q != null)
				q.Release();
		}

		// Execute the pushed query and return a result set it will be produced
		protected override MetadataRow ComposeQuery(GdH executor, EntityDefinition push_stmt, ColumnDescriptor[] result_fields, GXk cur_set, int start_behavior)
		{
			string __tracing_msg = !FilterStage.evq ? "" : "Composing query to push into '" + provider + "'";

			bool isPushedJoin = false;
			IOffsetExpression opush_stmt = null;

			// Detect what to push
			if (push_stmt.d() != null)
			{	// Pivot-query
				opush_stmt = executor.YP(isOwnProvider, push_stmt, resolver.AN())[0].L();

				// Create user expressions and use it as pivot source
				string[] ufa = BuildPivotNames(opush_stmt.PB(), push_stmt, executor, result_fields, cur_set);
				opush_stmt = executor.YD(opush_stmt, push_stmt, ufa);

				if (opush_stmt != null && FilterStage.evq)
					__tracing_msg = "*** Construct and execute internal "
						+ ((push_stmt.d().x() == PAY.Pivot) ? "pivot" : "unpivot")
						+ " query ***\n\t" + opush_stmt;
			}
			else if (push_stmt.v() != null)
			{
				string joinName = push_stmt.U();
				if (!GSL.W(joinName) && joinName.StartsWith("mj1234567890"))
				{
					isPushedJoin = true;
				}
				else
				{	// Join-query
					opush_stmt = executor.YP(isOwnProvider, push_stmt, resolver.AN())[0].L();
				}
				if (FilterStage.evq)
					__tracing_msg = isPushedJoin ? "*** Pushing join ***" : "*** Executing nested join ***";
			}
			else if (push_stmt.am())
			{	// Stored procedure or table-function
				if (FilterStage.evq)
					__tracing_msg = "*** Executing TVF-query ***";
			}
			else
			{	// Compose and execute primary/subqueries
				opush_stmt = push_stmt.t();
				if (opush_stmt != null)
				{
					if (FilterStage.evq)
						__tracing_msg = "*** Executing sub-query ***\n\t" + opush_stmt;
					// Check up schema-only optimization
					if (start_behavior != 2)
					{
						executor.Pr(push_stmt);
						if (executor.Pq(push_stmt))
						{
							start_behavior = 2;
							if (FilterStage.evq)
								__tracing_msg =
									"*** Executing sub-query (schema-only detected) ***\n\t"
									+ opush_stmt;
						}
					}
				}
			}  // Processing of primary queries

			// Execution zone
			MetadataRow result_set = null;
			System.Exception error = null;
			try
			{
				FilterStage.t(__tracing_msg);
				if (opush_stmt != null && (opush_stmt is DescribeProvider || opush_stmt is PSd || opush_stmt is GJV)
					)
				{
					// User-defined command statement, join etc.
					result_set = ExecuteSubquery(opush_stmt, cur_set, start_behavior, executor);
				}
				else
				{	// Column list with needed where- and order-clauses
					result_set = ExecutePushedQuery(push_stmt, executor, start_behavior);
				}
			}
			catch (System.Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				FilterStage.U(error, result_set);
			}
			return result_set;
		}

		// Create valid expression names (required for pivot mode)
		private string[] BuildPivotNames(EnumerableList<FieldDescriptor> items, EntityDefinition sch, GdH eh, ColumnDescriptor[] lu, GXk lk)
		{
			bool isStarProj = (sch.d().x() == PAY.Pivot);
			if (!isStarProj)
			{	// Check up * symbols - not possible to
				// build pivot by * symbol in general case
				foreach (FieldDescriptor si in items)
				{
					if (si is CountStarField || GSL.v(si.j(), "*"))
					{
						isStarProj = true;
						break;
					}
				}
			}
			// Get columns list.
			ColumnDescriptor[] res_set;
			if (isStarProj)
			{
				if (sch.aa())
				{	// No columns entrys exist in push-statement, so - use metatada to build expressions
					res_set = resolver.AN().eN(sch.m(), sch.a(), sch.U());
				}
				else
				{
					EntityDefinition mock_sch = new EntityDefinition(sch.m(), sch.a(), sch.U(), sch.n(), sch.g(), sch.v(), sch.t(),
						sch.R(), sch.Q(), null);
					MetadataRow rs = this.ComposeQuery(eh, mock_sch, lu, lk, 2);
					res_set = rs.GetColumns();
				}
			}
			else
			{	// Sub-mocking is not expected
				res_set = null;
			}

			// Rename invalid expressions
			string[] ret_lst;
			if (res_set != null)
			{
				ret_lst = new string[res_set.Length];
				// Prepare pivot names
				System.Collections.Generic.HashSet<string> exp_names =
					new System.Collections.Generic.HashSet<string>();
				for (int i = 0; i < res_set.Length; i++)
				{
					ColumnDescriptor column = res_set[i];
					string exp_name =
						GSL.W(column.De()) ? column.Q() : column.De();
					string exp_lower_name = exp_name.ToLower();
					if (exp_names.Contains(exp_lower_name))
					{
						GJP.p(exp_name, new EntityDefinition(sch.d().E()));
					}
					exp_names.Add(exp_lower_name);
					ret_lst[i] = exp_name;
				}
			}
			else
			{
				// No expressions found
				ret_lst = null;
			}
			return ret_lst;
		}

		// Execute pushed query and fetch all data
		private MetadataRow ExecutePushedQuery(EntityDefinition push_stmt, GdH eh, int start_behavior)
		{
			if (GWL.O(push_stmt))
				return GWL.f();
			if (GSq.E(push_stmt))
				return GSq.v(push_stmt.R());

			ISettingsReader res = resolver.AN();
			ExecutionResult[] push_set = eh.YP(isOwnProvider, push_stmt, res);

			string __tracing_msg;

			// Optimize pushed query - rework no-data execution to schema-only execution
			if (eh.Pq(push_stmt))
			{
				// No-data processing is expected
				if (push_stmt.aa())
				{	// No columns given - so, since no-data assumed we can
					// assume that we can handle schema-only request
					if (FilterStage.evq)
					{
						__tracing_msg = push_set.Length > 1 ?
							"!!! Sliced pushed query suppressed because the empty resultset is expected." +
							" Metadata request only !!!"
							: "!!! Pushed query suppressed because the empty resultset is expected." +
							" Metadata request only !!! -> \n\t" + push_set[0].L();
						FilterStage.S(__tracing_msg);
					}

					ColumnDescriptor[] metaColumns = res.eN(push_stmt.m(), push_stmt.a(), push_stmt.U());
					return CreateEmptyResult((ColumnDescriptor[])ObjectDescriptorFactory.v(metaColumns));
				}
				else
				{
					// We have to keep the pushed query, but we can optimize it by schema-only mode
					start_behavior = 2;	// Schema only
					if (FilterStage.evq)
					{
						__tracing_msg = "!!! Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because" +
							" the empty resultset is expected !!! -> \n\t" + push_set[0].L();
						FilterStage.S(__tracing_msg);
					}
				}
			}

			QueryParameters rpl = eh.Pl(push_stmt);	// Query parameters
			bool include_hidden = eh.PG(push_stmt);

			MetadataRow result_set;
			if (push_set.Length > 1)
			{	// Sliced query - make a specialized metatable it will be represents
				// a chains of partial result sets
				GJE tmp = new GJE();
				if (FilterStage.evq)
					FilterStage.S("*** Sliced! Composing united resultset with ");
				for (int i = 0; i < push_set.Length; i++)
				{
					ExecutionResult stmt_slice = push_set[i];
					if (FilterStage.evq)
						System.Console.Out.WriteLine("\t\tslice (" + i + ") >>> " + stmt_slice.i());
					tmp.L(stmt_slice.L());
				}
				result_set = CreateSlicedResult(tmp, rpl, start_behavior, eh, include_hidden);
			}
			else
			{
				if (start_behavior != 2)
				{
					// Check up on audit-keyword processing mode
					object auditInfo = eh.qe().Ao().f(push_stmt);
					if (auditInfo is GJq auditMode && auditMode.K())
					{
						GJV jx = new GJC(auditMode.W());
						jx.L(push_set[0].L());
						if (FilterStage.evq)
							FilterStage.S("*** Slicing the pushed query vertically *** -> \n\t" + push_set[0].L());
						MetadataRow set = ExecuteVerticalSlicing(jx, rpl, start_behavior, eh, include_hidden);
						if (set != null)
						{   // Continue using this result
							result_set = set;
							return result_set;
						}
						else
						{   // Force normal execution
							FilterStage.S("*** (Warning!) Slicing the pushed query vertically did not succeed *** -> \n\t"
								+ push_set[0].L());
						}
					}
				}

				// Single query - use primary set to make a single-item reference
				GWb statement = resolver.Yo(eh.qe().Aq(), push_set[0], eh.qe().AZ());
				if (FilterStage.evq)
					FilterStage.S("*** Pushed query " + ((start_behavior == 2) ? "(schema only) " : "") +"*** -> \n\t"
						+ ( (push_set[0].L()?.ToString() ?? push_set[0].y())) );
				resolver.rJ(statement);

				if (include_hidden)
				{
					result_set = resolver.JM(statement, rpl, start_behavior);
				}
				else
				{
					IQueryStage stage = isOwnProvider ? resolver.AB() : provider;
					// Try to force an alternative partner
					if (push_stmt.am())
					{
						if (GJP.H(push_stmt))
						{
							statement.Ts(true);
						}
						else 
						{
							string lx = "";
							IQueryStage alternateStage;
							if (!res.Yh(lx, false))
							{
								alternateStage = new PWC(res, res.TT());
								result_set = alternateStage.JM(statement, rpl, start_behavior);
								return result_set;
							}
						}
					}
					result_set = stage.JM(statement, rpl, start_behavior);
				}
			}
			return result_set;
		}

		// Empty result with metadata only
		private MetadataRow CreateEmptyResult(ColumnDescriptor[] t)
		{
			MetadataRow ret = new PushdownQueryTranslator.StaticResultReader(t);
			return ret;
		}

		// Produce resultset that will be assembled from few(sliced) resultsets
		private MetadataRow CreateSlicedResult(GJV ab, QueryParameters jss, int op_spec, GdH proc, bool pp_spec)
		{
			SlicedResultSet ret_proc = new SlicedResultSet(ab.U(), provider, resolver, jss, op_spec, proc, pp_spec);
			ret_proc.RewindToFirst();
			MetadataRow ret = ret_proc;
			return ret;
		}

		// Produce resultset using the audit-mode resolver (vertical slicing)
		private MetadataRow ExecuteVerticalSlicing(GJV stmt, QueryParameters parms, int start_behv, GdH eh, bool with_hidden)
		{
			GWb statement = resolver.Yo(eh.qe().Aq(), new ExecutionResult(stmt), null);
			MetadataRow set = eh.qe().Ao().n(statement, parms, start_behv, resolver, resolver.AN());
			return set;
		}

		// Get a key source for left join
		private GdI GetKeySource(IOffsetExpression relation, GdH proc)
		{
			GdI lk = proc.PA(relation);
			if (lk != null)
				lk.Q(proc);
			return lk;
		}
		private GdI GetKeySource(IOffsetExpression relation, GdH proc, GXk currentRow)
		{
			GdI key = proc.PA(relation);
			if (key != null)
			{
				key.j(currentRow);
			}
			return key;
		}

		// Manual parameters mode
		protected bool IsSchemaCheckEnabled()
		{
			return this.manualParams;
		}

		// Execute a user-defined command statement, join etc.
		protected MetadataRow ExecuteSubquery(IOffsetExpression snd_item, GXk cur_set, int start_behavior, GdH executor)
		{
			// Compose fields array
			QueryParameters parameters = new QueryParameters();
			foreach (IReportValue fld in snd_item.v())
			{
				Parameter prm_ref = new Parameter(fld.n(), fld.b(), fld.v());
				parameters.Add(prm_ref);
			}

			GWb ref_set = resolver.Yo(executor.qe().Aq(), new ExecutionResult(snd_item), null);

			bool partitionedPush = false;
			if (GU())
			{	// Parallel/Partitioned mode
				GdI key_result = (cur_set == null) ? GetKeySource(snd_item, executor) : GetKeySource(snd_item, executor, cur_set);
				if (key_result != null)
					ref_set.re(key_result);
				partitionedPush = true;
			}
			else
			{
				if (snd_item is GJY mockedQuery)
				{
					if (mockedQuery.n())
					{
						if (FilterStage.evq)
							FilterStage.S("*** Part of the mocked query pushed directly to provider  -> \n\t" + snd_item);
						MetadataRow ret = provider.JM(ref_set, parameters, 0);
						return ret;
					}
					partitionedPush = true;
				}
			}

			// Access to underlying provider
			MetadataRow result = resolver.Jo(ref_set, parameters, start_behavior, partitionedPush);
			return result;
		}

		// Redefined MetadataRow methods
		protected override void BeginReading(MetadataRow set)
		{
			set.StartFetch(GrI.exf);
			this.isReading = true;
		}

		protected override GXk FillParameters(MetadataRow set, GXk cur_item)
		{
			if (set == null || !this.isReading || !set.HasNextRow())
			{
				this.isReading = false;
				return null;
			}

			ColumnDescriptor[] columns = set.GetColumns();
			for (int j = 0; j < columns.Length; j++)
			{
				cur_item.PN(new GXA(set.GetValue(j), columns[j].b(), manualParams));
			}
			return cur_item;
		}

		protected override int GetRowIndex(MetadataRow set)
		{
			return (((MZt)set).uq(-1)) ? ((MZt)set).XA() : (-1);
		}

		protected override int AdvanceRow(MetadataRow set)
		{
			if (((MZt)set).Xo() && ((MZt)set).uq(-1))
			{
				this.isReading = true;
				return ((MZt)set).XA();
			}
			return (-1);
		}

		protected override void ApplyFilter(MetadataRow set, Muf rprt)
		{
			set.ApplyOptions(rprt);
		}


		#region Nested classes
		// Empty data set it will be returned as stub carrying metadata only
		private sealed class StaticResultReader : MetadataRow
		{
			// Store it
			private ColumnDescriptor[] columns;

			public StaticResultReader(ColumnDescriptor[] sourceColumns)
			{
				columns = sourceColumns;
				if (sourceColumns == null)
				{
					columns = new ColumnDescriptor[0];
				}
				else
				{	// Otherwise - remove internal fields
					ItemList<ColumnDescriptor> visibleColumns = new ItemList<ColumnDescriptor>();
					foreach (ColumnDescriptor column in sourceColumns)
					{
						if (GSL.v(column.FM("IsPseudoColumn"), "true"))
							continue;
						visibleColumns.Add(column);
					}
					// Modify collection only if removed some columns
					if (visibleColumns.Pk() < columns.Length)
					{
						columns = visibleColumns.x(typeof(ColumnDescriptor));
					}
				}
			}

			// Redefine API calls they will be always empty
			#region MetadataRow

			public bool IsCancelled()
			{
				return false;
			}
			public bool HasNextRow()
			{
				return false;
			}
			public bool StartFetch(int mode)
			{
				return false;
			}
			public void Release()
			{
			}
			public ColumnDescriptor[] GetColumns()
			{
				return columns;
			}
			public object GetValue(int t)
			{
				// No a rows, no a data
				object ret = null;
				return ret;
			}
			public object GetValueAt(int r, int c)
			{
				object D = null;
				return D;
			}
			public int GetColumnCount()
			{
				return columns.Length;
			}
			public int CountRows()
			{
				return 0;
			}
			public void ApplyOptions(Muf options)
			{
			}
			#endregion MetadataRow
		}
		#endregion Nested classes
    }

	// Modeless resultset chain
	// it will be support sliced mode
	sealed class SlicedResultSet : MetadataRow
	{
		private SlicedResultSet.SliceNode firstSlice;
		private SlicedResultSet.SliceNode currentSlice;
		private ColumnDescriptor[] columns;
		private GHW keyBuilder;

		public SlicedResultSet(ItemList<IOffsetExpression> stmts, IQueryStage prv, GWJ res, QueryParameters prm, int op_spec, GdH proc, bool pp_spec)
		{
			state = 1;
			this.keyBuilder = new GHW(proc.qe());
			SlicedResultSet.SliceNode node = new SlicedResultSet.SliceNode(prv, res, prm, op_spec, proc, pp_spec, true);
			this.firstSlice = node;
			foreach(IOffsetExpression stmt in stmts.S())
			{
				if( node.TryAddRow(stmt) )
				{
					continue;
				}
				node = node.SetNext(new SlicedResultSet.SliceNode(prv, res, prm, op_spec, proc, pp_spec, false));
				node.TryAddRow(stmt);
			}
		}

		private int state;

		#region MetadataRow
		public bool IsCancelled()
		{
			return false;
		}
		public bool HasNextRow()
		{
			while (currentSlice != null)
			{
				if (currentSlice.MoveNextResult()) return true;
				if (this.AdvanceSlice()) continue;
				break;
			}
			return false;
		}

		public bool StartFetch(int mode)
		{
			return (mode == -1) ? this.RewindToFirst() : false;
		}

		public void Release()
		{
			// Close locators
			this.keyBuilder.Clear();
			// Close body
			SlicedResultSet.SliceNode local_clc = firstSlice;
			while (local_clc != null)
			{
				// Do unconditional close and move forward
				local_clc.ResetResults();
				local_clc = local_clc.GetNext();
			}
		}

		public ColumnDescriptor[] GetColumns()
		{
			if (columns != null)
			{
				// Columns mapping had been cached
				return columns;
			}
			columns = firstSlice.GetColumns();
			return columns;
		}

		public object GetValue(int index)
		{
			return currentSlice.GetValue(index);
		}

		public object GetValueAt(int row, int column)
		{
			return currentSlice.GetValueAt(row, column);
		}

		public int GetColumnCount()
		{
			return (columns == null) ? 0 : columns.Length;
		}

		public int CountRows()
		{
			int total = 0;
			SlicedResultSet.SliceNode local_clc = firstSlice;
			while (local_clc != null)
			{
				// Accumulate all
				total += local_clc.CountResults();
				local_clc = local_clc.GetNext();
			}
			return total;
		}
		public void ApplyOptions(Muf rprt)
		{
			SlicedResultSet.SliceNode local_clc = firstSlice;
			while (local_clc != null)
			{
				// Do unconditional set and move forward
				local_clc.ApplyOptions(rprt);
				local_clc = local_clc.GetNext();
			}
		}
		#endregion MetadataRow

		// Rewind to the first slice, return true if data is present
		public bool RewindToFirst()
		{
			this.currentSlice = this.firstSlice;
			return (this.firstSlice != null) ? this.firstSlice.RunAndRewind(this.keyBuilder) : false;
		}
		// Move to the next slice, return true if data is present
		public bool AdvanceSlice()
		{
			this.currentSlice.ClearResults();
			this.currentSlice = this.currentSlice.LinkNextSlice();
			return (this.currentSlice != null) ? this.currentSlice.RunAndRewind(this.keyBuilder) : false;
		}


		public static bool isAsyncSlicing = false;

		// Wait timeout multiplier (ms) used while waiting for completed slices
		public static int WaitMultiplierMs = 1000;

		// Entry descriptor it will be holds the partial execution result
		sealed class SliceNode
		{
			// Node lists
			private ItemList<IOffsetExpression> statements = new ItemList<IOffsetExpression>();
			private ItemList<GXk> rows = new ItemList<GXk>();
			private bool isCompleted = false;
			private GWJ resolver;
			private IQueryStage provider;
			private QueryParameters parameters;
			private int behavior;
			private GdH executor;
			private ColumnDescriptor[] columns;
			private SlicedResultSet.SliceNode next;
			private bool useKeySet;

			// Grouping-by key columns (1 marks a key column)
			private int[] groupingColumns = null;	// Empty grouping by default
			private bool throwsKeyNotFound;
			private bool detectGrouping = false;
			private bool isParallel;
			private int rowIndex = -1;
			private int maxSliceSize = 10;

			public SliceNode(IQueryStage knl, GWJ gets, QueryParameters pms, int op_spec, GdH executor, bool try_key_set, bool calc_key_sz)
			{
				resolver = gets;
				provider = knl;
				parameters = pms;
				behavior = op_spec;
				this.executor = executor;
				useKeySet = try_key_set;
				// Detect grouping columns on the first result
				detectGrouping = calc_key_sz;
				// Detect if relation set may be executed in parallel
				GWf settings = resolver.Ah();
				if (settings != null)
				{
					isParallel = settings.c();
					// Limit relations count
					this.maxSliceSize = settings.y();
				}
				// Detect if a missing key must be thrown
				throwsKeyNotFound = resolver.AN().Yh("ThrowsKeyNotFound", false);

				// Clear queue descriptor
				next = null;
			}

			// Execute a single slice
			private MetadataRow ExecuteSlice(IOffsetExpression stmt, int index)
			{
				// Resolve partner
				GWb statement = resolver.Yo(executor.qe().Aq(), new ExecutionResult(stmt), executor.qe().AZ());
				MetadataRow result;
				try
				{
					if (!this.useKeySet)
					{
						result = resolver.JM(statement, parameters, this.behavior);
					}
					else
					{
						// Slice by slice: assign key list using alternate resolver
						result = (SlicedResultSet.isAsyncSlicing)
							? resolver.Jo(statement, parameters, this.behavior, false)	// Sliced
							: this.ExecuteSingleSlice(statement, index++);			// Singleton
					}
				}
				catch(ConfigurationError ex)
				{
					bool isKeyNotFound = SafeStringUtil.tL(ex, typeof(OrderItemException));
					if (isKeyNotFound && !this.throwsKeyNotFound)
						return null;
					else
						// Re-throw an exception
						throw;
				}
				return result;
			}

			// Load rows of a slice result
			private void LoadRows(IOffsetExpression snd_item, MetadataRow q, GHW keyz)
			{
				try
				{
					if (columns == null)
					{
						// First resultset - determine a common columns list
						columns = q.GetColumns();
						// Determine grouping-by columns set
						this.DetectGroupingColumns(snd_item);
						// Trace grouping by
						if (FilterStage.evq)
						{
							if (groupingColumns != null)
							{
								QueryTextBuilder keyNames = new QueryTextBuilder();
								for (int i = 0; i < columns.Length; i++)
								{
									if (columns[i].jr())
									{
										if (keyNames.p() > 0)
											keyNames.GD("|");
										keyNames.GD((columns[i].Q()));
									}
								}
								System.Console.Out.WriteLine("*** Sliced result set will be grouped by key value: "
									+ keyNames + " ***");
							}
							else
							{
								System.Console.Out.WriteLine("*** Sliced result set will be fully united " +
									"[unknown key value to group by] ***");
							}
						}
					}
					GXk row;
					while (q.HasNextRow())
					{
						if (groupingColumns != null)
						{
							row = keyz.y(q, groupingColumns);
							if (row == null)
							{	// Filter NULL-key value
								continue;
							}
						}
						else
						{
							row = keyz.L(q);
						}
						this.rows.Add(row);
					}
				}
				finally
				{
					q.Release();
				}
			}

			// Execute slices one after another
			private void LoadSequentially(GHW keyz)
			{
				for (int i = 0; i < this.statements.Pk(); i++)
				{
					IOffsetExpression stmt = this.statements.lM(i);
					MetadataRow q = this.ExecuteSlice(stmt, i);
					if (q != null)
					{
						this.LoadRows(stmt, q, keyz);
					}
					// else: sub-query returns an error and a errors suppression
					// mode had been assigned
				}
			}
			// Execute parallel bodies
			private void LoadInParallel(GHW keyz)
			{
				// Create jobs
				SlicedResultSet.SliceNode.SliceWorkQueue queue = new SlicedResultSet.SliceNode.SliceWorkQueue();
				for (int i = 0; i < this.statements.Pk(); i++)
					queue.StartWorker(new SlicedResultSet.SliceNode.SliceWorkItem(i, this.statements.lM(i), this));

				// Execute
				ItemList<System.Exception> errors = null;
				for (; ; )
				{
					SlicedResultSet.SliceNode.SliceWorkItem item;
					try
					{
						item = queue.Dequeue();
						if (item == null)
							// Nothing to do
							break;	// Exit from loop
						else if (item.GetError() != null)
							throw item.GetError();

						// Copy resulting rows by items
						this.LoadRows(item.GetSourceRow(), item.GetResult(), keyz);
					}
					catch (System.Exception ex)
					{
						if (errors == null)
							errors = new ItemList<System.Exception>();
						errors.Add(ex);
					}
				}
				// Process exceptions, if exist
				if (errors != null)
				{
					QueryTextBuilder messages = new QueryTextBuilder();
					foreach (System.Exception ex in errors.S())
					{
						string msg = ex.Message;
						messages.GD(msg == null ? ex.ToString() : msg).GD("\n");
					}
					throw new System.Exception(messages.ToString());
				}
			}
			// Try slice subqueries one by one (singletons) or in parallel
			private void EnsureLoaded(GHW keyz)
			{
				// Slice could be processed before to create the snapshot,
				// so, no need to call every time, or if we already at eof
				if (this.rows.Pk() > 0 || this.isCompleted)
					return;

				if (FilterStage.evq)
					FilterStage.S("*** Slicing " + ((this.isParallel) ? "asynchronously" : "synchronously") + " ***");
				// Load content
				if (this.isParallel)
				{
					this.LoadInParallel(keyz);
				}
				else
				{	// Load one after another
					this.LoadSequentially(keyz);
				}
				// Mark as 'completed'
				this.isCompleted = (this.rows.Pk() == 0);
			}

			// Execute singleton
			private MetadataRow ExecuteSingleSlice(IStatement statement, int index)
			{
				if (FilterStage.evq)
				{
					FilterStage.S("*** Pushed query slice (" + index + ") *** " + statement.Vs().S().i());
				}
				MetadataRow result = provider.JM(statement, parameters, behavior);
				return result;
			}




			// Descriptor access
			public void ClearResults()
			{
				this.rows.Clear();
			}
			public SlicedResultSet.SliceNode SetNext(SlicedResultSet.SliceNode node)
			{
				this.next = node;
				return this.next;
			}

			public SlicedResultSet.SliceNode GetNext()
			{
				return this.next;
			}
			public bool TryAddRow(IOffsetExpression src)
			{
				if (this.maxSliceSize <= 0 || this.statements.Pk() < this.maxSliceSize)
				{
					this.statements.Add(src);
					return true;
				}
				return false;
			}

			public bool RunAndRewind(GHW keyz)
			{
				this.EnsureLoaded(keyz);
				// Reset to an initial state - first item will be selected
				this.rowIndex = -1;
				return true;
			}

			public bool MoveNextResult()
			{
				// Check
				if ((this.rowIndex + 1) < this.rows.Pk())
				{
					this.rowIndex++;
					return true;
				}
				return false;
			}

			public void ResetResults()
			{
				this.ClearResults();
			}

			public ColumnDescriptor[] GetColumns()
			{
				return this.columns;
			}
			public void ApplyOptions(Muf rprt)
			{
			}
			public object GetValue(int index)
			{
				return (this.rowIndex < this.rows.Pk()) ? this.rows.lM(this.rowIndex).lM(index).DC() : null;
			}
			public object GetValueAt(int row, int column)
			{
				object value = this.GetValue(row);
				return value;
			}
			public int CountResults()
			{
				return this.rows.Pk();
			}

			public SlicedResultSet.SliceNode LinkNextSlice()
			{
				if (this.next != null)
				{	// Set key references
					this.next.groupingColumns = this.groupingColumns;
				}
				return this.next;
			}

			private void DetectGroupingColumns(IOffsetExpression stmt)
			{
				if (!this.detectGrouping)
					return;

				this.groupingColumns = new int[this.columns.Length];

				// Determine key columns
				int keyCount = 0;
				for (int i = 0; i < this.columns.Length; i++)
				{
					if (this.columns[i].jr())
					{
						this.groupingColumns[i] = 1;
						keyCount++;
					}
				}
				if (keyCount <= 0)
				{	// no key columns were found
					this.groupingColumns = null;
					this.detectGrouping = false;
					return;
				}

				// Count columns
				int placedCount = 0;
				EntityDefinition entity = stmt.PN();
				ISettingsReader settings = this.resolver.AN();
				while (entity != null)
				{
					if (!entity.an())
					{
						ColumnDescriptor[] entityColumns = settings.eN(entity.m(), entity.a(), entity.U());
						foreach (ColumnDescriptor q in entityColumns)
						{
							if (q.jr())
								placedCount++;
						}
					}

					entity = entity.an() ? entity.g().S() : null;
				}
				// Reset if not all key columns had been placed
				// into resultsets by sub-queries
				if (keyCount != placedCount)
				{
					this.groupingColumns = null;
				}
				this.detectGrouping = false;
			}
			#region Nested classes
			sealed class SliceWorkItem
			{
				private int index;
				// Relation to be executed and ...
				private IOffsetExpression statement;

				// ... the node executing it
				private SlicedResultSet.SliceNode owner;
				private SlicedResultSet.SliceNode.SliceWorkQueue queue;
				// Store computed results
				private MetadataRow result = null;
				private System.Exception error = null;


				public SliceWorkItem(int index, IOffsetExpression statement, SlicedResultSet.SliceNode owner)
				{
					this.index = index;
					this.statement = statement;
					this.owner = owner;
				}

				// Execute the slice - job part
				public void Execute()
				{
					try
					{
						this.result = owner.ExecuteSlice(statement, index);
					}
					catch (System.Exception ex)
					{
						error = ex;
					}
					// Notify main job thread about the completed slice
					queue.Enqueue(this);
				}

				// Properties
				public System.Exception GetError()
				{
					return this.error;
				}
				public IOffsetExpression GetSourceRow()
				{
					return this.statement;
				}
				public MetadataRow GetResult()
				{
					return result;
				}
				public void SetQueue(SlicedResultSet.SliceNode.SliceWorkQueue workQueue)
				{
					this.queue = workQueue;
				}
			}

			// Parallel executor, one thread per slice
			sealed class SliceWorkQueue
			{
				// Use state lock
				private object syncRoot = new object();
				// Count of jobs it will be processed
				private int pendingCount = 0;
				// Completed jobs
				private System.Collections.Generic.Queue<SlicedResultSet.SliceNode.SliceWorkItem> completed =
					new System.Collections.Generic.Queue<SlicedResultSet.SliceNode.SliceWorkItem>();

				private static void WaitForSignal(object lockObject, int periods)
				{
					int timeout = periods * SlicedResultSet.WaitMultiplierMs;
					System.Threading.Monitor.Wait(lockObject, timeout);
				}

				private static void Signal(object lockObject)
				{
					System.Threading.Monitor.Pulse(lockObject);
				}

				// Launch a task it will be places it result into a completed queue
				public void StartWorker(SlicedResultSet.SliceNode.SliceWorkItem item)
				{
					item.SetQueue(this);
					System.Threading.Thread worker = new System.Threading.Thread(new System.Threading.ThreadStart(item.Execute));
					lock (this.syncRoot)
					{
						this.pendingCount++;
					}
					worker.Start();
				}

				// Collect next completed job
				public SlicedResultSet.SliceNode.SliceWorkItem Dequeue()
				{
					lock (this.syncRoot)
					{
						if (this.pendingCount <= 0)
							return null;
						try
						{
							// Waiting for any job end
							while (this.completed.Count == 0)
							{
								WaitForSignal(syncRoot, 1);
							}
							return this.completed.Dequeue();
						}
						finally
						{
							this.pendingCount--;	// Count jobs
						}
					}
				}

				// Save a completed job
				public void Enqueue(SlicedResultSet.SliceNode.SliceWorkItem item)
				{
					lock (this.syncRoot)
					{
						this.completed.Enqueue(item);
						Signal(syncRoot);
					}
				}
			}
			#endregion Nested classes
		}
	}
}
