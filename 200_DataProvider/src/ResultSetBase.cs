/*
 * Base for result sets whose rows come from a subclass. The subclass supplies the row count
 * through GetDepth and a column's raw text through GetColumnValue, and this class handles cursor
 * position, column binding and value conversion. Initialize binds the schema's column nodes to
 * column descriptions through the column namer and then calls BuildReaders. ReadValue uses an
 * attribute value when the column has an alias. For large objects it calls a handler whose type
 * comes from a connection setting and caches the bytes per row. Otherwise it converts the text
 * with the column's reader.
 */
using System;
using System.IO;

namespace DataProvider
{
	internal abstract class ResultSetBase : ColumnFilteringAccessor
	{
		protected internal ColumnSchemaRow schemaRow;

		protected internal QualifiedName table;

		protected internal ItemList2<SqlNode> columnNodes;

		protected internal string[] columnAliases;

		protected internal ColumnNamer columnNamer;

		/// <summary>
		/// Zero-based cursor row; -1 means before the first row, and ReadValue refuses to read
		/// there.
		/// </summary>
		protected internal int rowIndex;

		protected internal bool ready;

		/// <summary>
		/// Kept apart from rowIndex; only the constructor, SetCurrentIndex and Rewind change it.
		/// </summary>
		private int currentIndex;

		private IRowHandler rowHandler;

		private DataStream stream;

		/// <summary>
		/// The row whose large-object values cachedValues holds, or -1 when nothing is cached.
		/// </summary>
		private int cachedRow;

		private int cachedColumn;

		/// <summary>
		/// One slot per column; DBNull.Value marks a large object that was fetched and came back
		/// null, unlike a null slot, which has not been fetched yet.
		/// </summary>
		private object[] cachedValues;

		private AttributeCollection2 attributes;

		public abstract override int GetDepth();

		internal abstract void SetSource(object source);

		protected internal abstract string GetColumnValue(int column);

		protected internal ResultSetBase(IDatabaseEx database, ColumnSchemaRow schema) : base(database, null)
		{
			schemaRow = schema;
			bool flag = schema != null;
			if (flag)
			{
				table = schema.GX();
				columnNodes = schema.Ga();
			}
			else
			{
				table = null;
				columnNodes = null;
			}
			currentIndex = -1;
			rowIndex = -1;
			cachedRow = -1;
			cachedColumn = -1;
			columnAliases = null;
		}

		public virtual void Initialize(ConnectionProperties<string, ColumnInfoCollection> tables)
		{
			bool flag = columnNamer == null;
			if (flag)
			{
				// A default namer is built only if none was set, and it follows the
				// IgnoreColumnCase setting.
				columnNamer = new bpZ(context, schemaRow, tables, context.GetBoolSetting(ConnectionOption.IgnoreColumnCase, false));
			}
			BindColumns(columnNodes);
			BuildReaders();
		}

		public void SetReady(bool value)
		{
			ready = value;
		}

		public void SetCurrentIndex(int index)
		{
			currentIndex = index;
		}

		public void SetColumnNamer(ColumnNamer namer)
		{
			columnNamer = namer;
		}

		public void SetAttributes(AttributeCollection2 values)
		{
			attributes = values;
			// Aliases are built on the first call only; later calls just replace the attribute
			// values.
			bool flag = columnAliases == null;
			if (flag)
			{
				BuildColumnAliases();
			}
		}

		public virtual object SaveState()
		{
			object result = null;
			return result;
		}

		public virtual void RestoreState(object state)
		{
			rowIndex = -1;
			stream = null;
			cachedRow = -1;
			cachedColumn = -1;
			cachedValues = null;
		}

		public override bool HasNextRow()
		{
			bool result;
			// Moves the cursor back one row and stops at row 0. From rowIndex 3 it goes to 2 and
			// returns true; at 0 or -1 it returns false and leaves the cursor where it is.
			bool flag = rowIndex <= 0;
			if (flag)
			{
				result = false;
			}
			else
			{
				rowIndex--;
				result = true;
			}
			return result;
		}

