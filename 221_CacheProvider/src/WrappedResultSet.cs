/*
 * Adapts a CommandResult to ResultSetBase for a statement whose columns are the ColumnNode entries
 * reached through l.TU(). The constructor calls BuildColumnMap, which matches each node by
 * lower-cased name, optionally table-qualified, to a column position in Inner and stores it in
 * slots. Moves delegate to Inner and keep RowIndex in step. ReadValue reads a mapped column from
 * Inner. For an unmapped column it uses a source on the node's schema row, or returns null.
 */
using System;
using CacheProvider;

namespace CacheProvider
{
	internal class WrappedResultSet : ResultSetBase
	{
		/// <summary>
		/// RowIndex follows Inner's cursor and is -1 before the first successful move and after
		/// Reset.
		/// </summary>
		protected internal CommandResult Inner;

		/// <summary>
		/// There is one entry per column node, in node order, holding that node's position in Inner
		/// or -1.
		/// </summary>
		private WrappedResultSet.ColumnSlot[] slots;

		private bool useAlias;

		protected internal int RowIndex = -1;

		public WrappedResultSet(CommandResult inner, KeyNode statement, ConnectionContext connection) : this(inner, statement, connection, false)
		{
		}

		public WrappedResultSet(CommandResult inner, KeyNode statement, ConnectionContext connection, bool useAlias) : base(statement, connection, null)
		{
			this.useAlias = useAlias;
			this.Inner = inner;
			// slots must exist before any read, because ReadValue indexes it by column.
			this.BuildColumnMap();
		}

		public override void SetContext(ResultContext context)
		{
			this.Inner.SetContext(context);
		}

		public override object GetValue(int column)
		{
			return this.ReadValue(column, -1);
		}

		public override object GetValueConverted(int column, int type)
		{
			return this.ReadValue(column, type);
		}

