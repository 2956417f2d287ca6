/*
 * Builds pivot columns for query results, and the filter clauses that pivot queries combine.
 * PivotAggregationSource turns a pivot call into one output column per listed pivot value.
 * PivotHeaderFactory's aggregate groups incoming key/value pairs into an ExpressionMap of buckets,
 * keyed by single-element lists from WrapAsFilter. PivotCellCursor reads such a map from the last
 * row it is given and fills each column from the matching bucket, or with zero or null.
 * PivotSqlBuilder evaluates a factory-supplied function over its linked children, while
 * PivotFilterSet and PivotFilterClause join SQL fragments that carry a three-state known truth
 * value. Prepare must run before cursors are opened or cells built, because it creates the cursor
 * and the column those steps read.
 */
namespace DataProvider
{
	/// <summary>
	/// A row source whose columns are the pivot values. The call's first argument names the
	/// aggregation and the remaining arguments are the values.
	/// </summary>
	internal sealed class PivotAggregationSource : RowSourceBase
	{
		/// <summary>
		/// True when the aggregation argument matches the count marker. Cells for missing pivot
		/// values then show a zero literal instead of null.
		/// </summary>
		private bool isCountAggregation;
		/// <summary>
		/// Text of call arguments 1..n-1, in argument order. This order fixes both the column order
		/// in CreateDescriptors and the key order in the cursor.
		/// </summary>
		private RecordList2<string> pivotValues;
		/// <summary>
		/// Created in Prepare and reused by every OpenCursor call, so each open overwrites the
		/// cells of the previous one.
		/// </summary>
		private PivotCellCursor cursor;

		/// <summary>
		/// Parsing runs in the constructor, so a malformed call fails here rather than at Prepare.
		/// </summary>
		public PivotAggregationSource(FunctionCall call, IExpression parent, RecordList2<QualifiedName> sources) : base(call.l(), parent)
		{
			ParsePivotValues(call);
		}

		private void ParsePivotValues(FunctionCall call)
		{
			int index;
			Expression argument;
			string value;
			string aggregation;
			// At least two arguments are needed: the aggregation plus one pivot value. For
			// example, arguments (agg, 'A', 'B') give pivotValues ["A", "B"].
			bool valid = call.GP() != null && !(call.GP().E() < 2);

			if (!valid)
			{
				throw new System.Exception("Wrong pivot data.");
			}

			pivotValues = new RecordList2<string>();
			index = 1;

			// Starts at 1 to skip the aggregation argument. Each argument is cast to SqlNode, so
			// any other expression type throws InvalidCastException.
			for (; index < call.GP().E(); index++)
			{
				argument = call.GP().p(index);
				value = ((SqlNode)argument).q();
				pivotValues.Add(value);
			}

			aggregation = ((SqlNode)call.GP().p(0)).q();
			// The comparison ignores case, so any casing of the marker selects count behaviour.
			this.isCountAggregation = StringHelper2.EqualsIgnoreCase(aggregation, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
		}

		/// <summary>
		/// Nodes whose text equals a pivot value (ignoring case) return early and never reach
		/// base.Link, so the pivot value literals are not linked as child sources. A null node is
		/// passed straight to the base.
		/// </summary>
		public override void Link(IBaseNode previous, IBaseNode node)
		{
			string value;
			bool check = node != null;

			if (check)
			{
				using (ItemEnumerator<string> values = pivotValues.CreateEnumerator())
				{
					for (; values.MoveNext(); )
					{
						value = values.Current;
						check = !StringHelper2.EqualsIgnoreCase(node.GetText(), value);

						if (!check)
						{
							return;
						}
					}
				}
			}

			base.Link(previous, node);
		}

		/// <summary>
		/// The base is prepared first so that GetDescriptors has the column descriptors the cursor
		/// is built from.
		/// </summary>
		public override void Prepare(ICompilationContext context)
		{
			base.Prepare(context);
			cursor = new PivotCellCursor(GetDescriptors(), pivotValues, this.isCountAggregation);
		}

		/// <summary>
		/// Empty override, so the base binding step does nothing for this source.
		/// </summary>
		protected override void OnBind(ICompilationContext context)
		{
		}

		/// <summary>
		/// Produces one descriptor per pivot value, in pivotValues order. Each copies its type and
		/// flag settings from the first child source and uses the value itself as its name. Throws
		/// when there are no child sources.
		/// </summary>
		protected override ConnectionSettings5[] CreateDescriptors()
		{
			IExpression[] children = GetChildSources();
			ConnectionSettings5 template;
			ConnectionSettings5[] descriptors;
			int index;
			string value;
			ConnectionSettings5 descriptor;
			ConnectionSettings5[] result;
			bool valid = children != null && !(children.Length < 1);

			if (!valid)
			{
				throw new System.Exception("Pivot column should be specified.");
			}

			// Only the first child supplies the template, so properties of any further children
			// are ignored here.
			template = children[0].GetRange(children[0].GetPriority(), 0);
			descriptors = new ConnectionSettings5[pivotValues.Length()];
			index = 0;

			using (ItemEnumerator<string> values = pivotValues.CreateEnumerator())
			{
				for (; values.MoveNext(); )
				{
					value = values.Current;
					// The pivot value fills both name positions and this expression's text fills
					// two others. The last three arguments are left null.
					descriptor = new ExtendedSettings(this.GetArity(), template.GetHost(), template.GetDatabase(), this.GetText(), this.GetText(), value, value, template.GetPort(), template.GetTimeout(), template.GetRetryCount(), template.GetRetryDelay(), template.GetPoolSize(), template.AllowNulls(), template.IsPooled(), template.UseCache(), template.TrackChanges(), template.ForceEncryption(), template.AllowBatch(), template.LogQueries(), null, null, null);
					descriptors[index++] = descriptor;
				}
			}

			result = descriptors;
			return result;
		}

		/// <summary>
		/// The cursor returns null for an index outside its columns, so the cast yields a null
		/// element rather than throwing.
		/// </summary>
		protected override IElement ReadValue(ResultSet set, int index)
		{
			IElement element = (IElement)set.GetCellAt(index);
			return element;
		}

		/// <summary>
		/// Only the last row of the collection is loaded. With an empty collection the index passed
		/// is -1.
		/// </summary>
		protected override ResultSet OpenCursor(IChildCollection rows)
		{
			cursor.LoadCells(rows.GetAt(rows.Count - 1));
			ResultSet result = cursor;
			return result;
		}
	}