		public override bool HasPreviousRow()
		{
			int num = GetDepth();
			bool flag;
			if (typeInfo != null)
			{
				typeInfo.a(6, LogEntry.SqlResultSetLog, "QueryRS.Cursor: {0} of {1}", new object[]
				{
					rowIndex + 1,
					num
				});
			}
			// Moves the cursor forward while a row is left. With GetDepth 5, rowIndex 3 moves to
			// 4, and at 4 it returns false.
			flag = (rowIndex >= num - 1);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				rowIndex++;
				result = true;
			}
			return result;
		}

		public override bool Seek(int index)
		{
			int num = this.GetDepth();
			// -1 is accepted and puts the cursor before the first row; 0 through GetDepth minus
			// one selects that row.
			bool flag = index >= -1 && index < num;
			if (flag)
			{
				rowIndex = index;
				return true;
			}
			string b = "QueryResultSet";
			string a = "Index out of range: The index must be between 1 and {0}.";
			object[] array = new object[2];
			array[0] = 0;
			array[1] = num;
			throw new DetailedException(b, ErrorFactory5.q(a, array));
		}

		public override void Rewind()
		{
			// Clears the schema, column binding, cursor and attributes, and closes any open
			// stream, before the base class rewinds.
			schemaRow = null;
			table = null;
			columnNodes = null;
			currentIndex = -1;
			rowIndex = -1;
			attributes = null;
			columnNamer = null;
			ReleaseStream();
			base.Rewind();
		}

		public override object GetRawValue(int column)
		{
			// -99 tells ReadValue to use the column's own type code.
			return ReadValue(column, -99, -1);
		}

		public override object GetNestedValue(int column, int type)
		{
			return ReadValue(column, type, -1);
		}

		public override int GetCurrentIndex()
		{
			return currentIndex;
		}

		public override int GetCount()
		{
			// Returns the cursor row, which ReadLobValue uses as its cache key.
			return rowIndex;
		}

		private void BuildColumnAliases()
		{
			int num = columnNodes.GetCount();
			columnAliases = new string[num];
			for (int i = 0; i < columnNodes.GetCount(); i++)
			{
				// The entry stays null where the source's Qualifier fails this check, and
				// ReadValue then reads that column from its text.
				ColumnSourceHolder source = columnNodes.GetAt(i).s();
				bool flag = StringUtil.vO(source.Qualifier);
				if (!flag)
				{
					columnAliases[i] = source.GetTarget().GetPassword();
				}
			}
		}

		internal void BindColumns(ItemList2<SqlNode> nodes)
		{
			// A null node list binds zero columns.
			int num = (nodes == null) ? 0 : nodes.GetCount();
			base.columns = new ConnectionSettings5[num];
			for (int i = 0; i < num; i++)
			{
				SqlNode node = nodes.GetAt(i);
				ConnectionSettings5 column = columnNamer.DX(table, node);
				bool flag = column == null;
				if (flag)
				{
					// A column the namer cannot resolve stops binding with an error that names it.
					throw ErrorFactory5.d("", "The column '{0}' was not found.", new object[]
					{
						node.m() ? node.l() : node.q()
					});
				}
				string owner = column.GetUsername();
				string tableAlias;
				if (StringUtil.vO(owner))
				{
					owner = null;
					tableAlias = null;
				}
				else
				{
					QualifiedName source = node.Gk();
					bool flag3 = source == null;
					if (flag3)
					{
						source = schemaRow.GX();
					}
					// The table alias comes from the node's own source, then from the schema's
					// table, and if neither exists the owner name is used.
					tableAlias = ((source == null) ? owner : source.GetAlias());
				}
				base.columns[i] = ExtendedSettings.FromSettings(i, owner, tableAlias, column.GetPassword(), node.l(), column);
				// Each node gets a new source holder pointing at its bound column, and
				// BuildColumnAliases later reads it.
				node.U(CreateColumnSource(node, base.columns[i]));
			}
		}

