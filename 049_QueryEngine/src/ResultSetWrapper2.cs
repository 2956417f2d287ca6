using System;

namespace QueryEngine
{
	/// <summary>
	/// Wraps an inner result set and maps each requested column either to an ordinal of the inner
	/// set or to a computed expression evaluated per row. Initialize must run after the setters and
	/// before any read.
	/// </summary>
	internal sealed class ResultSetWrapper2 : DataReaderBase, IHasCount, IBinaryResultSet
	{
		/// <summary>
		/// The prepared query that this result set references
		/// </summary>
		private IQueryNode queryNode;

		/// <summary>
		/// The prepared query's return field
		/// </summary>
		private QueryField returnField;

		/// <summary>
		/// The prepared query's return column metadata
		/// </summary>
		private ColumnList<ColumnBase> returnColumns;

		/// <summary>
		/// An array of column bindings in this result set
		/// </summary>
		private ResultSetWrapper2.ColumnBinding[] bindings;

		/// <summary>
		/// An array of computed column expressions in this result set
		/// </summary>
		private Expression2[] expressions;

		/// <summary>
		/// Our fetch options instance
		/// </summary>
		private DefaultEvaluationContext fetchOptions;

		/// <summary>
		/// The factory that builds the column expressions
		/// </summary>
		private BindingCache columnFactory;

		/// <summary>
		/// The result set metadata factory
		/// </summary>
		private ColumnResolverBase metadataFactory;

		/// <summary>
		/// Whether or not to use the prepared metadata
		/// </summary>
		private bool usePreparedMetadata;

		/// <summary>
		/// The actual row index.
		/// </summary>
		private int rowIndex;

		/// <summary>
		/// Constructor that takes the connection and the prepared query that we should use
		/// to get our column metadata.
		/// </summary>
		/// <param name="settings">the connection</param>
		/// <param name="node">the prepared query</param>
		/// <param name="source">the underlying result set</param>
		public ResultSetWrapper2(IConnectionSettings settings, IQueryNode node, DbConnection2 source)
			: base(settings, source)
		{
			queryNode = node;
			if (queryNode != null)
			{
				returnField = queryNode.GetReturnField();
				returnColumns = queryNode.GetReturnColumns();
			}
			this.usePreparedMetadata = false;
			// Starts before the first row, so the first successful MoveNext yields row index 0.
			rowIndex = -1;
		}

		/// <summary>
		/// Sets the factory that this result set will use to build the
		/// column expressions.
		/// </summary>
		/// <param name="factory">the factory</param>
		public void SetColumnResolver(BindingCache factory)
		{
			columnFactory = factory;
		}

		/// <summary>
		/// Sets the result set metadata factory that we will use
		/// to get our metadata results.
		/// </summary>
		/// <param name="factory">The factory - not null</param>
		public void SetNameResolver(ColumnResolverBase factory)
		{
			metadataFactory = factory;
		}

		/// <summary>
		/// Lets the result set use the fetch options that were created
		/// earlier in the execution of the statement
		/// </summary>
		/// <param name="options">The fetch options - maybe null</param>
		public void SetCursor(DefaultEvaluationContext options)
		{
			fetchOptions = options;
		}

		/// <summary>
		/// Sets the flag on whether to use the prepared metadata,
		/// or to build it on the fly.
		/// </summary>
		/// <param name="value"></param>
		public void SetQualifyNames(bool value)
		{
			this.usePreparedMetadata = value;
		}

		/// <summary>
		/// Initializes the fetch options and then builds the column
		/// metadata and the column bindings of this result set.
		/// </summary>
		public void Initialize()
		{
			if (fetchOptions == null)
			{
				// Built here only when no context was passed in through SetCursor, so a context
				// shared with earlier steps of the statement is kept.
				fetchOptions = new DefaultEvaluationContext(Context, queryNode, inner.GetColumns());
			}
			// Registers this result set as the evaluation scope, so expressions evaluated later
			// read values through it.
			fetchOptions.SetScope(this);
			if (columnFactory == null)
			{
				columnFactory = new BindingCache();
			}
			// Metadata must be built before the bindings, because BuildBindings reads the
			// expressions array that BuildMetadata fills.
			BuildMetadata(returnColumns);
			BuildBindings();
		}