	/// <summary>
	/// Aggregate expression whose function collects (key, value) pairs into a map of buckets for
	/// PivotCellCursor to read.
	/// </summary>
	internal sealed class PivotHeaderFactory : AggregateCallExpression
	{
		public PivotHeaderFactory(FunctionCall call, IExpression parent) : base(call, parent)
		{
		}

		protected override AggregateFunction4 CreateFunction(IBaseNode node, ICompilationContext context)
		{
			// The column is taken from node.GetRange(-1, 1).
			AggregateFunction4 function = new PivotHeaderFactory.PivotHeaderNode(this, node.GetRange(-1, 1), context);
			return function;
		}

		private sealed class PivotHeaderNode : AggregateFunction4
		{
			public PivotHeaderNode(PivotHeaderFactory owner, ConnectionSettings5 column, ICompilationContext context) : base(owner, column, context)
			{
			}

			/// <summary>
			/// When index is not yet covered by rows, a new group is starting and its accumulator
			/// is seeded with an empty ExpressionMap. Existing groups keep their map.
			/// </summary>
			protected override Accumulator GetAccumulatorAt(IChildCollection rows, int index, bool flag)
			{
				Accumulator accumulator = base.GetAccumulatorAt(rows, index, flag);
				ExpressionMap map;
				Accumulator result;
				bool exists = rows.Count > index;

				if (!exists)
				{
					map = new ExpressionMap(GetContext());
					accumulator.SetValue(map);
				}

				result = accumulator;
				return result;
			}

			/// <summary>
			/// The element must be a two-item row (key, value). The key is wrapped with
			/// WrapAsFilter so it has the same shape as the cursor's lookup keys. Example: pairs
			/// (A,1), (B,2), (A,3) give {A:[1,3], B:[2]}, and the cursor then shows 1 for A.
			/// </summary>
			protected override IElement CombineValue(Accumulator accumulator, IElement element)
			{
				RowSetExpr pair = (RowSetExpr)element;
				IElement key = pair.GetAt(0);
				IElement value = pair.GetAt(1);
				IEntryList keyList = PivotCellCursor.WrapAsFilter(key);
				ExpressionMap map = (ExpressionMap)accumulator.GetValue();
				IChildBucket bucket = map.Find(keyList);

				IElement result;
				bool missing = bucket == null;

				if (missing)
				{
					// First sighting of this key: a new bucket is created and registered before
					// the value is added.
					bucket = new ColumnGroup(0, true, keyList);
					map.Add2(keyList, bucket);
				}

				bucket.AddItem(value);
				// The accumulator itself is returned, so the map keeps growing in place across
				// rows.
				result = accumulator;
				return result;
			}
		}
	}


	/// <summary>
	/// A result set with exactly one row whose cells are the pivot columns, refilled by each
	/// LoadCells call.
	/// </summary>
	internal sealed class PivotCellCursor : ResultSet
	{
		private ConnectionSettings5[] columns;
		private IElement[] cells;
		private IEntryList[] keys;
		private bool countAggregation;

		/// <summary>
		/// Wraps one element in a list built by ExprListNode.Create with one-entry weight arrays.
		/// Map keys and lookup keys are both built here, so they share one structure.
		/// </summary>
		public static IEntryList WrapAsFilter(IElement element)
		{
			bool flag = true;
			string text = "";
			IEntryList list;
			IEntryList result;
			int[] weights;
			// Two separate one-element arrays are made; the first becomes secondaryWeights.
			weights = new int[]
			{
				1
			};
			int[] secondaryWeights = weights;
			weights = new int[]
			{
				1
			};
			list = ExprListNode.Create(flag, text, null, weights, secondaryWeights);

			list.AddItem(element);
			result = list;
			return result;
		}
		/// <summary>
		/// -1 means before the single row; 0 is the only row position reachable.
		/// </summary>
		private int position = -1;