		private ColumnSourceHolder CreateColumnSource(SqlNode node, ConnectionSettings5 column)
		{
			ColumnSourceHolder source = new ColumnSourceHolder(column);
			source.Alias = source.GetTarget().GetPassword();
			string text = node.l();
			bool flag = StringUtil.vO(source.Alias);
			if (flag)
			{
				source.Alias = "";
			}
			flag = StringUtil.vO(text);
			if (flag)
			{
				text = "";
			}
			text = text.ToLower();
			string extension = source.GetTarget().ResolveName("extension");
			flag = !StringUtil.vO(extension);
			if (flag)
			{
				source.Qualifier = extension;
			}
			string tableName = source.GetTarget().GetUsername();
			flag = (StringUtil.vO(tableName) && table != null);
			if (flag)
			{
				tableName = table.GetName();
			}
			// An internal column name replaces the alias only when UseInternalColumnNames is on, a
			// table name is known and DataTypeNames.H is false for it.
			flag = (context != null && !StringUtil.vO(tableName) && context.GetBoolSetting(ConnectionOption.UseInternalColumnNames, false));
			if (flag)
			{
				flag = DataTypeNames.H(tableName);
				if (!flag)
				{
					string internalName = column.ResolveName("internalcolumnname");
					flag = !StringUtil.vO(internalName);
					if (flag)
					{
						source.Alias = internalName;
					}
				}
			}
			// Later steps override earlier ones: any node that is not a ColumnExpression takes its
			// lower-cased text as alias, replacing an internal name set above.
			flag = (!(node is ColumnExpression));
			if (flag)
			{
				source.Alias = text;
			}
			// With PreferColumnLabels on, a node that passes node.m() also takes its lower-cased
			// text, provided there is a table and DataTypeNames.H is false for its name.
			flag = (context.GetBoolSetting(ConnectionOption.PreferColumnLabels, false) && table != null && !DataTypeNames.H(table.GetName()));
			if (flag)
			{
				flag = node.m();
				if (flag)
				{
					source.Alias = text;
				}
			}
			return source;
		}

