/*
 * Wraps query readers in result sets that map a statement's select expressions onto reader
 * columns, compute converted expressions, page through document nodes as a sequence of result
 * sets, or forward calls to an inner reader while notifying a tracker. ConvertingResultSet is
 * configured through its setters and then Initialize, which builds column metadata and converters
 * before the mapping pass that reads them. Each row value is then either read by ordinal from the
 * reader or computed by evaluating a converted node. MultiResultSet splits each page into schema
 * runs and data runs with one shared position cursor. The forwarding classes delegate binary,
 * multi-result and parameter calls when the inner reader supports them.
 */
namespace QueryEngine
{
	internal sealed class ConvertingResultSet : ReadableResultSet, ICountProvider, IBinaryColumnReader
	{
		private DbObject statement;
		private TableInfo table;
		private NodeList<Expression> columns;
		/// <summary>
		/// One entry per select expression, built by BuildMappings; Ordinal is the reader column
		/// index, or -1 when the value is computed or no reader column matched.
		/// </summary>
		private ConvertingResultSet.ColumnMapping[] mappings;
		/// <summary>
		/// Parallel to the select expressions; a non-null entry marks a column whose value comes
		/// from evaluating the node instead of reading a reader ordinal.
		/// </summary>
		private ConvertedNode[] converters;
		private ConversionState state;
		private ExpressionConverter converter;
		private ExpressionEvaluatorBase evaluator;
		/// <summary>
		/// When true, BuildMappings looks up ColumnExpression columns by n() instead of e().
		/// </summary>
		private bool useAliases;
		/// <summary>
		/// -1 before the first move and after Close; GetCount returns it unchanged.
		/// </summary>
		private int rowIndex;

		public ConvertingResultSet(ISessionContext session, DbObject source, DataReader reader) : base(session, reader)
		{
			statement = source;
			if (statement != null)
			{
				// With a null statement, table and columns stay null, so BuildColumns and
				// BuildMappings produce empty arrays.
				table = statement.fu();
				columns = statement.fJ();
			}
			useAliases = false;
			rowIndex = -1;
		}

		public void SetAccessorFactory(ExpressionConverter p)
		{
			converter = p;
		}

		public void SetColumnResolver(ExpressionEvaluatorBase p)
		{
			evaluator = p;
		}

		public void SetConversionState(ConversionState p)
		{
			state = p;
		}

		public void SetUseAliases(bool p)
		{
			useAliases = p;
		}

		/// <summary>
		/// Call after the setters. state and converter get defaults, but evaluator does not, so
		/// SetColumnResolver is needed whenever CreateColumn or the name fallback in BuildMappings
		/// is reached. BuildColumns must run before BuildMappings, because the mapping pass reads
		/// converters.
		/// </summary>
		public void Initialize()
		{
			if (state == null)
			{
				state = new ConversionState(G, statement, ecs.GetColumns());
			}
			state.M(this);
			if (converter == null)
			{
				converter = new ExpressionConverter();
			}
			BuildColumns(columns);
			BuildMappings();
		}

		public int GetCount()
		{
			return rowIndex;
		}

		/// <summary>
		/// Each move method first calls state.JK() and rethrows any exception as a CdcException
		/// tagged "WrapperResultSet" that keeps the original as its inner exception.
		/// </summary>
		public override bool MovePrevious()
		{
			if (E)
			{
				return false;
			}
			try
			{
				state.JK();
				if (ecs.Read())
				{
					rowIndex--;
					return true;
				}
				return false;
			}
			catch (System.Exception e)
			{
				throw new CdcException("WrapperResultSet", ExceptionFormatter.k(e), e);
			}
		}

		public override bool MoveNext()
		{
			if (E)
			{
				return false;
			}
			try
			{
				state.JK();
				if (ecs.HasRows())
				{
					rowIndex++;
					return true;
				}
				return false;
			}
			catch (System.Exception e)
			{
				throw new CdcException("WrapperResultSet", ExceptionFormatter.k(e), e);
			}
		}

		public override bool MoveAbsolute(int ix)
		{
			if (E)
			{
				return false;
			}
			try
			{
				state.JK();
				// rowIndex takes ix only when the reader call returns true; otherwise it keeps its
				// previous value.
				if (ecs.IsNull(ix))
				{
					rowIndex = ix;
					return true;
				}
				return false;
			}
			catch (System.Exception e)
			{
				throw new CdcException("WrapperResultSet", ExceptionFormatter.k(e), e);
			}
		}