		/// <summary>
		/// Returns the current row we're on.
		/// </summary>
		public int GetCount()
		{
			// Returns the tracked position rather than a row total; it is -1 before the first move
			// and after Dispose.
			int current = rowIndex;
			return current;
		}

		/// <summary>
		/// Functions pretty much as you would expect.  It won't let you
		/// move past the last row or before the first.
		/// </summary>
		/// <returns>true if we moved one backwards</returns>
		public override bool MovePrevious()
		{
			bool moved;
			if (IsDisposed)
			{
				moved = false;
			}
			else
			{
				try
				{
					// Cached expression values belong to the old row and are cleared before every
					// move, even a failed one.
					fetchOptions.ClearValues();
					if (inner.MovePrevious())
					{
						// The index follows the inner set only when it actually moved, so a failed
						// move leaves the count unchanged.
						rowIndex--;
						moved = true;
						return moved;
					}
					moved = false;
				}
				catch (System.Exception ex)
				{
					throw new SinkException ("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
				}
			}
			return moved;
		}

		/// <summary>
		/// Functions pretty much as you would expect.  It won't let you
		/// move past the last row or before the first.
		/// </summary>
		/// <returns>true if we moved one forward</returns>
		public override bool MoveNext()
		{
			bool moved;
			if (IsDisposed)
			{
				moved = false;
			}
			else
			{
				try
				{
					fetchOptions.ClearValues();
					if (inner.MoveNext())
					{
						rowIndex++;
						moved = true;
						return moved;
					}
					moved = false;
				}
				catch (System.Exception ex)
				{
					throw new SinkException ("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
				}
			}
			return moved;
		}

		/// <summary>
		/// Once again, pretty much as you would expect.
		/// </summary>
		/// <param name="row">The one-based index to move to.</param>
		/// <returns>true if we moved</returns>
		public override bool SeekRow(int row)
		{
			bool moved;
			if (IsDisposed)
			{
				moved = false;
			}
			else
			{
				try
				{
					fetchOptions.ClearValues();
					if (inner.SeekRow(row))
					{
						// Takes the requested row as given, so the count here follows the caller's
						// numbering and not the step-by-step one of MoveNext.
						rowIndex = row;
						moved = true;
						return moved;
					}
					moved = false;
				}
				catch (System.Exception ex)
				{
					throw new SinkException ("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
				}
			}
			return moved;
		}

		/// <summary>
		/// Nulls out all the references of this result set.
		/// </summary>
		public override void Dispose()
		{
			if (!IsDisposed)
			{
				returnField = null;
				returnColumns = null;
				Columns = null;
				base.ColumnReaders = null;
				bindings = null;
				// This assumes Initialize ran, since the context is dereferenced without a null
				// check.
				fetchOptions.ClearValues();
				fetchOptions = null;
				rowIndex = -1;
				base.Dispose();
			}
		}

		/// <summary>
		/// Another super standard function.  Get the column.
		/// </summary>
		/// <param name="index">index to get column from</param>
		/// <returns>the column value</returns>
		public override object GetValue(int index)
		{
			// -99 asks ReadValue for automatic conversion based on the column's own metadata.
			object value = ReadValue(index, -99, -1);
			return value;
		}
		/// <summary>
		/// Another super standard function.  Get the column.
		/// </summary>
		/// <param name="index">index to get column from</param>
		/// <param name="dataType">the datatype that we want returned</param>
		/// <returns>the column value</returns>
		public override object GetScaledValue(int index, int dataType)
		{
			object value = ReadValue(index, dataType, -1);
			return value;
		}

		/// <summary>
		/// Determines if the column at a specific point in the result set
		/// is a stream.
		/// </summary>
		/// <param name="column">the zero-based column index</param>
		/// <param name="row">The zero-based row index</param>
		/// <returns>whether or not the result set's contents are issued as a stream</returns> 
		public bool IsStream(int column, int row)
		{
			bool isStream;
			// Computed columns are bound with ordinal -1 and are never reported as streams.
			if (bindings != null && bindings[column].ordinal > -1)
			{
				if (inner is IBinaryResultSet)
				{
					if (((IBinaryResultSet) inner).IsStream(bindings[column].ordinal, row))
					{
						isStream = true;
						return isStream;
					}
				}
			}
			isStream = false;
			return isStream;
		}

		/// <summary>
		/// allows the consumers of this class to obtain the complete stream from the
		/// result set
		/// </summary>
		/// <param name="column">the zero-based index of the column to retrieve</param>
		/// <param name="data">the bytes of the stream</param>
		/// <param name="offset">the offset into the bytes</param>
		/// <param name="length">The length of the byte array</param>
		/// <param name="encoding">An Encoding that is used to write the stream</param>
		/// <returns>Whether or not obtaining this stream worked</returns>
		public bool TryGetStream(int column, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding)
		{
			// The cast throws an InvalidCastException when the inner set does not implement
			// IBinaryResultSet.
			bool success = ((IBinaryResultSet) inner).TryGetStream(bindings[column].ordinal, out data, out offset, out length, out encoding);
			return success;
		}

		/// <summary>
		/// Creates the metadata for this result set.
		/// </summary>
		/// <param name="columns">The set of results that this query returns.</param>
		private void BuildMetadata(ColumnList<ColumnBase> columns)
		{
			int count;
			if (columns == null)
			{
				count = 0;
			}
			else
			{
				// Both arrays are sized to the return columns, so a null column list yields zero
				// columns and zero expressions.
				count = columns.GetSize();
			}
			Columns = new ColumnMetadata[count];
			this.expressions = new Expression2[count];
			int index = 0;
			while (index < count)
			{
				ColumnBase column = columns.GetItem(index);
				QueryField table = column.GetTable();
				ColumnMetadata descriptor = null;
				// The alias of the column's table is passed on as the type name of the descriptor,
				// and is null when the column has no table.
				string typeName = table == null ? null : table.GetAlias();
				Expression2 expression;
				if (column is RoutineReference)
				{
					expression = columnFactory.CreateExpression(column);
					FunctionDefinition function = null;
					if (expression is FunctionExpression)
					{
						function = ((FunctionExpression) expression).ResolveFunction(fetchOptions);
					}
					// A function that is not pass-through is evaluated here and keeps its
					// expression; a pass-through function gets no expression, so it is bound to an
					// inner column like a plain one.
					if (function == null || !function.IsPassThrough())
					{
						descriptor = this.CreateExpressionDescriptor(index, typeName, column, expression);
						this.expressions[index] = expression;
					}
				}
				else
				{
					if (column is ColumnReference2)
					{
						this.expressions[index] = columnFactory.CreateExpression(column);
						// A plain column reference counts as computed only when the factory
						// returns an expression; otherwise it falls back to the resolved column
						// metadata.
						if (this.expressions[index] != null)
						{
							descriptor = this.CreateExpressionDescriptor(index, typeName, column, this.expressions[index]);
						}
					}
				}
				if (descriptor == null)
				{
					// CreateColumnDescriptor may return null, so Columns can hold null entries;
					// ReadValue handles that case by calling GetValue.
					descriptor = CreateColumnDescriptor(index, typeName, column);
				}
				Columns[index] = descriptor;
				index++;
			}
		}

		/// <summary>
		/// Standard operation to abstract away some of the work of getting values
		/// from the underlying result set.
		/// </summary>
		/// <param name="index">The column ordinal to retrieve</param>
		/// <param name="targetType">What type to convert to; -99 for 'automatic' type conversion</param>
		/// <param name="sourceType">The datatype of the source column </param>
		/// <returns>the column value</returns>
		private object ReadValue(int index, int targetType, int sourceType)
		{
			ResultSetWrapper2.ColumnBinding binding;
			int ordinal;
			object value;
			if (inner == null)
			{
				return null;
			}
			// The bindings array is indexed by the requested column, so the index must be below
			// the return column count or an IndexOutOfRangeException follows.
			binding = bindings[index];
			ordinal = binding.ordinal;
			if (ordinal > -1)
			{
				try
				{
					if (targetType == -99)
					{
						ColumnMetadata column = Columns[index];
						if (column != null)
						{
							// In automatic mode the column precision is passed as the type
							// argument of GetScaledValue.
							value = inner.GetScaledValue(ordinal, column.GetPrecision());
						}
						else
						{
							value = inner.GetValue(ordinal);
						}
					}
					else
					{
						value = inner.GetScaledValue(ordinal, targetType);
					}
				}
				catch (System.Exception ex)
				{
					throw new SinkException ("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
				}
				return value;
			}
			Expression2 expression = this.expressions[index];
			if (expression == null)
			{
				return null;
			}
			try
			{
				value = expression.Evaluate(fetchOptions, inner);
			}
			catch (System.Exception ex)
			{
				if (ErrorLog != null)
				{
					ErrorLog.LogError(0, "", ex);
				}
				throw new SinkException ("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
			}
			// In automatic mode a computed value is returned exactly as the expression produced
			// it.
			if (targetType == -99)
			{
				return value;
			}
			ColumnMapping typeInfo;
			try
			{
				typeInfo = expression.GetTypeInfo(fetchOptions);
			}
			catch (System.Exception ex)
			{
				if (ErrorLog != null)
				{
					ErrorLog.LogError(0, "", ex);
				}
				throw new SinkException ("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
			}
			// No conversion is done when the expression already yields the requested type.
			if (targetType == typeInfo.DataType)
			{
				return value;
			}
			try
			{
				ValueConverterBase converter = fetchOptions.GetSecondaryConverter();
				return converter.Convert(value, targetType, sourceType, null);
			}
			catch (System.Exception ex)
			{
				// For types that IsIgnoredType reports, a conversion failure is logged and returns
				// null instead of throwing.
				if (IsIgnoredType(targetType))
				{
					if (ErrorLog != null)
					{
						ErrorLog.LogError(0, "", ex);
					}
					return null;
				}
				// Under HideCustomerData the message names only the column and the two types,
				// never the value, and the original exception is dropped.
				if (HideCustomerData)
				{
					TextBuilder message = new TextBuilder ();
					message.Append("Error obtaining value for column '" + expression.ResolveFunction(fetchOptions).GetName() + "'. ");
					string[] parts = new string[5];
					parts[0] = "Failed to convert  to datatype: '";
					parts[1] = SchemaHelper.GetTypeName(targetType);
					parts[2] = "'. The original datatype of the column is: '";
					parts[3] = SchemaHelper.GetTypeName(typeInfo.DataType);
					parts[4] = "'.";
					message.Append(string.Concat(parts));
					throw new SinkException ("", message.ToString());
				}
				// Rethrows the conversion error as it is, keeping its stack trace.
				throw;
			}
		}

		/// <summary>
		/// Determines the mapping from the requested column to the actual column names
		/// that this result set contains.
		/// 
		/// All this function does is build a map between the requested ordinal and
		/// the column name that the underlying result set uses to resolve them.
		/// </summary>
		private void BuildBindings()
		{
			// Keys become "alias.name" when the query qualifies names, and are lower-cased on both
			// sides so matching ignores case.
			bool qualify = queryNode != null && queryNode.UsesQualifiedNames();
			HeaderCollection ordinals = null;
			if (inner != null)
			{
				try
				{
					ColumnMetadata[] sourceColumns = inner.GetColumns();
					if (sourceColumns != null && sourceColumns.Length > 0)
					{
						ordinals = new HeaderCollection ();
						int ordinal = 0;
						ColumnMetadata[] items = sourceColumns;
						int position = 0;
						while (position < items.Length)
						{
							ColumnMetadata column = items[position];
							// The key comes from the table name and falls back to the display
							// name; a column lacking both throws here, and that error is wrapped
							// below.
							string name = column.GetTableName() != null ? column.GetTableName().ToLower() : column.GetDisplayName().ToLower();
							if (qualify)
							{
								string prefix = column.GetCatalogName();
								if (StringUtil.IsNullOrEmpty(prefix))
								{
									QueryField field = returnField;
									prefix = field != null ? field.GetAlias() : null;
								}
								string key;
								if (StringUtil.IsNullOrEmpty(prefix))
								{
									key = name;
								}
								else
								{
									key = prefix.ToLower() + "." + name;
								}
								// On duplicate keys the first ordinal wins, so a later same-named
								// inner column can never be bound.
								if (!ordinals.ContainsKey(key))
								{
									ordinals.Put(key, ordinal);
								}
							}
							else
							{
								if (!ordinals.ContainsKey(name))
								{
									ordinals.Put(name, ordinal);
								}
							}
							ordinal++;
							position++;
						}
					}
				}
				catch (System.Exception ex)
				{
					throw new SinkException ("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
				}
			}
			QueryField defaultTable = returnField;
			int count;
			if (returnColumns == null)
			{
				count = 0;
			}
			else
			{
				count = returnColumns.GetSize();
			}
			bindings = new ResultSetWrapper2.ColumnBinding[count];
			int index = 0;
			while (index < count)
			{
				ColumnBase column = returnColumns.GetItem(index);
				string columnName = column.GetColumnName();
				// A column with an expression gets ordinal -1, which makes ReadValue evaluate it
				// instead of reading the inner set.
				if (this.expressions[index] != null)
				{
					bindings[index] = new ResultSetWrapper2.ColumnBinding (-1, columnName);
				}
				else
				{
					object found = null;
					if (ordinals != null)
					{
						if (column is ResultColumn)
						{
							// The label from prepared metadata or the column name is the lookup
							// key, depending on usePreparedMetadata.
							string name = this.usePreparedMetadata ? column.GetLabel() : column.GetColumnName();
							if (qualify)
							{
								QueryField table = column.GetTable();
								if (table == null)
								{
									table = defaultTable;
								}
								if (table != null)
								{
									string alias = table.GetAlias();
									if (!StringUtil.IsNullOrEmpty(alias))
									{
										name = alias.ToLower() + "." + name;
									}
								}
							}
							if (name != null)
							{
								found = ordinals.Get(name.ToLower());
							}
						}
						else
						{
							if (column is RoutineReference)
							{
								string name = column.GetLabel();
								if (qualify)
								{
									if (defaultTable != null)
									{
										string alias = defaultTable.GetAlias();
										if (!StringUtil.IsNullOrEmpty(alias))
										{
											name = alias.ToLower() + "." + name;
										}
									}
								}
								found = ordinals.Get(name.ToLower());
							}
							else
							{
								QueryField table = column.GetTable();
								if (table == null)
								{
									table = defaultTable;
								}
								string name = column.GetLabel();
								if (name == null)
								{
									// With no label the name comes from the metadata resolver, so
									// SetNameResolver must have been called before Initialize.
									name = metadataFactory.ResolveColumn(table, column).GetTableName();
								}
								// Without a table or default table the name stays unqualified.
								if (qualify && table != null)
								{
									string alias = table.GetAlias();
									if (!StringUtil.IsNullOrEmpty(alias))
									{
										name = alias.ToLower() + "." + name;
									}
								}
								found = ordinals.Get(name.ToLower());
							}
						}
					}
					int ordinal = -1;
					// A name missing from the inner set binds ordinal -1; if that column has no
					// expression, reading it gives null.
					if (found != null)
					{
						ordinal = (int) found;
					}
					bindings[index] = new ResultSetWrapper2.ColumnBinding (ordinal, columnName);
				}
				index++;
			}
		}

		/// <summary>
		/// Builds a descriptor object for a computed column
		/// </summary>
		/// <param name="index">the index of the column</param>
		/// <param name="typeName">The user type name</param>
		/// <param name="column">The result set metadata column</param>
		/// <param name="expression">The computed column expression</param>
		/// <returns>a complete descriptor object for a column</returns>
		private ColumnMetadata CreateExpressionDescriptor(int index, string typeName, ColumnBase column, Expression2 expression)
		{
			ColumnMapping typeInfo = expression.GetTypeInfo(fetchOptions);
			// Computed columns take their name and label from the column label, and their type,
			// length and size from the expression.
			ColumnMetadata descriptor = new ExtendedDescriptor (index, "", "", null, null, column.GetLabel(), column.GetLabel(), typeInfo.DataType, 0, typeInfo.MaxLength, typeInfo.FieldSize, typeInfo.StoreIndex, false, false, false, true, true, false, false, null, null, null);
			return descriptor;
		}

		/// <summary>
		/// Converts a result set column into a descriptor object.
		/// All this function does is put the metadata into the descriptor so that
		/// outside functions can do the work of figuring out
		/// the actual datatype in subsequent calls.
		/// </summary>
		/// <param name="index">The zero based column index that we're creating the metadata for.</param>
		/// <param name="typeName">the type name that was supposed to get created</param>
		/// <param name="column">the actual metadata describing this column</param>
		/// <returns>A descriptor object - might be null</returns>
		private ColumnMetadata CreateColumnDescriptor(int index, string typeName, ColumnBase column)
		{
			// Resolves without a table first, then retries against the query's return field.
			ColumnMetadata resolved = metadataFactory.ResolveColumn(null, column);
			if (resolved == null)
			{
				resolved = metadataFactory.ResolveColumn(returnField, column);
			}
			string name = (column is ResultColumn) ? column.GetColumnName() : column.GetLabel();
			string label = column.GetLabel();
			if (name == null && label == null && resolved != null)
			{
				name = resolved.GetDisplayName();
				label = resolved.GetTableName();
			}
			if (resolved != null)
			{
				// Qualified output fixes the unique flag to true and clears hidden and computed,
				// unlike the unqualified descriptor below.
				if (queryNode.UsesQualifiedNames())
				{
					ColumnMetadata qualified = new ExtendedDescriptor (index, resolved.GetName(), resolved.GetQualifier(), resolved.GetSchemaName(), typeName, name, label, resolved.GetPrecision(), resolved.GetScale(), resolved.GetMaxLength(), resolved.GetFieldSize(), resolved.GetStoreIndex(), resolved.IsAutoIncrement(), resolved.IsReadOnly(), resolved.IsNullable(), true, resolved.IsIndexed(), false, false, resolved.GetStoreTypeName(), resolved.GetCollationName(), NameValueHelper.FlattenDescriptor(resolved));
					return qualified;
				}
				ColumnMetadata descriptor = new ExtendedDescriptor (index, resolved.GetName(), resolved.GetQualifier(), resolved.GetSchemaName(), typeName, name, label, resolved.GetPrecision(), resolved.GetScale(), resolved.GetMaxLength(), resolved.GetFieldSize(), resolved.GetStoreIndex(), resolved.IsAutoIncrement(), resolved.IsReadOnly(), resolved.IsNullable(), resolved.IsUnique(), resolved.IsIndexed(), resolved.IsHidden(), resolved.IsComputed(), resolved.GetStoreTypeName(), resolved.GetCollationName(), NameValueHelper.FlattenDescriptor(resolved));
				return descriptor;
			}
			else
			{
				ColumnMetadata descriptor = null;
				return descriptor;
			}
		}
		/// <summary>
		/// Immutable pairing of an inner ordinal, or -1 for a computed column, with the requested
		/// column name.
		/// </summary>
		private sealed class ColumnBinding
		{
			public readonly int ordinal;
			public readonly string columnName;
			public ColumnBinding(int ordinal, string columnName)
			{
				this.ordinal = ordinal;
				this.columnName = columnName;
			}
		}
	}
}
