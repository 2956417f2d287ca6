/*
 * Presents rows from boe as the result columns of a query command, mapping each result column to a
 * source position. Initialize must run after the optional setters and before any read. It builds
 * the row context if none was given, then one descriptor and one accessor slot per result column,
 * then each column's source ordinal, which depends on those slots. ReadColumnValue either runs a
 * column accessor or fetches by ordinal, converting when a type is requested. Row movement clears
 * the row context's variables and tracks the current row index.
 */
using System;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.ComponentModel;

namespace QueryRewriting
{
	internal class MappedDataReader : ParameterizedScriptBase, IPriority, IDecoder2
	{
		// fields
		protected internal int[] ordinals;
		/// <summary>
		/// Parallel to base.d and ordinals: entry i is the accessor for result column i, or null
		/// when the column is read by ordinal alone.
		/// </summary>
		protected internal IQueryExecutor[] fieldAccessors;
		protected internal QueryContext rowSource;
		private readonly QueryNode command;
		private SelectQuery sourceTable;
		private ExpressionList<Expression2> resultColumns;
		private FormulaFactory columnMapper;
		private IValueReader valueReader;
		private bool useSourceName;
		/// <summary>
		/// Index of the current row: -1 before the first move and after ReleaseState. GetPriority
		/// reports it.
		/// </summary>
		private Int32 currentRow;


		public MappedDataReader(ConnectionBase connection, QueryNode command, IItemCollection reader)
			: base(connection, reader)
		{
			this.command = command;
			if(this.command != null) {
				sourceTable = this.command.Tv();
				resultColumns = this.command.Th();
			}
			this.useSourceName = false;
			currentRow = -1;
		}

		// methods
		public void SetColumnMapping(FormulaFactory mapper)
		{
			columnMapper = mapper;
		}

		public void SetDataSource(IValueReader reader)
		{
			valueReader = reader;
		}

		public void SetRowSource(QueryContext context)
		{
			rowSource = context;
		}

		public void SetUseSourceName(bool value)
		{
			this.useSourceName = value;
		}

		public void Initialize()
		{
			// A row context passed through SetRowSource is kept; otherwise one is built from bof,
			// the command and every item boe.GetAllItems returns.
			if(rowSource == null)
				rowSource = new QueryContext(bof, command, boe.GetAllItems());
			rowSource.SetCursor(this);
			if(columnMapper == null)
				columnMapper = new FormulaFactory();
			// Descriptors must be built first, because ResolveOrdinals reads fieldAccessors to
			// decide which columns ShouldSkipColumn may drop.
			BuildColumnDescriptors(resultColumns);
			ResolveOrdinals();
		}

		public int GetPriority()
		{
			var row = currentRow;
			return row;
		}

		public override bool MoveToPrevious()
		{
			// Each move clears the row context's variables before asking boe, and changes
			// currentRow only when that call returns true. Exceptions are rethrown through
			// ExceptionConverter.ConvertToBase.
			if(D)
				return false;
			try {
				rowSource.ClearVariables();
				if(boe.IsEmpty()) {
					currentRow--;
					return true;
				}
				return false;
			}
			catch(System.Exception ex) {
				throw ExceptionConverter.ConvertToBase(ex);
			}
		}

		public override bool MoveToNext()
		{
			if(D)
				return false;
			try {
				rowSource.ClearVariables();
				if(boe.IsReadOnly()) {
					currentRow++;
					return true;
				}
				return false;
			}
			catch(System.Exception ex) {
				throw ExceptionConverter.ConvertToBase(ex);
			}
		}

		public override bool MoveToRow(int offset)
		{
			if(D)
				return false;
			try {
				rowSource.ClearVariables();
				// An offset that boe accepts becomes the current row directly, so currentRow is
				// set absolutely here rather than stepped.
				if(boe.ContainsIndex(offset)) {
					currentRow = offset;
					return true;
				}
				return false;
			}
			catch(System.Exception ex) {
				throw ExceptionConverter.ConvertToBase(ex);
			}
		}