		/// <summary>
		/// state.JK() runs once more before state is dropped. rowIndex returns to -1 and the
		/// references are cleared before base.Close.
		/// </summary>
		public override void Close()
		{
			if (!E)
			{
				table = null;
				columns = null;
				F = null;
				efl = null;
				mappings = null;
				state.JK();
				state = null;
				rowIndex = -1;
				base.Close();
			}
		}

		public override object GetObject(int ix)
		{
			// Passes -99 and scale -1, so GetColumnValue returns the column in its own type
			// without conversion.
			object val = GetColumnValue(ix, -99, -1);
			return val;
		}

		public override object GetObjectAs(int ix, int tp)
		{
			object val = GetColumnValue(ix, tp, -1);
			return val;
		}

		/// <summary>
		/// True only for a column mapped to a reader ordinal whose reader implements
		/// IBinaryColumnReader and reports a value. Computed columns have Ordinal -1 and so always
		/// give false.
		/// </summary>
		public bool HasMappedValue(int ix, int type)
		{
			if (mappings != null && mappings[ix].Ordinal > -1)
			{
				if (ecs is IBinaryColumnReader)
				{
					if (((IBinaryColumnReader)ecs).HasMappedValue(mappings[ix].Ordinal, type))
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool GetBinaryContent(int ix, out byte[] bytes, out int offset, out int length, out System.Text.Encoding encoding)
		{
			// Translates select index ix to the mapped reader ordinal and hands the request to the
			// reader.
			return ((IBinaryColumnReader)ecs).GetBinaryContent(mappings[ix].Ordinal, out bytes, out offset, out length, out encoding);
		}

		/// <summary>
		/// Aggregate terms stay computed only when the converted node is not a FunctionNode or its
		/// FunctionResult is not deterministic. A deterministic function leaves converters[i] null
		/// and falls through to CreateColumn, so BuildMappings then finds it in the reader by name.
		/// ColumnExpr columns are computed whenever the converter returns a node.
		/// </summary>
		private void BuildColumns(NodeList<Expression> expressions)
		{
			// fv() gives the expression count; a null list yields zero-length arrays.
			int n = expressions == null ? 0 : expressions.fv();
			F = new IColumnInfo[n];
			converters = new ConvertedNode[n];
			for (int i = 0; i < n; i++)
			{
				Expression expression = expressions.A(i);
				TableInfo owner = expression.fv();
				// catalog is the owning table's C(), or null when the expression has no owner.
				string catalog = owner == null ? null : owner.C();
				IColumnInfo column = null;
				if (expression is AggregateTerm)
				{
					ConvertedNode node = converter.Convert(expression);
					FunctionResult function = null;
					if (node is FunctionNode)
					{
						function = ((FunctionNode)node).qN(state);
					}
					if (function == null || !function.IsDeterministic())
					{
						column = CreateComputedColumn(i, catalog, expression, node);
						converters[i] = node;
					}
				}
				else if (expression is ColumnExpr)
				{
					converters[i] = converter.Convert(expression);
					if (converters[i] != null)
					{
						column = CreateComputedColumn(i, catalog, expression, converters[i]);
					}
				}
				// Anything not made computed goes through CreateColumn, which returns null when
				// the evaluator cannot resolve the expression.
				if (column == null)
				{
					column = CreateColumn(i, catalog, expression);
				}
				F[i] = column;
			}
		}

		/// <summary>
		/// This operation is shared by most get methods. The type 'tp' specifies
		/// the data type to which the value has to be converted. -99 means that a
		/// specific target type has not been specified in the getXXX() call.
		/// </summary>
		/// <param name="ix">The 0-based index of the column to be accessed.</param>
		/// <param name="tp">The data type to which the 'raw' value has to be converted to.</param>
		private object GetColumnValue(int ix, int tp, int scale)
		{
			// With no reader, every column reads as null.
			if (ecs == null)
			{
				return null;
			}
			ConvertingResultSet.ColumnMapping mapping = mappings[ix];
			int ordinal = mapping.Ordinal;
			// Mapped columns are read directly. With tp -99 the reader is asked for the column
			// info's own type mm(), or for the raw value when F[ix] is null.
			if (ordinal > -1)
			{
				object val;
				try
				{
					if (tp == -99)
					{
						IColumnInfo column = F[ix];
						if (column != null)
						{
							val = ecs.GetMappedValue(ordinal, column.mm());
						}
						else
						{
							val = ecs.GetValue(ordinal);
						}
					}
					else
					{
						val = ecs.GetMappedValue(ordinal, tp);
					}
				}
				catch (System.Exception ex)
				{
					throw new CdcException("WrapperResultSet", ExceptionFormatter.k(ex), ex);
				}
				return val;
			}
			// Computed columns evaluate their node against the current reader row. A null node (an
			// unmatched, non-computed column) reads as null.
			ConvertedNode node = converters[ix];
			if (node == null)
			{
				return null;
			}
			object obj;
			try
			{
				obj = node.iZ(state, ecs);
			}
			catch (System.Exception ex)
			{
				if (y != null)
				{
					y.WriteException(0, "", ex);
				}
				throw new CdcException("WrapperResultSet", ExceptionFormatter.k(ex), ex);
			}
			if (tp == -99)
			{
				return obj;
			}
			ColumnDescriptor descriptor;
			try
			{
				descriptor = node.qP(state);
			}
			catch (System.Exception ex)
			{
				if (y != null)
				{
					y.WriteException(0, "", ex);
				}
				throw new CdcException("WrapperResultSet", ExceptionFormatter.k(ex), ex);
			}
			// When the requested type equals the node's descriptor type eqf, no conversion is
			// attempted.
			if (tp == descriptor.eqf)
			{
				return obj;
			}
			try
			{
				IValueConverter2 valueConverter = state.Jm();
				// The column data type is different from the requested data type (tp).
				return valueConverter.Convert(obj, tp, scale, null);
			}
			catch (System.Exception ex)
			{
				// On conversion failure: if L(tp) is true, the error is written to y when present
				// and null is returned. Otherwise, if f is true, a CdcException naming the column
				// and both type names is thrown. Otherwise the original exception propagates.
				if (L(tp) == true)
				{
					if (y != null)
					{
						y.WriteException(0, "", ex);
					}
					obj = null;
				}
				else if (f == true)
				{
					SqlBuilder message = new SqlBuilder();
					message.Py("Error obtaining value for column '" + node.qN(state).GetName() + "'. ");
					message.Py("Failed to convert "
						+ " to datatype: " + "'" + MetaHelper.T(tp) + "'. " + "The original datatype of the column is: " + "'" + MetaHelper.T(descriptor.eqf) + "'.");
					throw new CdcException("", message.ToString());
				}
				else
				{
					throw;
				}
			}
			return obj;
		}

		/// <summary>
		/// Builds a lowercase key-to-position index over the reader's columns and then resolves
		/// each select expression against it. For example, with qualifyNames set, a reader column
		/// labelled "Total" from table "Orders" gets key "orders.total". A ColumnExpression "Total"
		/// with no owner takes the default table "Orders", looks up "orders.total", and gets that
		/// position.
		/// </summary>
		private void BuildMappings()
		{
			bool qualifyNames = statement != null && statement.fK();
			ConnectionContext3 indexMap = null;
			if (ecs != null)
			{
				try
				{
					IColumnInfo[] readerColumns = ecs.GetColumns();
					if (readerColumns != null && readerColumns.Length > 0)
					{
						indexMap = new ConnectionContext3();
						int position = 0;
						foreach (IColumnInfo column in readerColumns)
						{
							// The key uses the column label mu() when present, otherwise mf().
							string columnName = column.mu() != null ? column.mu().ToLower() : column.mf().ToLower();
							if (qualifyNames)
							{
								string tableName = column.mq();
								// When wF holds for the reader column's table name, the
								// statement's table name is used; if wF holds for that too, the
								// bare column name is the key.
								if (StringUtil.wF(tableName))
								{
									TableInfo current = table;
									tableName = current != null ? current.C() : null;
								}
								string key;
								if (StringUtil.wF(tableName))
								{
									key = columnName;
								}
								else
								{
									key = tableName.ToLower() + "." + columnName;
								}
								// For duplicate keys the first position is kept.
								if (!indexMap.ContainsKey(key))
								{
									indexMap.R(key, position);
								}
							}
							else
							{
								if (!indexMap.ContainsKey(columnName))
								{
									indexMap.R(columnName, position);
								}
							}
							position++;
						}
					}
				}
				catch (System.Exception ex)
				{
					throw new CdcException("WrapperResultSet", ExceptionFormatter.k(ex), ex);
				}
			}
			TableInfo defaultTable = table;
			int n = columns == null ? 0 : columns.fv();
			mappings = new ConvertingResultSet.ColumnMapping[n];
			for (int i = 0; i < n; i++)
			{
				Expression expression = columns.A(i);
				string name = expression.e();
				// Computed columns get ordinal -1, so GetColumnValue evaluates their converter.
				if (converters[i] != null)
				{
					mappings[i] = new ConvertingResultSet.ColumnMapping(-1, name);
				}
				else
				{
					object entry = null;
					if (indexMap != null)
					{
						if (expression is ColumnExpression)
						{
							string lookupName = useAliases == true ? expression.n() : expression.e();
							if (qualifyNames)
							{
								TableInfo owner = expression.fv();
								if (owner == null)
								{
									owner = defaultTable;
								}
								if (owner != null)
								{
									string ownerName = owner.C();
									if (StringUtil.wF(ownerName) == false)
									{
										lookupName = ownerName.ToLower() + "." + lookupName;
									}
								}
							}
							if (lookupName != null)
							{
								entry = indexMap.U(lookupName.ToLower());
							}
						}
						else if (expression is AggregateTerm)
						{
							string lookupName = expression.n();
							if (qualifyNames)
							{
								if (defaultTable != null)
								{
									string ownerName = defaultTable.C();
									if (StringUtil.wF(ownerName) == false)
									{
										lookupName = ownerName.ToLower() + "." + lookupName;
									}
								}
							}
							entry = indexMap.U(lookupName.ToLower());
						}
						else
						{
							TableInfo owner = expression.fv();
							if (owner == null)
							{
								owner = defaultTable;
							}
							string lookupName = expression.n();
							// With no n() name, the evaluator's resolved column label is used, so
							// evaluator must be set.
							if (lookupName == null)
							{
								lookupName = evaluator.Evaluate(owner, expression).mu();
							}
							if (qualifyNames && owner != null)
							{
								string ownerName = owner.C();
								if (StringUtil.wF(ownerName) == false)
								{
									lookupName = ownerName.ToLower() + "." + lookupName;
								}
							}
							entry = indexMap.U(lookupName.ToLower());
						}
					}
					// Names absent from the index, or a null index, leave -1.
					int ix = -1;
					if (entry != null)
					{
						ix = (int)entry;
					}
					mappings[i] = new ConvertingResultSet.ColumnMapping(ix, name);
				}
			}
		}

		/// <summary>
		/// Both name and label come from n(). The type and the x, r and m values come from the
		/// node's descriptor, while schema and table are empty strings.
		/// </summary>
		private IColumnInfo CreateComputedColumn(int p, string catalog, Expression expression, ConvertedNode node)
		{
			ColumnDescriptor descriptor = node.qP(state);
			IColumnInfo column = new ColumnDefinition3(p, "", "", null, null, expression.n(), expression.n(), descriptor.eqf, 0,
				descriptor.x, descriptor.r, descriptor.m, false, false, false, true, true, false, false, null, null, null);
			return column;
		}

		/// <summary>
		/// Resolves the expression first with no table and then against the statement's table,
		/// returning null when neither resolves. The name is e() for a ColumnExpression and n()
		/// otherwise. When both name and alias are null, the resolved column's mf() and mu() are
		/// used.
		/// </summary>
		private IColumnInfo CreateColumn(int p, string catalog, Expression variable)
		{
			IColumnInfo source = evaluator.Evaluate(null, variable);
			if (source == null)
			{
				source = evaluator.Evaluate(table, variable);
			}
			string name = (variable is ColumnExpression) == true ? variable.e() : variable.n();
			string alias = variable.n();
			if (name == null && alias == null && source != null)
			{
				name = source.mf();
				alias = source.mu();
			}
			if (source == null)
			{
				return null;
			}
			IColumnInfo column;
			// When statement.fK() is false, three metadata flags are fixed (true, false, false)
			// instead of being taken from XE(), Xy() and Xi().
			if (statement.fK() == false)
			{
				column = new ColumnDefinition3(p, source.mw(), source.mK(), source.mc(), catalog, name, alias, source.mm(),
					source.mX(), source.mr(), source.mv(), source.mG(), source.mN(), source.mZ(), source.Xa(), true, source.Xl(),
					false, false, source.Xs(), source.Xh(), ColumnMetadata.U(source));
			}
			else
			{
				column = new ColumnDefinition3(p, source.mw(), source.mK(), source.mc(), catalog, name, alias, source.mm(),
					source.mX(), source.mr(), source.mv(), source.mG(), source.mN(), source.mZ(), source.Xa(),
					source.XE(), source.Xl(), source.Xy(), source.Xi(), source.Xs(), source.Xh(), ColumnMetadata.U(source));
			}
			return column;
		}

		/// <summary>
		/// Pairs a select expression's name with its reader ordinal, where -1 means the value is
		/// not read by ordinal.
		/// </summary>
		private sealed class ColumnMapping
		{
			public readonly int Ordinal;
			public readonly string Name;

			public ColumnMapping(int index, string orig)
			{
				this.Ordinal = index;
				Name = orig;
			}
		}
	}

	/// <summary>
	/// Result set whose column metadata is supplied by the caller alongside the reader.
	/// </summary>
	internal sealed class ColumnDefinedResultSet : ReadableResultSet
	{
		public ColumnDefinedResultSet(ISessionContext session, DataReader reader, IColumnInfo[] columns) : base(session, reader)
		{
			F = columns;
		}
	}

	internal sealed class MultiResultSet : ReadableResultSet, IMultiResult
	{
		private IReadableRecord reader;
		private ItemList<IDocumentNode> page;
		private DbRequest request;
		private ColumnMetadataCollection metadata;
		private TableInfo table;
		private int position = -1;

		public MultiResultSet(ISessionContext session, IReadableRecord source, DbRequest dbRequest) : base(session, null)
		{
			this.reader = source;
			request = dbRequest;
		}

		/// <summary>
		/// The page is loaded before the table is resolved and the reader is built, because
		/// CreateReader consumes nodes from page at position and uses table.
		/// </summary>
		public void Start()
		{
			LoadPage();
			table = ResolveTable(request);
			ecs = CreateReader();
			if (ecs != null)
			{
				F = ecs.GetColumns();
			}
		}

		/// <summary>
		/// Closes the current reader and then loads a new page only if the current one is used up.
		/// A null page means no further results.
		/// </summary>
		public bool NextResult()
		{
			if (ecs != null)
			{
				ecs.Close();
				ecs = null;
				F = null;
			}
			LoadPage();
			if (page == null)
			{
				return false;
			}
			ecs = CreateReader();
			F = ecs.GetColumns();
			return true;
		}

		/// <summary>
		/// Output parameters are reported only when the current reader implements IRowReader.
		/// </summary>
		public bool HasOutputParameters()
		{
			if (ecs != null && ecs is IRowReader)
			{
				return true;
			}
			return false;
		}

		public override bool MovePrevious()
		{
			return base.MovePrevious();
		}

		public override bool MoveNext()
		{
			if (ecs == null)
			{
				return false;
			}
			if (ecs.HasRows())
			{
				return true;
			}
			// Unread rows left on the current page start the next result set.
			if (page != null && position < page.CountItems())
			{
				return false;
			}
			// Otherwise pages are fetched until one has nodes. A page starting with a schema node
			// returns false with ecs already cleared by ReplacePage, leaving position 0 so the
			// next NextResult reads that schema. A data page builds a new reader from the previous
			// metadata and table.
			while (reader.AdvancePage())
			{
				ItemList<IDocumentNode> rows = reader.ReadRows();
				if (rows.CountItems() > 0)
				{
					ReplacePage(rows);
					if (rows.GetAt(0).Gq("@isschema") != null)
					{
						return false;
					}
					ecs = new QueryBuilder(G, null).R(metadata, ReadDataRows(), table);
					if (ecs.HasRows())
					{
						return true;
					}
				}
			}
			// When every page is used up, the reader is closed and cleared.
			if (ecs != null)
			{
				ecs.Close();
				ecs = null;
			}
			return false;
		}

		public override bool MoveAbsolute(int ix)
		{
			return base.MoveAbsolute(ix);
		}

		public override void Close()
		{
			base.Close();
		}

		/// <summary>
		/// The first call reads the initial page. Later calls replace the page only once position
		/// reaches its end, and set page to null when the source has no further page.
		/// </summary>
		private void LoadPage()
		{
			if (page == null)
			{
				page = reader.ReadRows();
				position = 0;
			}
			else if (position >= page.CountItems())
			{
				if (reader.AdvancePage())
				{
					page = reader.ReadRows();
					position = 0;
				}
				else
				{
					page = null;
				}
			}
		}

		/// <summary>
		/// Consumes the schema run and then the data run starting at position. With no schema run,
		/// metadata comes from the source's GetRowSource() and V() selects between a
		/// RowListResultSet with marker -1 and a built reader. Otherwise columns are built from the
		/// schema nodes and the table.
		/// </summary>
		private DataReader CreateReader()
		{
			ItemList<IDocumentNode> schemaRows = ReadSchemaRows();
			ItemList<IDocumentNode> dataRows = ReadDataRows();
			QueryBuilder builder = new QueryBuilder(G, null);
			DataReader result;
			if (schemaRows == null)
			{
				metadata = reader.GetRowSource();
				if (metadata.V())
				{
					RowListResultSet rowList = new RowListResultSet(G, null, dataRows);
					((ResultSetBase)rowList).SetMarker(-1);
					result = rowList;
				}
				else
				{
					result = builder.R(metadata, dataRows, table);
				}
			}
			else
			{
				IColumnInfo[] columns = ColumnFactory.iq(G, table.A(), schemaRows);
				metadata = new ColumnMetadataCollection(columns);
				result = builder.F(request.C(), metadata, dataRows, table);
			}
			return result;
		}

		/// <summary>
		/// Resets position for the new page and closes the current reader, ignoring close errors;
		/// ecs is cleared in finally even if Close throws.
		/// </summary>
		private void ReplacePage(ItemList<IDocumentNode> rows)
		{
			page = rows;
			position = 0;
			if (ecs != null)
			{
				try
				{
					try
					{
						ecs.Close();
					}
					catch (System.Exception)
					{
					}
				}
				finally
				{
					ecs = null;
				}
			}
		}

		private ItemList<IDocumentNode> ReadSchemaRows()
		{
			ItemList<IDocumentNode> rows = null;
			while (position < page.CountItems())
			{
				IDocumentNode node = page.GetAt(position);
				if (node.Gq("@isschema") == null)
				{
					break;
				}
				if (rows == null)
				{
					rows = new ItemList<IDocumentNode>();
				}
				if (node.Gq("@start") != null && rows.CountItems() > 0)
				{
					break;
				}
				rows.Add(node);
				position++;
			}
			return rows;
		}

		/// <summary>
		/// Stops at the next schema node; the result may be empty but is never null.
		/// </summary>
		private ItemList<IDocumentNode> ReadDataRows()
		{
			ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
			while (position < page.CountItems())
			{
				IDocumentNode node = page.GetAt(position);
				if (node.Gq("@isschema") != null)
				{
					break;
				}
				rows.Add(node);
				position++;
			}
			return rows;
		}

		/// <summary>
		/// Uses the table of whichever of BC() and BF() is set, in that order, and otherwise the
		/// "SpName" entry. Any failure there yields a TableInfo named "DUMMY".
		/// </summary>
		private static TableInfo ResolveTable(DbRequest dbRequest)
		{
			CommandParameter command = dbRequest.C();
			TableInfo result;
			if (command.BC() != null)
			{
				result = command.BC().fu();
			}
			else if (command.BF() != null)
			{
				result = command.BF().fu();
			}
			else
			{
				try
				{
					result = (TableInfo)dbRequest.F().g("SpName");
				}
				catch (System.Exception)
				{
					result = new TableInfo("DUMMY");
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Decorates an inner reader. Each successful HasRows call, and in subclasses each parameter
	/// read, calls Tracker.A with the connection when a tracker is present.
	/// </summary>
	internal class ForwardingResultSet : RowSourceDecorator, IBinaryColumnReader
	{
		protected internal ISessionContext Connection;
		protected internal SchemaDescriptor Tracker;

		protected internal ForwardingResultSet(ISessionContext session, DataReader reader, SchemaDescriptor tracker) : base(reader)
		{
			Connection = session;
			Tracker = tracker;
		}

		public override bool HasRows()
		{
			if (!base.HasRows())
			{
				return false;
			}
			if (Tracker != null)
			{
				Tracker.A((IResultSource)Connection, 3, 1);
			}
			return true;
		}

		/// <summary>
		/// References are dropped after the inner close, so later tracker calls are skipped.
		/// </summary>
		public override void Close()
		{
			base.Close();
			Connection = null;
			Tracker = null;
		}

		public bool HasMappedValue(int ix, int type)
		{
			// False when the inner reader lacks binary support.
			if (!(inner is IBinaryColumnReader))
			{
				return false;
			}
			return ((IBinaryColumnReader)inner).HasMappedValue(ix, type);
		}

		public bool GetBinaryContent(int ix, out byte[] bytes, out int offset, out int length, out System.Text.Encoding encoding)
		{
			return ((IBinaryColumnReader)inner).GetBinaryContent(ix, out bytes, out offset, out length, out encoding);
		}
	}

	/// <summary>
	/// Exposes the inner reader's parameters. It returns an empty array or null when the inner
	/// reader is not an IRowReader.
	/// </summary>
	internal sealed class OutputParameterResultSet : ForwardingResultSet, IRowReader
	{
		protected internal OutputParameterResultSet(ISessionContext session, DataReader reader, SchemaDescriptor tracker) : base(session, reader, tracker)
		{
		}

		public IProcedureParameter[] GetParameters()
		{
			if (!(inner is IRowReader))
			{
				return new IProcedureParameter[0];
			}
			return ((IRowReader)inner).GetParameters();
		}

		public object GetParameterValue(string name, int type)
		{
			if (!(inner is IRowReader))
			{
				return null;
			}
			if (Tracker != null)
			{
				Tracker.A((IResultSource)Connection, 3, 1);
			}
			return ((IRowReader)inner).GetParameterValue(name, type);
		}

		public object GetParameterValueByIndex(int idx)
		{
			if (!(inner is IRowReader))
			{
				return null;
			}
			if (Tracker != null)
			{
				Tracker.A((IResultSource)Connection, 3, 1);
			}
			return ((IRowReader)inner).GetParameterValueByIndex(idx);
		}
	}

	/// <summary>
	/// Passes multi-result calls through, giving false when the inner reader is not an
	/// IMultiResult.
	/// </summary>
	internal sealed class CursorForwardingResultSet : ForwardingResultSet, IMultiResult
	{
		protected internal CursorForwardingResultSet(ISessionContext session, DataReader reader, SchemaDescriptor tracker) : base(session, reader, tracker)
		{
		}

		public bool NextResult()
		{
			if (!(inner is IMultiResult))
			{
				return false;
			}
			return ((IMultiResult)inner).NextResult();
		}

		public bool HasOutputParameters()
		{
			if (!(inner is IMultiResult))
			{
				return false;
			}
			return ((IMultiResult)inner).HasOutputParameters();
		}
	}

	/// <summary>
	/// Combines multi-result and parameter forwarding. NextResult calls the tracker only when the
	/// newly reached result carries output parameters.
	/// </summary>
	internal sealed class ForwardingOutputResultSet : ForwardingResultSet, IMultiResult, IRowReader
	{
		protected internal ForwardingOutputResultSet(ISessionContext session, DataReader reader, SchemaDescriptor tracker) : base(session, reader, tracker)
		{
		}

		public bool NextResult()
		{
			if (!(inner is IMultiResult))
			{
				return false;
			}
			if (((IMultiResult)inner).NextResult())
			{
				if (((IMultiResult)inner).HasOutputParameters())
				{
					if (Tracker != null)
					{
						Tracker.A((IResultSource)Connection, 3, 1);
					}
				}
				return true;
			}
			return false;
		}

		public bool HasOutputParameters()
		{
			if (!(inner is IMultiResult))
			{
				return false;
			}
			return ((IMultiResult)inner).HasOutputParameters();
		}

		public IProcedureParameter[] GetParameters()
		{
			if (!(inner is IRowReader))
			{
				return new IProcedureParameter[0];
			}
			return ((IRowReader)inner).GetParameters();
		}

		public object GetParameterValue(string name, int type)
		{
			if (!(inner is IRowReader))
			{
				return null;
			}
			if (Tracker != null)
			{
				Tracker.A((IResultSource)Connection, 3, 1);
			}
			return ((IRowReader)inner).GetParameterValue(name, type);
		}

		public object GetParameterValueByIndex(int idx)
		{
			if (!(inner is IRowReader))
			{
				return null;
			}
			if (Tracker != null)
			{
				Tracker.A((IResultSource)Connection, 3, 1);
			}
			return ((IRowReader)inner).GetParameterValueByIndex(idx);
		}
	}
}