		private object ReadValue(int column, int type, int scale)
		{
			ConnectionSettings5 info = null;
			// Reading before the cursor has moved onto a row fails, because rowIndex is still -1.
			if (rowIndex == -1)
			{
				throw new DetailedException("CBaseResultSet", ErrorFactory5.q("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			if (type == -99)
			{
				info = base.columns[column];
				type = info.GetPort();
			}
			switch (type)
			{
			case 7:
			case 8:
			case 15:
				// For type codes 7, 8 and 15 a missing scale comes from the column's GetPoolSize
				// value.
				if (scale == -1)
				{
					if (info == null)
					{
						info = base.columns[column];
					}
					scale = info.GetPoolSize();
				}
				break;
			}
			// An alias set through SetAttributes wins over the column text and skips type
			// conversion.
			bool flag = (columnAliases != null);
			if (flag)
			{
				string alias = columnAliases[column];
				flag = !StringUtil.vO(alias);
				if (flag)
				{
					return attributes.Lf(alias);
				}
			}
			string text = GetColumnValue(column);
			if (info == null)
			{
				info = base.columns[column];
			}
			if (type == 1)
			{
				// The large-object path is taken only when type 1 is asked for, the column's own
				// type is 1, GetTimeout is 3 and a handler type is set.
				flag = (info.GetPort() == 1 && info.GetTimeout() == 3);
				if (flag)
				{
					IRowHandler handler = GetRowHandler();
					if (handler != null)
					{
						return ReadLobValue(handler, info, column, text);
					}
				}
			}
			try
			{
				// For unsigned columns, a request for the column's own type, or for one the
				// coercion rules accept for the mapped type, is read as the mapped standard type.
				bool isUnsigned = StringUtil.tX(info.ResolveName("IsUnsigned"), false);
				if (isUnsigned)
				{
					int mapped = TypeCodeMapper.MapToStandard(info.GetPort());
					flag = (type != info.GetPort() && !TypeCoercionRules.MatchesTypeRule(type, mapped));
					if (!flag)
					{
						type = mapped;
					}
				}
				return readers[column].ei(text, type, scale);
			}
			catch (Exception ex)
			{
				SqlBuilder message = new SqlBuilder();
				// When customer data is hidden, the message leaves out the value and the first
				// exception.
				if (hideCustomerData)
				{
					message.NM("Error obtaining value for column '" + info.GetPassword() + "'. ");
				}
				else
				{
					message.NM("Error obtaining value '" + text + "' for column '" + info.GetPassword() + "'. ");
				}
				message.NM("Failed to convert  to datatype: '" + DataTypeNames.g(type) + "'. The original datatype of the column is: '" + DataTypeNames.g(info.GetPort()) + "'.");
				if (!hideCustomerData)
				{
					message.NM(" Original Exception: " + StringUtil.xB(ex));
				}
				// For types where ContainsColumn is true, the failure is only logged and the value
				// reads as null.
				if (ContainsColumn(type))
				{
					if (typeInfo != null)
					{
						typeInfo.a(0, LogEntry.SqlTranscriptLog, message.ToString(), new object[0]);
					}
					return null;
				}
				if (hideCustomerData)
				{
					throw new DetailedException("", message.ToString());
				}
				throw new DetailedException("", message.ToString(), ex);
			}
		}

		private object ReadLobValue(IRowHandler handler, ConnectionSettings5 info, int column, string text)
		{
			object value = null;
			// The cache is used only for the same cursor row. Moving to a new row starts a new
			// array, so values from earlier rows are dropped.
			bool flag = cachedValues != null && cachedRow == GetCount();
			if (flag)
			{
				value = cachedValues[column];
				if (value is byte[])
				{
					return value;
				}
				// A null that was already fetched is returned without calling the handler again.
				if (value == DBNull.Value)
				{
					return null;
				}
			}
			else
			{
				cachedValues = new object[GetColumnCount()];
			}
			AttributeCollection2 parameters = ReaderFactory.Create();
			parameters.XP("Value", text);
			ConnectionContext connection = context as ConnectionContext;
			if (connection != null)
			{
				// Without a ConnectionContext the handler is not called and the value stays null.
				value = handler.Execute(connection, info, parameters);
			}
			cachedRow = GetCount();
			cachedColumn = column;
			if (value != null)
			{
				MemoryStream memoryStream = new MemoryStream();
				// The handler's result is copied into a byte array in chunks of 1024 bytes, and
				// then dataStream.Oe is called.
				DataStream dataStream = (DataStream)value;
				byte[] array = new byte[1024];
				while (true)
				{
					int num = dataStream.U(array, 0, 1024);
					if (num <= 0)
					{
						break;
					}
					memoryStream.Write(array, 0, num);
				}
				dataStream.Oe();
				value = memoryStream.ToArray();
			}
			cachedValues[column] = ((value == null) ? DBNull.Value : value);
			return value;
		}

		private void ReleaseStream()
		{
			bool flag = stream != null;
			if (flag)
			{
				// Errors while closing are ignored, and the field is cleared either way.
				try
				{
					stream.Oe();
				}
				catch (Exception)
				{
				}
				finally
				{
					stream = null;
				}
			}
			cachedRow = -1;
			cachedColumn = -1;
			cachedValues = null;
		}

		private IRowHandler GetRowHandler()
		{
			if (rowHandler == null)
			{
				// The handler type comes from the LobHandlerType setting and is created once per
				// result set through its parameterless constructor. With no setting, null is
				// returned and the text path is used.
				object type = ((IDatabase)context).GetSettingValue(ConnectionOption.LobHandlerType);
				if (type != null)
				{
					rowHandler = (IRowHandler)Activator.CreateInstance((Type)type);
				}
			}
			return rowHandler;
		}
	}
}