		public override void ReleaseState()
		{
			// Own fields, including the base.d and base.w arrays, are cleared before
			// base.ReleaseState runs. The rowSource variables are cleared before the reference is
			// dropped.
			if(!D) {
				sourceTable = null;
				resultColumns = null;
				base.d = null;
				base.w = null;
				ordinals = null;
				rowSource.ClearVariables();
				rowSource = null;
				currentRow = -1;
				base.ReleaseState();
			}
		}

		public override object GetValue(int ordinal)
		{
			// -99 marks no requested type, so an accessor's value is returned as is, and other
			// columns go through ReadTypedValue's descriptor path. -1 is the row index.
			return ReadColumnValue(ordinal, -99/*NONE*/, -1);
		}

		public override object GetValueOfType(int ordinal, int type)
		{
			return ReadColumnValue(ordinal, type, -1);
		}

		public bool IsInRange(int columnIndex, int byteIndex)
		{
			// Returns false when ordinals are not yet resolved, the column has no source position,
			// or boe does not implement IDecoder2. Otherwise boe decides for the mapped position.
			if((ordinals != null) && (ordinals[columnIndex] > -1)) {
				// verify that implementation is byte reading enabled...
				if(boe is IDecoder2) {
					// column is found, we can access bytes directly.
					if(((IDecoder2) boe).IsInRange(ordinals[columnIndex], byteIndex)) {
						return true;
					}
				}
			}
			return false;
		}

		public bool TryDecode(int columnIndex, out byte[] buffer, out int bufferIndex, out int dataIndex, out System.Text.Encoding outEncoding)
		{
			// Makes none of the checks IsInRange makes, so it relies on IsInRange having returned
			// true for this column.
			var result = ((IDecoder2) boe).TryDecode(ordinals[columnIndex], out buffer, out bufferIndex, out dataIndex, out outEncoding);
			return result;
		}

		// utilities
		protected internal virtual ColumnInfo2 CreateColumnDescriptor(int index, string schema, Expression2 column, IQueryExecutor accessor)
		{
			var descriptor = CreateDefaultDescriptor(index, schema, column);
			return descriptor;
		}

		protected internal virtual object ReadColumnValue(int columnIndex, int type, int rowIndex)
		{
			if(boe == null)
				return null;
			// A column whose ordinal is -1 returns null without reading boe.
			var originPosition = ordinals[columnIndex];
			object value = null;
			if(originPosition > -1) {
				var accessor = this.fieldAccessors[columnIndex];
				if(accessor != null) {
					var sourceType = base.d[columnIndex].m();
					// A NumericLiteral accessor is evaluated against the row context; any other
					// accessor only selects the raw item at the column's source position.
					if(accessor is NumericLiteral) {
						try {
							value = accessor.Execute(rowSource, boe);
						}
						catch(System.Exception ex) {
							if(bog != null) bog.dd(0, LogCategory.SqlResultSet, ex);
							throw ExceptionConverter.ConvertToBase(ex);
						}
					}
					else
						value = boe.GetItemAt(originPosition);
					if(type == -99/*NONE*/)
						return value;
					return ConvertColumnValue(type, rowIndex, value, accessor, sourceType);
				}
				// Columns without an accessor, such as an aliased column that folds to a constant,
				// are read through ReadTypedValue.
				value = this.ReadTypedValue(columnIndex, type, originPosition);
			}
			return value;
		}

		/// <summary>
		/// Hook for subclasses: the base version never skips, so every column with an accessor
		/// keeps its resolved ordinal.
		/// </summary>
		protected internal virtual bool ShouldSkipColumn()
		{
			var skip = false;
			return skip;
		}

		protected internal object ReadTypedValue(int columnIndex, int type, int originPosition)
		{
			object value;
			try {
				if(type == -99/*NONE*/) {
					// use native value.
					var descriptor = base.d[columnIndex];
					if(descriptor != null)
						value = boe.GetItemPair(originPosition, descriptor.m());
					else
						value = boe.GetItemAt(originPosition); // fallback to raw data.
				}
				else
					value = boe.GetItemPair(originPosition, type);
			}
			catch(System.Exception ex) {
				throw ExceptionConverter.ConvertToBase(ex);
			}
			var result = value;
			return result;
		}