		/// <summary>
		/// Builds one lookup key per column from the pivot value at the same index, so values needs
		/// at least as many entries as there are descriptors.
		/// </summary>
		public PivotCellCursor(ConnectionSettings5[] descriptors, RecordList2<string> values, bool isCount)
		{
			columns = descriptors;
			cells = new IElement[columns.Length];
			keys = new IEntryList[columns.Length];
			int index = 0;

			for (; index < columns.Length; index++)
			{
				keys[index] = PivotCellCursor.WrapAsFilter(new ValueHolder2(values.GetAt(index), 16, false));
			}

			countAggregation = isCount;
		}

		/// <summary>
		/// The row's value must be an ExpressionMap. A column whose key is present takes the first
		/// item of its bucket; otherwise it gets a fallback. The position is reset so Advance
		/// yields the new row once.
		/// </summary>
		public void LoadCells(IElement row)
		{
			ExpressionMap map = (ExpressionMap)row.GetValue();
			int index = 0;

			for (; index < columns.Length; index++)
			{
				bool missing = !map.ContainsKey(keys[index]);

				if (!missing)
				{
					cells[index] = map.Find(keys[index]).GetAt(0);
				}

				else
				{
					// Count pivots report 0 for absent values, and other aggregations report null.
					// For example, a count with no rows for 'B' shows 0 in column B.
					cells[index] = countAggregation ? LiteralValue.ZeroPrecision11 : LiteralValue.NullLiteral;
				}
			}

			position = -1;
		}

		/// <summary>
		/// Only forward movement is supported.
		/// </summary>
		public bool HasPrevious()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Moves from -1 to 0 once and returns true; every later call returns false until LoadCells
		/// or Reset(-1) is called.
		/// </summary>
		public bool Advance()
		{
			bool canMove = position + 1 <= 0;
			bool result;

			if (canMove)
			{
				++position;
				result = true;
			}

			else
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Only a rewind to before the row (-1) succeeds; any other target is refused without
		/// changing position.
		/// </summary>
		public bool Reset(int target)
		{
			bool isStart = target == -1;
			bool result;

			if (isStart)
			{
				position = -1;
				result = true;
			}

			else
			{
				result = false;
			}

			return result;
		}

		public void Close()
		{
		}

		public ConnectionSettings5[] GetColumns()
		{
			ConnectionSettings5[] result = columns;
			return result;
		}

		/// <summary>
		/// Bounds are checked against the columns. Before the first LoadCells, an in-range index
		/// returns null.
		/// </summary>
		public object GetCellAt(int index)
		{
			bool inRange = index >= 0 && index < columns.Length;
			object result;

			if (!inRange)
			{
				result = null;
			}

			else
			{
				result = cells[index];
			}

			return result;
		}

		/// <summary>
		/// The kind argument is ignored.
		/// </summary>
		public object GetCell(int index, int kind)
		{
			object result = this.GetCellAt(index);
			return result;
		}

		public int GetCount()
		{
			int result = columns.Length;
			return result;
		}

		public int GetStartIndex()
		{
			int result = 0;
			return result;
		}

		public void ApplyState(IConnectionHandler handler)
		{
		}
	}


	/// <summary>
	/// Leaf expression that keeps its own child list and builds its column during Prepare. Row
	/// cells and total cells are produced by subclasses through BuildCell and BuildTotalCell.
	/// </summary>
	internal abstract class PivotSourceBase : LeafExpression
	{
		private RecordList2<IBaseNode> subtree;
		private ConnectionSettings5 column;
		private ICompilationContext context;

		protected abstract ConnectionSettings5 CreateColumn(ICompilationContext context);

		protected abstract IElement BuildCell(IChildCollection rows);

		protected abstract IElement BuildTotalCell(IChildCollection rows);

		internal PivotSourceBase(FunctionCall call, string name, IExpression parent) : base(name, parent)
		{
			Assign(call);
		}

		protected ICompilationContext GetRequest()
		{
			ICompilationContext result = context;
			return result;
		}

		/// <summary>
		/// Falls back to the default column info until Prepare has created the column.
		/// </summary>
		protected override ConnectionSettings5 CreateColumnInfo(int index, int kind)
		{
			ConnectionSettings5 result = column != null ? column : this.CreateDefaultColumnInfo(index);
			return result;
		}