		public override bool MovePrevious()
		{
			try
			{
				bool moved = this.Inner.MovePrevious();
				if (moved)
				{
					this.RowIndex--;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
			}
		}

		public override bool MoveNext()
		{
			try
			{
				bool moved = this.Inner.MoveNext();
				if (moved)
				{
					this.RowIndex++;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
			}
		}

		public override bool MoveToRow(int row)
		{
			try
			{
				// RowIndex changes only when Inner accepts the row, so a failed jump keeps the old
				// position.
				bool moved = this.Inner.MoveToRow(row);
				if (moved)
				{
					this.RowIndex = row;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
			}
		}

		public override void Reset()
		{
			try
			{
				this.Inner.Reset();
				this.RowIndex = -1;
			}
			catch (Exception ex)
			{
				throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
			}
		}

		public override int GetRowIndex()
		{
			return this.RowIndex;
		}

		public override int GetRowCount()
		{
			if (this.Inner != null)
			{
				return this.Inner.GetRowCount();
			}
			return -1;
		}

		private object ReadValue(int column, int type)
		{
			if (this.RowIndex == -1)
			{
				throw new ConnectorException("CBaseResultSet", ExceptionFactory.Q("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			ColumnNode node = l.TU().Y(column);
			ColumnSchemaRow schema = node.k();
			// A node without a schema row reads as null.
			if (schema == null || this.Inner == null || this.RowIndex == -1)
			{
				return null;
			}
			int index = this.slots[column].GetColumnIndex();
			object value = null;
			if (index > -1)
			{
				try
				{
					// Type -1 means none was requested. The schema descriptor's W() is then
					// requested from Inner when a descriptor exists; otherwise the raw value is
					// read.
					if (type == -1)
					{
						ColumnDescriptor descriptor = schema.d();
						if (descriptor != null)
						{
							value = this.Inner.GetConvertedValue(index, descriptor.W());
						}
						else
						{
							value = this.Inner.GetValue(index);
						}
					}
					else
					{
						value = this.Inner.GetConvertedValue(index, type);
					}
				}
				catch (Exception ex)
				{
					throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
				}
			}
			else if (schema.F != null && schema.bql)
			{
				// With no position in Inner, the value comes from schema.F.so(Inner). It is
				// converted only when a type was requested or found in the descriptor and differs
				// from nativeType, which is 16 when F has no type info.
				if (type == -1)
				{
					ColumnDescriptor descriptor = schema.d();
					if (descriptor != null)
					{
						type = descriptor.W();
					}
				}
				TypeInfo typeInfo = schema.F.sr();
				int nativeType;
				if (typeInfo != null)
				{
					nativeType = typeInfo.sl();
				}
				else
				{
					nativeType = 16;
				}
				try
				{
					value = schema.F.so(this.Inner);
				}
				catch (Exception ex)
				{
					throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
				}
				try
				{
					ColumnDescriptor descriptor = schema.d();
					if (type != -1 && type != nativeType)
					{
						// The value is first put through the one-argument k.u, then converted from
						// string to the target type with the descriptor's O() as scale.
						value = k.u(value);
						int scale = descriptor.O();
						value = k.u((string)value, type, scale);
					}
				}
				catch (Exception ex)
				{
					// When c(type) is true, the error text is passed to base.P.vH if P is set and
					// null is returned. Otherwise the exception is rethrown as is.
					if (c(type))
					{
						if (base.P != null)
						{
							base.P.vH(ExceptionFormatter.g(ex), 0);
						}
						return null;
					}
					throw;
				}
			}
			else if (schema.bqm != null && schema.J)
			{
				// The second source, schema.bqm.d(null), is always converted, to the requested
				// type or else the descriptor's W(), with the descriptor's O() as scale.
				value = schema.bqm.d(null);
				ColumnDescriptor descriptor = schema.d();
				if (type == -1)
				{
					type = descriptor.W();
				}
				int scale = descriptor.O();
				value = k.u((string)value, type, scale);
			}
			// A column with no position and neither source set returns null.
			return value;
		}

		public override int GetFetchSize()
		{
			// Fetch size and schema come only from an Inner that is a ResultSource. Any other
			// Inner gives -1 or null, and SetSchema does nothing.
			if (this.Inner is ResultSource)
			{
				return ((ResultSource)this.Inner).sA();
			}
			return -1;
		}

		internal override SchemaInfo GetSchema()
		{
			if (this.Inner is ResultSource)
			{
				return ((ResultSource)this.Inner).sf();
			}
			return null;
		}

		internal override void SetSchema(SchemaInfo schema)
		{
			if (this.Inner is ResultSource)
			{
				((ResultSource)this.Inner).Dv(schema);
			}
		}

		public override ResultSetBase GetNestedResult()
		{
			return null;
		}

		protected internal void BuildColumnMap()
		{
			// First pass: maps each Inner column's lower-cased name to its position.
			DefaultValueInfo columnIndexes = null;
			bool qualify = l.M();
			if (this.Inner != null)
			{
				try
				{
					ColumnDescriptor[] columns = this.Inner.GetColumns();
					if (columns != null && columns.Length > 0)
					{
						columnIndexes = new DefaultValueInfo();
						int position = 0;
						foreach (ColumnDescriptor column in columns)
						{
							string columnName = column.g().ToLower();
							// The table name comes from InternalTableName if set, else B(), else
							// the default scope's F(). For example, column "ID" of table "Orders"
							// becomes "orders.id" with position 0.
							if (qualify)
							{
								string internalTable = column.V("InternalTableName");
								string tableName;
								if (!StringUtil.pb(internalTable))
								{
									tableName = internalTable;
								}
								else
								{
									tableName = column.B();
									if (StringUtil.pb(tableName))
									{
										Scope scope = l.Tb();
										tableName = scope != null ? scope.F() : null;
									}
								}
								string key;
								if (StringUtil.pb(tableName))
								{
									key = columnName;
								}
								else
								{
									key = tableName.ToLower() + "." + columnName;
								}
								// When names repeat, the first position is kept.
								if (!columnIndexes.ContainsKey(key))
								{
									columnIndexes.I(key, position);
								}
							}
							else
							{
								if (!columnIndexes.ContainsKey(columnName))
								{
									columnIndexes.I(columnName, position);
								}
							}
							position++;
						}
					}
				}
				catch (Exception ex)
				{
					throw new ConnectorException("WrapperResultSet", ExceptionFormatter.g(ex));
				}
			}
			// Second pass: finds each node's lookup key in the map built above.
			Scope defaultScope = l.Tb();
			this.slots = new WrappedResultSet.ColumnSlot[l.TU().t()];
			for (int i = 0; i < l.TU().t(); i++)
			{
				object found = null;
				ColumnNode node = l.TU().Y(i);
				ColumnSchemaRow schema = node.k();
				string internalTable = null;
				if (schema != null && schema.d() != null)
				{
					internalTable = schema.d().V("InternalTableName");
				}
				string name = node.u();
				if (columnIndexes != null)
				{
					if (node is Selector)
					{
						// Columns computed by schema.F skip the lookup, so ReadValue takes the F
						// branch for them.
						if (schema != null && schema.bql && schema.F != null)
						{
							found = null;
						}
						else
						{
							// The key is the alias Y() when useAlias is set, otherwise u(). It is
							// qualified with internalTable, or else the node's own scope or the
							// default scope. For example, u() "ID" in scope "Orders" looks up
							// "orders.id".
							string lookup = this.useAlias ? node.Y() : node.u();
							if (qualify)
							{
								if (StringUtil.pb(internalTable))
								{
									Scope scope = node.TZ();
									if (scope == null)
									{
										scope = defaultScope;
									}
									if (scope != null)
									{
										string tableName = scope.F();
										if (!StringUtil.pb(tableName))
										{
											lookup = tableName.ToLower() + "." + lookup;
										}
									}
								}
								else
								{
									lookup = internalTable.ToLower() + "." + lookup;
								}
							}
							if (lookup != null)
							{
								found = columnIndexes.I(lookup.ToLower());
							}
						}
					}
					else if (node is ArgumentNode)
					{
						string lookup = node.Y();
						if (lookup != null)
						{
							found = columnIndexes.I(lookup.ToLower());
						}
					}
					else if (node is DisableRestriction)
					{
						// This kind of node is not looked up when F.sr() exists and its sK() is
						// false.
						if (schema != null && schema.F != null && schema.F.sr() != null && !schema.F.sr().sK())
						{
							found = null;
						}
						else
						{
							string lookup = node.Y();
							if (qualify)
							{
								if (StringUtil.pb(internalTable))
								{
									if (defaultScope != null)
									{
										string tableName = defaultScope.F();
										if (!StringUtil.pb(tableName))
										{
											lookup = tableName.ToLower() + "." + lookup;
										}
									}
								}
								else
								{
									lookup = internalTable.ToLower() + "." + lookup;
								}
							}
							found = columnIndexes.I(lookup.ToLower());
						}
					}
					else if (node is ParameterField)
					{
						string lookup = node.Y();
						found = columnIndexes.I(lookup.ToLower());
					}
				}
				// A null lookup result leaves -1, which sends ReadValue to the schema sources.
				int index = -1;
				if (found != null)
				{
					index = (int)found;
				}
				this.slots[i] = new WrappedResultSet.ColumnSlot(index, name);
			}
		}

		internal sealed class ColumnSlot
		{
			public ColumnSlot(int columnIndex, string name)
			{
				this.columnIndex = columnIndex;
				this.name = name;
			}

			public int GetColumnIndex()
			{
				return this.columnIndex;
			}

			private readonly int columnIndex;

			private readonly string name;
		}
	}
}