		protected internal object ConvertColumnValue(int type, int rowIndex, object value, IQueryExecutor column, int sourceType)
		{
			IValueConverter2 converter = null;
			try {
				// The converter is fetched from the row context on each call and receives the row
				// index, with null as the last argument.
				converter = rowSource.GetSecondaryTable();
				return converter.ConvertWithDefault(value, type, rowIndex, null);
			}
			catch(System.Exception ex) {
				// When this.b(type) holds, the failure is swallowed and null is returned.
				// Otherwise, when M holds, it becomes an InvalidValue error built from the
				// column's expression text and TypeMapper.J of both types. Failing that, the
				// original exception is rethrown with its stack trace.
				if(this.b(type)) {
					if(bog != null) bog.dd(0, LogCategory.SqlResultSet, ex);
					return null;
				}
				if(M) {
					var error = "Error obtaining value for column \'"
					            + column.GetExpression(rowSource).GetText()
					            + "\'. Failed to convert  to datatype: \'"
					            + TypeMapper.J(type)
					            + "\'. The original datatype of the column is: \'"
					            + TypeMapper.J(sourceType)
					            + "\'.";
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, error);
				}
				throw;
			}
		}

		protected internal ColumnInfo2 BuildColumnSchema(int index, Expression2 column, IQueryExecutor accessor)
		{
			var descriptor = accessor.GetResultSet(rowSource);
			ColumnInfo2 schema = new ColumnInfo3(index, "", "", null, null, column.t(), column.t(), global::TypeMapper.I(descriptor.f), 0, descriptor.S, descriptor.I, descriptor.e, false, false, false, true, true, false, false, null, null, null);
			return schema;
		}

		// utilities.
		private void BuildColumnDescriptors(ExpressionList<Expression2> columns)
		{
			// base.d and fieldAccessors are sized to the result column count, so index i in each
			// refers to the same column.
			var columnCount = columns == null ? 0 : columns.l();
			base.d = new ColumnInfo2[columnCount];
			this.fieldAccessors = new IQueryExecutor[columnCount];
			for(var index = 0; index < columnCount; index++) {
				var column = columns.t(index);
				var table = column.TB();
				ColumnInfo2 descriptor = null;
				var schema = table == null ? null : table.GetAlias();
				if(column is AliasedColumn) {
					var accessor = columnMapper.sx(column);
					IExpression expression = null;
					if(accessor is QGb)
						expression = ((QGb) accessor).Ku(rowSource);
					// An aliased column whose accessor yields a constant expression gets no
					// accessor and no descriptor here. It therefore falls back to
					// CreateDefaultDescriptor and is read by ordinal.
					if((expression == null) || !expression.IsConstant()) {
						descriptor = CreateColumnDescriptor(index, schema, column, accessor);
						this.fieldAccessors[index] = accessor;
					}
				}
				else if(column is ColumnAlias) {
					this.fieldAccessors[index] = columnMapper.sx(column);
					if(this.fieldAccessors[index] != null) {
						descriptor = BuildColumnSchema(index, column, this.fieldAccessors[index]);
					}
				}
				else if(column is ColumnDefinition) {
					var stringType = TypeDescriptor.p;
					descriptor = new ColumnInfo3(index, "", "", null, null, column.t(), column.t(), global::TypeMapper.I(stringType.f), 0, stringType.S, stringType.I, stringType.e, false, false, false, true, true, false, false, null, null, null);
				}
				// if all other column checks fail, we still need to construct a column description.
				if(descriptor == null)
					descriptor = CreateDefaultDescriptor(index, schema, column);
				base.d[index] = descriptor;
			}
		}