		/// <summary>
		/// A null previous appends node. Otherwise the first entry that is the same reference as
		/// previous is replaced, and if none matches nothing changes.
		/// </summary>
		public override void Link(IBaseNode previous, IBaseNode node)
		{
			RecordList2<IBaseNode> nodes = GetSubtree();
			int index;
			IBaseNode current;
			bool check = previous == null;

			if (check)
			{
				nodes.Add(node);
			}

			else
			{
				index = 0;

				for (; index < nodes.Length(); index++)
				{
					current = nodes.GetAt(index);
					check = (object)current == (object)previous;

					if (check)
					{
						nodes.SetAt(index, node);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Created lazily, so callers never receive null.
		/// </summary>
		public override RecordList2<IBaseNode> GetSubtree()
		{
			RecordList2<IBaseNode> result;
			bool missing = subtree == null;

			if (missing)
			{
				subtree = new RecordList2<IBaseNode>();
			}

			result = subtree;
			return result;
		}

		/// <summary>
		/// True only if every child is literal; an empty subtree counts as literal.
		/// </summary>
		public override bool IsLiteral()
		{
			IExpression child;
			bool literal;

			using (ItemEnumerator<IBaseNode> children = GetSubtree().CreateEnumerator())
			{
				for (; children.MoveNext(); )
				{
					child = children.Current;
					literal = child.IsLiteral();

					if (!literal)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Stores the context for GetRequest before building the column. base.Prepare is not
		/// called.
		/// </summary>
		public override void Prepare(ICompilationContext context)
		{
			this.context = context;
			column = CreateColumn(context);
		}

		protected override IElement ComputeFromRow(IChildCollection rows)
		{
			IElement result = BuildCell(rows);
			return result;
		}

		public override IElement Unwrap(IChildCollection rows)
		{
			IElement result = BuildTotalCell(rows);
			return result;
		}
	}


	/// <summary>
	/// Computes a value by evaluating the factory's function over the values of its linked
	/// children, for both ordinary and total rows.
	/// </summary>
	internal sealed class PivotSqlBuilder : PivotSourceBase
	{
		private IResultFactory factory;
		private string columnName;
		private EngineContextBase engineContext;
		private FormulaContext formulaContext;
		/// <summary>
		/// Starts at int.MaxValue and changes only through SetPriority on a root expression.
		/// </summary>
		private int priority = 2147483647;
		/// <summary>
		/// Holds the column's port value once CreateColumn has run; -99 until then.
		/// </summary>
		private int columnType = -99;

		/// <summary>
		/// The column name comes from call.l(), or from name when that is empty. A call with no
		/// arguments gets a placeholder child, which BuildCell and BuildTotalCell skip.
		/// </summary>
		public PivotSqlBuilder(FunctionCall call, IResultFactory factory, string name, IExpression parent, EngineContextBase engine) : base(call, name, parent)
		{
			columnName = call.l();
			bool check = StringHelper2.IsNullOrEmpty(columnName);

			if (check)
			{
				columnName = name;
			}

			engineContext = engine;
			formulaContext = new PivotSqlBuilder.ConnectionContextProvider(engine);
			this.factory = factory;
			check = call.GP().E() == 0;

			if (check)
			{
				Link(null, new PivotSqlBuilder.PivotPlaceholderNode(parent));
			}
		}

		/// <summary>
		/// Children are prepared first, then the factory describes the result column through a
		/// context that resolves names from those children before the engine. The descriptor's type
		/// is also stored in formulaContext for the later Evaluate calls.
		/// </summary>
		protected override ConnectionSettings5 CreateColumn(ICompilationContext context)
		{
			IBaseNode child;
			PivotSqlBuilder.PivotFilteredContext filtered;
			ColumnDescriptor2 descriptor;
			ConnectionSettings5 column;
			ConnectionSettings5 result;

			using (ItemEnumerator<IBaseNode> children = GetSubtree().CreateEnumerator())
			{
				for (; children.MoveNext(); )
				{
					child = children.Current;
					child.Prepare(context);
				}
			}

			filtered = new PivotSqlBuilder.PivotFilteredContext(engineContext, GetSubtree());
			descriptor = factory.GetColumn(filtered);
			formulaContext.SetResultType(descriptor);
			column = new ExtendedSettings(-1, "", "", "", "", this.GetText(), columnName, TypeCodeMapper.MapFromStandard(descriptor.cjl), 0, descriptor.t, descriptor.U, descriptor.r, false, false, false, true, true, false, false, null, null, null);
			// Cached so that every value built by BuildCell and BuildTotalCell carries the same
			// type code.
			columnType = column.GetPort();
			result = column;
			return result;
		}

		/// <summary>
		/// Only an expression without a parent accepts a new priority; nested ones keep
		/// int.MaxValue.
		/// </summary>
		public override void SetPriority(int value)
		{
			bool isRoot = this.GetParentExpression() == null;

			if (isRoot)
			{
				priority = value;
			}
		}

		public override int GetPriority()
		{
			int result = priority;
			return result;
		}

		/// <summary>
		/// Gathers each non-placeholder child's Wrap value in subtree order and passes them to the
		/// factory's function. For example, children with row values 3 and 4 evaluate with [3, 4].
		/// </summary>
		protected override IElement BuildCell(IChildCollection rows)
		{
			RecordList2<object> values = new RecordList2<object>();
			IBaseNode child;
			IElement element;
			object value;
			IDataNode table;
			object computed;
			IElement result;
			bool isPlaceholder;

			using (ItemEnumerator<IBaseNode> children = GetSubtree().CreateEnumerator())
			{
				for (; children.MoveNext(); )
				{
					child = children.Current;
					isPlaceholder = (object)child is PivotSqlBuilder.PivotPlaceholderNode;

					if (isPlaceholder)
					{
						continue;
					}

					element = child.Wrap(rows);
					value = element.GetValue();
					values.Add(value);
				}
			}

			table = factory.GetTable(engineContext);
			computed = table.Evaluate(formulaContext, values.ToTypedArray(typeof(object)));
			result = new ValueHolder2(computed, columnType, GetRequest().IsActive());
			return result;
		}

		/// <summary>
		/// Uses Unwrap instead of Wrap. A null element adds a null argument, so argument positions
		/// still match the children.
		/// </summary>
		protected override IElement BuildTotalCell(IChildCollection rows)
		{
			RecordList2<object> values = new RecordList2<object>();
			IBaseNode child;
			IElement element;
			object value;
			IDataNode table;
			IElement result;
			bool check;

			using (ItemEnumerator<IBaseNode> children = GetSubtree().CreateEnumerator())
			{
				for (; children.MoveNext(); )
				{
					child = children.Current;
					check = (object)child is PivotSqlBuilder.PivotPlaceholderNode;

					if (check)
					{
						continue;
					}

					element = child.Unwrap(rows);
					check = element != null;

					if (check)
					{
						value = element.GetValue();
						values.Add(value);
					}

					else
					{
						values.Add(null);
					}
				}
			}

			table = factory.GetTable(engineContext);
			result = new ValueHolder2(table.Evaluate(formulaContext, values.ToTypedArray(typeof(object))), columnType, GetRequest().IsActive());
			return result;
		}

		/// <summary>
		/// Forwards each request to the engine under a different name: evaluator to cache,
		/// converter to reader, accessor to writer, connection info to schema.
		/// </summary>
		internal sealed class ConnectionContextProvider : FormulaContext
		{
			private EngineContextBase engine;

			public ConnectionContextProvider(EngineContextBase engine)
			{
				this.engine = engine;
			}

			public override IDatabase GetDataSource()
			{
				IDatabase result = engine.GetConnection();
				return result;
			}

			public override IMergeResolver GetEvaluator()
			{
				IMergeResolver result = engine.GetCache();
				return result;
			}

			public override IValueConverter GetValueConverter()
			{
				IValueConverter result = engine.GetReader();
				return result;
			}

			public override IValueConverter GetValueAccessor()
			{
				IValueConverter result = engine.GetWriter();
				return result;
			}

			public override IValueReader GetConnectionInfo()
			{
				IValueReader result = engine.GetSchema();
				return result;
			}
		}

		private sealed class PivotPlaceholderNode : AliasedOperator
		{
			public PivotPlaceholderNode(IExpression parent) : base(new ValueExpression(LiteralKind.Null, (string)null), parent, (string)null)
			{
			}

			public override void Prepare(ICompilationContext context)
			{
			}

			public override IElement Wrap(IChildCollection rows)
			{
				IElement result = LiteralValue.NullLiteral;
				return result;
			}

			public override IElement Unwrap(IChildCollection rows)
			{
				IElement result = LiteralValue.NullLiteral;
				return result;
			}

			protected override ColumnExprBase CreateCopy()
			{
				ColumnExprBase result = new PivotSqlBuilder.PivotPlaceholderNode(this.GetParentExpression());
				return result;
			}
		}

		/// <summary>
		/// Engine context that delegates everything except column lookup, which first searches the
		/// given nodes.
		/// </summary>
		private sealed class PivotFilteredContext : EngineContextBase
		{
			private EngineContextBase inner;
			private RecordList2<IBaseNode> nodes;

			public PivotFilteredContext(EngineContextBase inner, RecordList2<IBaseNode> nodes)
			{
				this.inner = inner;
				this.nodes = nodes;
			}

			public override IDatabase GetConnection()
			{
				IDatabase result = inner.GetConnection();
				return result;
			}

			public override IValueConverter GetReader()
			{
				IValueConverter result = inner.GetReader();
				return result;
			}

			public override IValueConverter GetWriter()
			{
				IValueConverter result = inner.GetWriter();
				return result;
			}

			public override IValueReader GetSchema()
			{
				IValueReader result = inner.GetSchema();
				return result;
			}

			public override IMergeResolver GetCache()
			{
				IMergeResolver result = inner.GetCache();
				return result;
			}

			public override ConnectionSettings5 FindColumn(SqlNode node)
			{
				// When node.Gk() is null the kind is null, and FindInNodes then matches any kind.
				// If nothing is found locally, the inner context is asked.
				ConnectionSettings5 found = this.FindInNodes(nodes, node.l(), node.Gk() == null ? null : node.Gk().U());
				ConnectionSettings5 result = found == null ? inner.FindColumn(node) : found;
				return result;
			}

			public override IDataNode CreateResolver(FunctionCall call)
			{
				IDataNode result = inner.CreateResolver(call);
				return result;
			}

			public override bool IsDateTimeAccepted()
			{
				// Reads the inherited flag of this object, not the inner context's.
				bool result = acceptDateTimeString;
				return result;
			}

			public override ConnectionProperties<string, object> GetCurrentValues()
			{
				ConnectionProperties<string, object> result = inner.GetCurrentValues();
				return result;
			}

			/// <summary>
			/// Depth-first search over each node's arguments. An argument with a subtree is
			/// searched recursively. A leaf matches when it is an ITypeNode, not literal, its label
			/// equals name ignoring case, and kind is empty or equal. The first match wins.
			/// </summary>
			private ConnectionSettings5 FindInNodes(RecordList2<IBaseNode> list, string name, string kind)
			{
				IBaseNode node;
				IExpression argument;
				RecordList2<IBaseNode> children;
				ConnectionSettings5 found;
				IExpression[] arguments;
				int index;
				bool check;

				using (ItemEnumerator<IBaseNode> items = list.CreateEnumerator())
				{
					for (; items.MoveNext(); )
					{
						node = items.Current;
						arguments = node.GetArguments();

						for (index = 0; index < arguments.Length; index++)
						{
							argument = arguments[index];
							children = argument.GetSubtree();
							check = children != null;

							if (check)
							{
								found = this.FindInNodes(children, name, kind);
								check = found != null;

								if (check)
								{
									return found;
								}
							}

							else
							{
								check = argument is ITypeNode && !argument.IsLiteral() && StringHelper2.EqualsIgnoreCase(argument.GetLabel(), name) && (StringHelper2.IsNullOrEmpty(kind) || StringHelper2.EqualsIgnoreCase(argument.GetKind(), kind));

								if (check)
								{
									return argument.GetRange(-1, 0);
								}
							}
						}
					}
				}

				return null;
			}
		}
	}


	internal partial class PivotDefaults
	{
		private PivotDefaults.Mode mode;

		/// <summary>
		/// The constructor is private, so the static Instance is the only object this code creates.
		/// </summary>
		private PivotDefaults(PivotDefaults.Mode value)
		{
			mode = value;
		}

		public static PivotDefaults Instance = new PivotDefaults(PivotDefaults.Mode.Default);
	}


	/// <summary>
	/// A set of clauses read as alternatives: Simplify ORs them together, and Combine distributes
	/// AND across them.
	/// </summary>
	internal class PivotFilterSet
	{
		private RecordList2<PivotFilterClause> clauses;
		/// <summary>
		/// Filled by Simplify. IsAlwaysTrue and IsUnknown read it, so Simplify or ToString must run
		/// before them.
		/// </summary>
		private PivotFilterClause merged;
		private bool negated;

		public PivotFilterSet(RecordList2<PivotFilterClause> clauses, bool negated)
		{
			this.clauses = clauses;
			this.negated = negated;
		}

		public PivotFilterSet(bool hasSql, string sql, System.Nullable<bool> value, Disjunction disjunction) : this(hasSql, sql, value, disjunction, false)
		{
		}

		public PivotFilterSet(bool hasSql, string sql, System.Nullable<bool> value, Disjunction disjunction, bool negated) : this(new PivotFilterClause(hasSql, sql, value, false, disjunction), negated)
		{
		}

		/// <summary>
		/// Wraps a single clause as a one-entry set.
		/// </summary>
		private PivotFilterSet(PivotFilterClause clause, bool negated)
		{
			clauses = new RecordList2<PivotFilterClause>();
			clauses.Add(clause);
			this.negated = negated;
		}

		public bool IsNegatedFlag()
		{
			bool result = negated;
			return result;
		}

		/// <summary>
		/// Cross product: every clause of this set is ANDed with every clause of other. For
		/// example, {a, b} with {c} gives {a AND c, b AND c}. The result is negated if either input
		/// was.
		/// </summary>
		public PivotFilterSet Combine(PivotFilterSet other, ICompilationContext context)
		{
			PivotFilterClause left;
			PivotFilterClause right;
			PivotFilterClause combined;
			PivotFilterSet result;
			RecordList2<PivotFilterClause> list = new RecordList2<PivotFilterClause>();

			using (ItemEnumerator<PivotFilterClause> outer = clauses.CreateEnumerator())
			{
				for (; outer.MoveNext(); )
				{
					left = outer.Current;

					using (ItemEnumerator<PivotFilterClause> inner = other.clauses.CreateEnumerator())
					{
						for (; inner.MoveNext(); )
						{
							right = inner.Current;
							combined = left.And(right, context);
							list.Add(combined);
						}
					}
				}
			}

			result = new PivotFilterSet(list, negated || other.negated);
			return result;
		}

		/// <summary>
		/// Each pair is tried with a non-forced Or, which returns null when either clause is
		/// combinable. Then both clauses are kept separately; otherwise the single ORed clause is
		/// kept. PivotFilterClause defines no Equals, so the HashSet removes only repeated
		/// references.
		/// </summary>
		public PivotFilterSet Intersect(PivotFilterSet other)
		{
			System.Collections.Generic.HashSet<PivotFilterClause> unique = new System.Collections.Generic.HashSet<PivotFilterClause>();
			PivotFilterClause left;
			PivotFilterClause right;
			PivotFilterClause combined;
			RecordList2<PivotFilterClause> list;
			PivotFilterClause clause;
			PivotFilterSet result;
			bool check;

			using (ItemEnumerator<PivotFilterClause> outer = clauses.CreateEnumerator())
			{
				for (; outer.MoveNext(); )
				{
					left = outer.Current;

					using (ItemEnumerator<PivotFilterClause> inner = other.clauses.CreateEnumerator())
					{
						for (; inner.MoveNext(); )
						{
							right = inner.Current;
							combined = left.Or(right, false);
							check = combined == null;

							if (check)
							{
								unique.Add(left);
								unique.Add(right);
							}

							else
							{
								unique.Add(combined);
							}
						}
					}
				}
			}

			// The list follows HashSet enumeration order, which is not the order the clauses were
			// added.
			list = new RecordList2<PivotFilterClause>();

			using (System.Collections.Generic.HashSet<PivotFilterClause>.Enumerator items = unique.GetEnumerator())
			{
				for (; items.MoveNext(); )
				{
					clause = items.Current;
					list.Add(clause);
				}
			}

			result = new PivotFilterSet(list, negated || other.negated);
			return result;
		}

		/// <summary>
		/// Builds NOT(c0 OR c1 ...) as NOT c0 AND NOT c1 .... Requires at least one clause. Not
		/// modifies each clause in place, so this set's own clauses change too.
		/// </summary>
		public PivotFilterSet CombineAll(ICompilationContext context)
		{
			PivotFilterClause combined = clauses.GetAt(0).Not();
			int index = 1;

			for (; index < clauses.Length(); index++)
			{
				combined = combined.And(clauses.GetAt(index).Not(), context);
			}

			PivotFilterSet result = new PivotFilterSet(combined, negated);
			return result;
		}

		/// <summary>
		/// Force is true, so Or never returns null here. At least one clause is required.
		/// </summary>
		public void Simplify()
		{
			PivotFilterClause combined = clauses.GetAt(0);
			int index = 1;

			for (; index < clauses.Length(); index++)
			{
				combined = combined.Or(clauses.GetAt(index), true);
			}

			merged = combined;
		}

		/// <summary>
		/// Returns true when the merged clause has no known truth value.
		/// </summary>
		public bool IsAlwaysTrue()
		{
			bool result = merged.IsUnknownValue();
			return result;
		}

		/// <summary>
		/// Returns true when the merged clause is known to be false.
		/// </summary>
		public bool IsUnknown()
		{
			bool result = merged.IsFalseValue();
			return result;
		}

		/// <summary>
		/// Returns true whenever the set holds more than one clause, regardless of content.
		/// </summary>
		public bool IsAlwaysFalse()
		{
			bool result = clauses.Length() > 1;
			return result;
		}

		public RecordList2<PivotFilterClause> GetClauses()
		{
			RecordList2<PivotFilterClause> result = clauses;
			return result;
		}

		/// <summary>
		/// Simplifies lazily on first use and returns the merged clause's SQL.
		/// </summary>
		public override string ToString()
		{
			string result;
			bool missing = merged == null;

			if (missing)
			{
				this.Simplify();
			}

			result = merged.GetSql();
			return result;
		}
	}


	/// <summary>
	/// One SQL fragment plus a tri-state value: true or false when its truth is known without data,
	/// null when it depends on the data.
	/// </summary>
	internal class PivotFilterClause
	{
		private string sql;
		private System.Nullable<bool> value;
		private bool hasSql;
		/// <summary>
		/// Carried into And results when either input had it. A non-forced Or refuses to merge when
		/// it is set.
		/// </summary>
		private bool combinable;
		/// <summary>
		/// Lets And merge two conditions on the same column into one disjunction.
		/// </summary>
		private Disjunction disjunction;

		/// <summary>
		/// An empty or null fragment is stored as "1=1", so GetSql never returns empty.
		/// </summary>
		public PivotFilterClause(bool hasSql, string sql, System.Nullable<bool> value, bool combinable, Disjunction disjunction)
		{
			this.hasSql = hasSql;
			this.sql = sql;
			bool empty = StringHelper2.IsNullOrEmpty(this.sql);

			if (empty)
			{
				this.sql = "1=1";
			}

			this.value = value;
			this.combinable = combinable;
			this.disjunction = disjunction;
		}

		/// <summary>
		/// A side without hasSql contributes "1=1". For example, "a&gt;1" joined with a no-SQL
		/// clause by " AND " gives "(a&gt;1 AND 1=1)".
		/// </summary>
		private static string JoinSql(PivotFilterClause left, PivotFilterClause right, string separator)
		{
			string result;
			string[] parts;
			parts = new string[]
			{
				"(",
				left.HasSql() ? left.GetSql() : "1=1",
				separator,
				right.HasSql() ? right.GetSql() : "1=1",
				")"
			};
			result = string.Concat(parts);
			return result;
		}

		public System.Nullable<bool> GetTristateValue()
		{
			System.Nullable<bool> result = value;
			return result;
		}

		public string GetSql()
		{
			string result = sql;
			return result;
		}

		public bool HasSql()
		{
			bool result = hasSql;
			return result;
		}

		public bool IsUnknownValue()
		{
			bool result = !value.HasValue;
			return result;
		}

		public bool IsFalseValue()
		{
			bool result = value.HasValue && value.Equals(false);
			return result;
		}

		public bool IsTrueValue()
		{
			bool result = value.HasValue && value.Equals(true);
			return result;
		}

		/// <summary>
		/// Known values short-circuit first. True AND unknown returns the other clause unchanged,
		/// and false on either side makes the result false. For two unknowns with SQL, conditions
		/// on the same column are conjoined. Otherwise, or when no merged text is produced, the
		/// plain AND of both fragments is used.
		/// </summary>
		public PivotFilterClause And(PivotFilterClause other, ICompilationContext context)
		{
			System.Nullable<bool> combined = new System.Nullable<bool>();
			bool bothHaveSql;
			bool anyCombinable;
			Disjunction mergedDisjunction;
			string mergedSql;
			IDiagnosticsReporter reporter;
			string left;
			string right;
			string original;
			string alternative;
			PivotFilterClause result;
			bool check = IsTrueValue();

			if (check)
			{
				check = other.IsUnknownValue();

				if (check)
				{
					return other;
				}

				combined = other.value;
			}

			else
			{
				check = other.IsTrueValue();

				if (check)
				{
					check = IsUnknownValue();

					if (check)
					{
						return this;
					}

					combined = value;
				}

				else
				{
					check = IsFalseValue() || other.IsFalseValue();

					if (check)
					{
						combined = new System.Nullable<bool>(false);
					}
				}
			}

			bothHaveSql = this.HasSql() && other.HasSql();
			anyCombinable = combinable || other.combinable;
			mergedDisjunction = null;
			// A merge is attempted only when the value is still unknown and both sides have SQL.
			check = combined.HasValue || !bothHaveSql;

			if (!check)
			{
				check = disjunction == null || other.disjunction == null || !disjunction.SameColumnAs(other.disjunction);

				if (!check)
				{
					mergedDisjunction = disjunction.Conjoin(other.disjunction, BoundaryMode.Inclusive, context.GetScopes(), context);
				}
			}

			mergedSql = null;
			check = mergedDisjunction == null;

			if (!check)
			{
				// With a NullTracer the merged disjunction is still kept on the result, but
				// mergedSql stays null, so the plain AND text is used.
				reporter = QueryExecModel.m((EvdeFenStatement)context.GetFactory());
				check = reporter is NullTracer;

				if (!check)
				{
					// A merge with no terms can never match, so the clause becomes known false.
					check = mergedDisjunction.HasNoTerms();

					if (check)
					{
						combined = new System.Nullable<bool>(false);
						reporter.ReportNamed("WHERE optimization got empty filter", TraceLevel.Info);
					}

					else
					{
						mergedSql = "(" + mergedDisjunction.ToSql() + ")";
						check = mergedSql != null;

						if (check)
						{
							left = GetSql();
							right = other.GetSql();
							original = "((" + left + ") AND (" + right + "))";
							alternative = "((" + left + ") AND (" + right + "))";
							// The message is logged only when the merged text differs from the
							// plain AND form.
							check = StringHelper2.EqualsIgnoreCase(mergedSql, original) || StringHelper2.EqualsIgnoreCase(mergedSql, alternative);

							if (!check)
							{
								reporter.ReportNamed("WHERE optimization created new filter '" + mergedSql + "' (the old was: " + original + ")", TraceLevel.Info);
							}
						}
					}
				}
			}

			check = mergedSql == null;

			if (check)
			{
				mergedSql = PivotFilterClause.JoinSql(this, other, " AND ");
			}

			result = new PivotFilterClause(bothHaveSql, mergedSql, combined, anyCombinable, mergedDisjunction);
			return result;
		}

		/// <summary>
		/// Without force, returns null if either clause is combinable. False OR unknown returns the
		/// other clause, and true on either side gives true. The result is never combinable and has
		/// no disjunction.
		/// </summary>
		public PivotFilterClause Or(PivotFilterClause other, bool force)
		{
			System.Nullable<bool> combined;
			bool bothHaveSql;
			string joined;
			PivotFilterClause result;
			bool check = force;

			if (!check)
			{
				check = !combinable && !other.combinable;

				if (!check)
				{
					return null;
				}
			}

			combined = new System.Nullable<bool>();
			check = IsFalseValue();

			if (check)
			{
				check = other.IsUnknownValue();

				if (check)
				{
					return other;
				}

				combined = other.GetTristateValue();
			}

			else
			{
				check = other.IsFalseValue();

				if (check)
				{
					check = IsUnknownValue();

					if (check)
					{
						return this;
					}

					combined = this.GetTristateValue();
				}

				else
				{
					check = IsTrueValue() || other.IsTrueValue();

					if (check)
					{
						combined = new System.Nullable<bool>(true);
					}
				}
			}

			bothHaveSql = this.HasSql() && other.HasSql();
			// The SQL is joined even when the value is already known.
			joined = PivotFilterClause.JoinSql(this, other, " OR ");
			result = new PivotFilterClause(bothHaveSql, joined, combined, false, null);
			return result;
		}

		/// <summary>
		/// Changes this clause in place and returns it, so every holder of the reference sees the
		/// negation. Its SQL is wrapped in NOT (...). A clause without SQL becomes known true,
		/// known values flip, and unknown stays unknown. For example, "a=1" known true becomes "NOT
		/// (a=1)" known false.
		/// </summary>
		public PivotFilterClause Not()
		{
			string negatedSql = sql != null ? "NOT (" + sql + ")" : null;

			sql = negatedSql;
			PivotFilterClause result;
			bool check = this.HasSql();

			if (!check)
			{
				value = new System.Nullable<bool>(true);
				result = this;
			}

			else
			{
				check = IsTrueValue();

				if (check)
				{
					value = new System.Nullable<bool>(false);
				}

				else
				{
					check = IsFalseValue();

					if (check)
					{
						value = new System.Nullable<bool>(true);
					}
				}

				result = this;
			}

			return result;
		}
	}
}