		private void ResolveOrdinals()
		{
			// With the native path on, source and result names are qualified as lowercase
			// alias.name wherever a table alias is found, so both sides must carry the same alias
			// to match.
			var nativePathEnabled = (command != null) && (command.Te() || command.Tx());
			FPS positions = null;
			if(boe != null) {
				try {
					var sourceColumns = boe.GetAllItems();
					if((sourceColumns != null) && (sourceColumns.Length > 0)) {
						positions = new FPS();
						var position = 0;
						foreach(var target in sourceColumns)
						{
							var name = target.GetDisplayName() != null ? target.GetDisplayName().ToLower() : target.J().ToLower();
							if(nativePathEnabled) {
								var table = target.GetTypeName();
								if(StringUtil2.CZ(table)) {
									var query = sourceTable;
									table = (query != null) ? query.GetAlias() : null;
								}
								if(!StringUtil2.CZ(table))
									name = table.ToLower() + "." + name;
							}
							// Names are lowercased and the first source position for a name is
							// kept: with source columns ID, Name, id the map holds id→0 and
							// name→1.
							if(!positions.ContainsKey(name))
								positions.b(name, position);
							position++;
						}
					}
				}
				catch(System.Exception ex) {
					throw ExceptionConverter.ConvertToBase(ex);
				}
			}
			var defaultTable = sourceTable;
			int columnCount = resultColumns == null ? 0 : resultColumns.l();
			ordinals = new int[columnCount];
			// Each result column looks its name up in the map. Unmatched columns, or all of them
			// when boe gave no items, get -1, which makes reads return null and IsInRange false.
			for(var index = 0; index < columnCount; index++) {
				var column = resultColumns.t(index);
				// NOTE: By default the result will always use the underlying resultset order.
				if(this.fieldAccessors[index] != null) {
					if(ShouldSkipColumn()) {
						ordinals[index] = -1;
						continue;
					}
				}
				object found = null;
				if(positions != null) {
					if(column is ColumnReference) {
						// useSourceName chooses between the column's t() and F() forms for the
						// lookup name.
						var name = this.useSourceName ? column.t() : column.F();
						if(nativePathEnabled) {
							var table = column.TB() ?? defaultTable;
							if (table != null) {
								var schema = table.GetAlias();
								if(!StringUtil2.CZ(schema))
									name = schema.ToLower() + "." + name;
							}
						}
						if (name != null)
							found = positions.S(name.ToLower());
					}
					else if(column is AliasedColumn) {
						// Aliased columns are qualified only with the default table's alias, never
						// with their own table.
						var name = column.t();
						if (nativePathEnabled) {
							if (defaultTable != null) {
								var schema = defaultTable.GetAlias();
								if(!StringUtil2.CZ(schema))
									name = schema.ToLower() + "." + name;
							}
						}
						found = positions.S(name.ToLower());
					}
					else {
						var table = column.TB() ?? defaultTable;
						var name = column.t()
						           ?? valueReader.PC(table, column).GetDisplayName();
						if(nativePathEnabled && (table != null)) {
							// without a table or default table the name stays unqualified.
							var schema = table.GetAlias();
							if(!StringUtil2.CZ(schema))
								name = schema.ToLower() + "." + name;
						}
						found = positions.S(name.ToLower());
					}
				}
				var ordinal = -1/*position_not_found*/;
				if(found != null)
					ordinal = (int) found;
				ordinals[index] = ordinal;
			}
		}

		private ColumnInfo2 CreateDefaultDescriptor(int index, string schema, Expression2 column)
		{
			// The source column is looked up first without a table and then with sourceTable. When
			// neither lookup finds one, the result is null and BuildColumnDescriptors stores that
			// null.
			var source = valueReader.PC(null, column);
			if(source == null)
				source = valueReader.PC(sourceTable, column);
			var name = (column is ColumnReference) ? column.F() : column.t();
			var label = column.t();
			if((name == null) && (label == null)) {
				name = source.J();
				label = source.GetDisplayName();
			}
			ColumnInfo2 descriptor;
			if(source != null) {
				// When command.Te() holds, a fixed true and two false values take the places of
				// source.Z(), source.SS() and source.Sc().
				if(command.Te())
					descriptor = new ColumnInfo3(index, source.c(), source.k(), source.Y(), schema, name, label, source.m(), source.X(), source.l(), source.H(), source.U(), source.R(), source.G(), source.O(), true, source.Si(), false, false, source.Sk(), source.SY(), PropertyListHelper.ToPairList(source));
				else
					descriptor = new ColumnInfo3(index, source.c(), source.k(), source.Y(), schema, name, label, source.m(), source.X(), source.l(), source.H(), source.U(), source.R(), source.G(), source.O(), source.Z(), source.Si(), source.SS(), source.Sc(), source.Sk(), source.SY(), PropertyListHelper.ToPairList(source));
			}
			else
				descriptor = null;
			return descriptor;
		}

	} // end of class
}
