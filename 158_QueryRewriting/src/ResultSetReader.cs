/*
 * Presents an inner reader's rows as the columns of a database object's definition, mapping each
 * column either to an inner ordinal or to a ColumnSource that computes it. Callers may set the
 * cursor, mapper, resolver, alias flag and name map, then call Initialize. Initialize fills in a
 * missing cursor and mapper, attaches the cursor, and builds descriptors with BuildColumns and
 * then ordinals with BuildOrdinals, so the settings those use belong before it. Moves clear the
 * cursor cache and track the position, and reads go through the overridable ReadValue.
 */
namespace QueryRewriting
{
	using System;
	using System.Text;
	internal class ResultSetReader : ColumnReaderBase2, ICounter, IBufferReader
	{
		/// <summary>
		/// Inner ordinal for each definition column, or -1 when it has no match or is read through
		/// its source.
		/// </summary>
		protected internal int[] columnOrdinals;
		/// <summary>
		/// Source for each definition column that has one, else null; BuildColumns fills it and
		/// BuildOrdinals reads it.
		/// </summary>
		protected internal ColumnSource[] columnSources;
		protected internal CreateDefaultStore cursor;
		private readonly DbObject dbObject;
		private MappingSpec table;
		private ColumnCollection<NamedReference> definitionColumns;
		private ResultBuilder columnMapper;
		private ResolverBase fieldResolver;
		private bool useAliases;
		/// <summary>
		/// -1 before the first row and after Close; moved by one on each successful step and set to
		/// the row by MoveTo.
		/// </summary>
		private int position;
		private LookupTable<string, string> nameMap;
		
		public ResultSetReader(ConfigSource config, DbObject source, DataReaderWrapper reader) : base(config, reader)
		{
			this.dbObject = source;
			if (this.dbObject != null)
			{
				this.table = this.dbObject.GetIdentifier();
				this.definitionColumns = this.dbObject.GetDefinitionColumns();
			}
			this.useAliases = false;
			this.position = -1;
		}
		
		public void SetColumnMapper(ResultBuilder mapper)
		{
			this.columnMapper = mapper;
		}
		
		public void SetFieldResolver(ResolverBase resolver)
		{
			this.fieldResolver = resolver;
		}
		
		public void SetCursor(CreateDefaultStore value)
		{
			this.cursor = value;
		}
		
		public void SetUseAliases(bool value)
		{
			this.useAliases = value;
		}
		
		public void SetNameMap(LookupTable<System.String, System.String> map)
		{
			this.nameMap = map;
		}
		
		public void Initialize()
		{
			if (this.cursor == null)
			{
				// A cursor given through SetCursor is kept; otherwise one is made from the config,
				// the object and the inner columns.
				this.cursor = new CreateDefaultStore(base.Config, this.dbObject, Reader.GetColumns());
			}
			this.cursor.Attach(this);
			if (this.columnMapper == null)
			{
				this.columnMapper = new ResultBuilder();
			}
			// BuildColumns has to come first, because BuildOrdinals reads the columnSources array
			// it fills.
			this.BuildColumns(this.definitionColumns);
			this.BuildOrdinals();
		}
		
		public int GetPosition()
		{
			int result = this.position;
			return result;
		}
		
		public override bool MovePrevious()
		{
			bool result;
			if (base.IsClosed)
			{
				result = false;
			}
			else
			{
				try
				{
					// The cache is cleared before every move attempt, even one that fails;
					// position changes only when the inner move succeeds, and failures are
					// rethrown through ExceptionFactory.Wrap.
					this.cursor.ClearCache();
					if (Reader.MovePrevious())
					{
						this.position--;
						result = true;
						return result;
					}
					result = false;
				}
				catch (System.Exception ex)
				{
					throw ExceptionFactory.Wrap(ex);
				}
			}
			return result;
		}
		
		public override bool MoveNext()
		{
			bool result;
			if (base.IsClosed)
			{
				result = false;
			}
			else
			{
				try
				{
					this.cursor.ClearCache();
					if (Reader.MoveNext())
					{
						this.position++;
						result = true;
						return result;
					}
					result = false;
				}
				catch (System.Exception ex)
				{
					throw ExceptionFactory.Wrap(ex);
				}
			}
			return result;
		}
		
		public override bool MoveTo(int row)
		{
			bool result;
			if (base.IsClosed)
			{
				result = false;
			}
			else
			{
				try
				{
					this.cursor.ClearCache();
					if (Reader.MoveTo(row))
					{
						// Position becomes the requested row itself, so later steps count from it.
						this.position = row;
						result = true;
						return result;
					}
					result = false;
				}
				catch (System.Exception ex)
				{
					throw ExceptionFactory.Wrap(ex);
				}
			}
			return result;
		}
		
		public override void Close()
		{
			// IsClosed makes this run once; the cursor is used unchecked, so Close expects
			// Initialize to have run first.
			if (!base.IsClosed)
			{
				this.table = null;
				this.definitionColumns = null;
				this.Columns = null;
				base.ColumnIndex = null;
				this.columnOrdinals = null;
				this.cursor.ClearCache();
				this.cursor = null;
				this.position = -1;
				base.Close();
			}
		}
		
		public override System.Object GetValue(int ordinal)
		{
			// -99 asks ReadValue for no explicit conversion, though ReadRawValue still converts
			// mapped source-less columns to their descriptor's code.
			System.Object result = this.ReadValue(ordinal, -99, -1);
			return result;
		}
		
		public override System.Object GetConvertedValue(int ordinal, int typeCode)
		{
			System.Object result = this.ReadValue(ordinal, typeCode, -1);
			return result;
		}
		
		public bool HasBlobData(int ordinal, int offset)
		{
			bool result;
			// True only for a column mapped to an inner ordinal, with an inner reader that
			// implements IBufferReader and reports blob data at that offset; computed and unmapped
			// columns give false.
			if (this.columnOrdinals != null && this.columnOrdinals[ordinal] > -1 && (Reader is IBufferReader) && ((IBufferReader)Reader).HasBlobData(this.columnOrdinals[ordinal], offset))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		public bool TryReadBlob(int ordinal, out byte[] data, out int offset, out int length, out Encoding encoding)
		{
			// Needs what HasBlobData checks: an inner reader that implements IBufferReader and a
			// built ordinal table.
			bool result = ((IBufferReader)Reader).TryReadBlob(this.columnOrdinals[ordinal], out data, out offset, out length, out encoding);
			return result;
		}
		
		/// <summary>
		/// Resolves the reference by name; DirectResultSetReader overrides this to use the source's
		/// resolved info instead.
		/// </summary>
		protected internal virtual ColumnDescriptor CreateColumn(int ordinal, System.String ownerName, NamedReference reference, ColumnSource source)
		{
			ColumnDescriptor result = this.CreateResolvedColumn(ordinal, ownerName, reference);
			return result;
		}
		
		/// <summary>
		/// For a mapped column with a source, a ComputedColumnSource is evaluated through the
		/// cursor and any other source reads the inner value. The result is converted unless
		/// typeCode is -99, with the column's GetColumnSize value passed as the original type code.
		/// A mapped column without a source goes through ReadRawValue. An unmapped column reads as
		/// null here even when it has a source.
		/// </summary>
		protected internal virtual System.Object ReadValue(int ordinal, int typeCode, int size)
		{
			System.Object result;
			if (this.Reader == null)
			{
				result = null;
			}
			else
			{
				int innerOrdinal = this.columnOrdinals[ordinal];
				System.Object value;
				if (innerOrdinal > -1)
				{
					ColumnSource source = this.columnSources[ordinal];
					if (source != null)
					{
						int nativeTypeCode = this.Columns[ordinal].GetColumnSize();
						if (source is ComputedColumnSource)
						{
							try
							{
								value = source.Evaluate(this.cursor, this.Reader);
							}
							catch (System.Exception ex)
							{
								if (base.Logger != null)
								{
									base.Logger.Log(0, LogCategory.SqlResultSet, ex);
								}
								throw ExceptionFactory.Wrap(ex);
							}
						}
						else
						{
							value = this.Reader.GetValue(innerOrdinal);
						}
						if (typeCode == -99)
						{
							result = value;
						}
						else
						{
							result = this.ConvertValue(typeCode, size, value, source, nativeTypeCode);
						}
					}
					else
					{
						value = this.ReadRawValue(ordinal, typeCode, innerOrdinal);
						result = value;
					}
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
		
		protected internal virtual bool ConvertsOnRead()
		{
			bool result = false;
			return result;
		}
		
		protected internal System.Object ReadRawValue(int ordinal, int typeCode, int innerOrdinal)
		{
			System.Object result;
			try
			{
				// Without a target type, a column that has a descriptor is still converted to that
				// descriptor's GetColumnSize code; only a null descriptor returns the raw inner
				// value.
				if (typeCode == -99)
				{
					ColumnDescriptor column = this.Columns[ordinal];
					if (column != null)
					{
						result = this.Reader.GetConvertedValue(innerOrdinal, column.GetColumnSize());
					}
					else
					{
						result = this.Reader.GetValue(innerOrdinal);
					}
				}
				else
				{
					result = this.Reader.GetConvertedValue(innerOrdinal, typeCode);
				}
			}
			catch (System.Exception ex)
			{
				throw ExceptionFactory.Wrap(ex);
			}
			return result;
		}
		
		/// <summary>
		/// Converts with the cursor's converter. When IsErrorIgnored holds for the target type, a
		/// failure is logged and gives null. Otherwise the original exception is rethrown if
		/// ThrowOnConversionError is false, or a ConversionFailed error naming the column function
		/// and both type names is thrown if it is true.
		/// </summary>
		protected internal System.Object ConvertValue(int typeCode, int size, System.Object value, ColumnSource source, int originalTypeCode)
		{
			System.Object result;
			try
			{
				ValueConverter converter = this.cursor.GetConverter();
				result = converter.Convert(value, typeCode, size, null);
			}
			catch (System.Exception ex)
			{
				if (this.IsErrorIgnored(typeCode))
				{
					if (base.Logger != null)
					{
						base.Logger.Log(0, LogCategory.SqlResultSet, ex);
					}
					result = null;
				}
				else
				{
					if (!this.ThrowOnConversionError)
					{
						throw;
					}
					System.String message = "Error obtaining value for column '" + source.GetFunction(this.cursor).GetName() + "'. Failed to convert  to datatype: '" + DefaultValues2.GetTypeName(typeCode) + "'. The original datatype of the column is: '" + DefaultValues2.GetTypeName(originalTypeCode) + "'.";
					throw CacheErrorFactory.Create(ErrorCode.ConversionFailed, message, new System.Object[0]);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Names the descriptor by the reference alias and takes its type code, length, precision
		/// and scale from the source's resolved info; unsigned types get an IsUnsigned=true
		/// property pair.
		/// </summary>
		protected internal ColumnDescriptor CreateColumnFromField(int ordinal, NamedReference reference, ColumnSource source)
		{
			ResolvedInfo info = source.GetResolvedInfo(this.cursor);
			return new ErrorInfo(ordinal, "", "", null, null, reference.GetAlias(), reference.GetAlias(), TypeResolver2.GetTypeCode(info.DataType), 0, info.Length, info.Precision, info.Scale, false, false, false, true, true, false, false, null, null, DefaultValues2.IsUnsignedType(info.DataType) ? PairListHelper.AddPair(null, "IsUnsigned", "true") : null);
		}
		
		/// <summary>
		/// Produces one descriptor per definition column, at the same index. Routine references use
		/// the mapper's source unless it yields a hidden function, and constants get a field-based
		/// descriptor when the mapper has a source for them. Binary predicates get an unknown-type
		/// descriptor. Anything still null falls back to CreateResolvedColumn, which can itself
		/// return null.
		/// </summary>
		private void BuildColumns(ColumnCollection<NamedReference> references)
		{
			int count = (references == null) ? 0 : references.GetCount();
			this.Columns = new ColumnDescriptor[count];
			this.columnSources = new ColumnSource[count];
			for (int i = 0; i < count; i++)
			{
				NamedReference reference = references.Get(i);
				MappingSpec owner = reference.GetOwner();
				ColumnDescriptor column = null;
				System.String ownerName = (owner == null) ? null : owner.GetName();
				if (reference is RoutineReference)
				{
					ColumnSource source = this.columnMapper.GetSource(reference);
					ConnectionFunction function = null;
					if (source is FunctionColumnSource)
					{
						function = ((FunctionColumnSource)source).GetFunction(this.cursor);
					}
					// A hidden function stores neither descriptor nor source, so the column is
					// resolved like a field and later mapped by its alias.
					if (function == null || !function.IsHidden())
					{
						column = this.CreateColumn(i, ownerName, reference, source);
						this.columnSources[i] = source;
					}
				}
				else
				{
					if (reference is ConstNode)
					{
						this.columnSources[i] = this.columnMapper.GetSource(reference);
						if (this.columnSources[i] != null)
						{
							column = this.CreateColumnFromField(i, reference, this.columnSources[i]);
						}
					}
					else
					{
						if (reference is BinaryPredicate)
						{
							ResolvedInfo info = ResolvedInfo.Unknown;
							column = new ErrorInfo(i, "", "", null, null, reference.GetAlias(), reference.GetAlias(), TypeResolver2.GetTypeCode(info.DataType), 0, info.Length, info.Precision, info.Scale, false, false, false, true, true, false, false, null, null, null);
						}
					}
				}
				if (column == null)
				{
					column = this.CreateResolvedColumn(i, ownerName, reference);
				}
				this.Columns[i] = column;
			}
		}
		
		/// <summary>
		/// Example: with a map from "cust" to "customer_id", "cust" becomes "customer_id"; unmapped
		/// names, a null map or a null name come back unchanged.
		/// </summary>
		private System.String MapName(System.String name)
		{
			System.String result;
			if (this.nameMap != null && name != null)
			{
				System.String mapped = this.nameMap.Get(name);
				result = ((mapped != null) ? mapped : name);
			}
			else
			{
				result = name;
			}
			return result;
		}
		
		/// <summary>
		/// Acts only when the name map renames the name to something different ignoring case, then
		/// returns the first inner column whose base column name equals the mapped name ignoring
		/// case, or null.
		/// </summary>
		private ColumnDescriptor FindMappedColumn(System.String name)
		{
			ColumnDescriptor result;
			if (this.nameMap == null || name == null || this.Reader == null)
			{
				result = null;
			}
			else
			{
				System.String mapped = this.MapName(name);
				if (StringUtil.EqualsIgnoreCase(mapped, name))
				{
					result = null;
				}
				else
				{
					ColumnDescriptor[] columns = this.Reader.GetColumns();
					if (columns == null)
					{
						result = null;
					}
					else
					{
						ColumnDescriptor[] candidates = columns;
						for (int i = 0; i < candidates.Length; i++)
						{
							ColumnDescriptor column = candidates[i];
							if (StringSlice.EqualsIgnoreCase(mapped, column.GetBaseColumnName()))
							{
								result = column;
								return result;
							}
						}
						result = null;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// The resolver set through SetFieldResolver is tried first; the name-map search by alias
		/// is only a fallback.
		/// </summary>
		private ColumnDescriptor ResolveColumn(MappingSpec owner, NamedReference reference)
		{
			ColumnDescriptor column = this.fieldResolver.Resolve(owner, reference);
			if (column == null)
			{
				column = this.FindMappedColumn(reference.GetAlias());
			}
			ColumnDescriptor result = column;
			return result;
		}
		
		/// <summary>
		/// Works in two passes: it first builds a lowercase name to inner index table, then looks
		/// up a key built from each definition column, giving -1 on no match. Keys are
		/// schema-qualified only for read-only or deferred objects.
		/// </summary>
		private void BuildOrdinals()
		{
			bool qualify = this.dbObject != null && (this.dbObject.IsReadOnly() || this.dbObject.IsDeferred());
			ColumnEncodings ordinals = null;
			if (this.Reader != null)
			{
				try
				{
					ColumnDescriptor[] columns = this.Reader.GetColumns();
					if (columns != null && columns.Length > 0)
					{
						ordinals = new ColumnEncodings();
						int index = 0;
						ColumnDescriptor[] candidates = columns;
						for (int i = 0; i < candidates.Length; i++)
						{
							ColumnDescriptor column = candidates[i];
							// An unnamed column still takes an index so later entries keep their
							// inner positions; when names repeat, the first index wins.
							if (column == null || (column.GetBaseColumnName() == null && column.GetNativeTypeName() == null))
							{
								index++;
							}
							else
							{
								System.String name = (column.GetBaseColumnName() != null) ? column.GetBaseColumnName().ToLower() : column.GetNativeTypeName().ToLower();
								System.String qualifiedName;
								if (qualify)
								{
									System.String schema = column.GetBaseSchemaName();
									if (StringUtil.IsNullOrEmpty(schema))
									{
										MappingSpec owner = this.table;
										schema = ((owner != null) ? owner.GetName() : null);
									}
									if (StringUtil.IsNullOrEmpty(schema))
									{
										qualifiedName = name;
									}
									else
									{
										// Example: base column "ID" with no base schema in a table
										// named "Sales" is stored as "sales.id" when qualifying
										// and as "id" otherwise.
										qualifiedName = schema.ToLower() + "." + name;
									}
									if (!ordinals.ContainsKey(qualifiedName))
									{
										ordinals.Put(qualifiedName, index);
									}
								}
								else
								{
									if (!ordinals.ContainsKey(name))
									{
										ordinals.Put(name, index);
									}
								}
								index++;
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					throw ExceptionFactory.Wrap(ex);
				}
			}
			MappingSpec defaultOwner = this.table;
			int count = (this.definitionColumns == null) ? 0 : this.definitionColumns.GetCount();
			this.columnOrdinals = new int[count];
			for (int i = 0; i < count; i++)
			{
				NamedReference reference = this.definitionColumns.Get(i);
				if (this.columnSources[i] != null)
				{
					// Columns with a source skip the lookup and get -1 when ConvertsOnRead is
					// true, so ReadValue evaluates them.
					if (this.ConvertsOnRead())
					{
						this.columnOrdinals[i] = -1;
						continue;
					}
				}
				System.Object found = null;
				if (ordinals != null)
				{
					if (reference is NamedExpression)
					{
						// Named expressions use the mapped alias when a name map is set, else
						// alias or name according to useAliases, and when qualifying are prefixed
						// with their own owner or the default table.
						System.String key;
						if (this.nameMap != null && reference.GetAlias() != null)
						{
							key = this.MapName(reference.GetAlias());
						}
						else
						{
							key = (this.useAliases ? reference.GetAlias() : reference.GetName());
						}
						if (qualify)
						{
							MappingSpec owner = reference.GetOwner();
							if (owner == null)
							{
								owner = defaultOwner;
							}
							if (owner != null)
							{
								System.String ownerName = owner.GetName();
								if (!StringUtil.IsNullOrEmpty(ownerName))
								{
									key = ownerName.ToLower() + "." + key;
								}
							}
						}
						if (key != null)
						{
							found = ordinals.Get(key.ToLower());
						}
					}
					else
					{
						System.String key;
						if (reference is RoutineReference)
						{
							// Routine references are keyed by their mapped alias and, when
							// qualifying, prefixed only by the default table, never their own
							// owner.
							key = this.MapName(reference.GetAlias());
							if (qualify)
							{
								if (defaultOwner != null)
								{
									System.String ownerName = defaultOwner.GetName();
									if (!StringUtil.IsNullOrEmpty(ownerName))
									{
										key = ownerName.ToLower() + "." + key;
									}
								}
							}
							found = ordinals.Get(key.ToLower());
						}
						else
						{
							MappingSpec owner = reference.GetOwner();
							if (owner == null)
							{
								owner = defaultOwner;
							}
							// Other references use the mapped alias, falling back to the base
							// column name the field resolver finds when that is null.
							key = this.MapName(reference.GetAlias());
							if (key == null)
							{
								ColumnDescriptor resolved = this.ResolveColumn(owner, reference);
								if (resolved != null)
								{
									key = resolved.GetBaseColumnName();
								}
							}
							// Without an owner or default owner the key stays unqualified.
							if (qualify && owner != null)
							{
								System.String ownerName = owner.GetName();
								if (!StringUtil.IsNullOrEmpty(ownerName))
								{
									key = ownerName.ToLower() + "." + key;
								}
							}
							if (key != null)
							{
								found = ordinals.Get(key.ToLower());
							}
						}
					}
				}
				// The column stays -1 when the inner reader is null or has no columns, or when no
				// key matches.
				int ordinal = -1;
				if (found != null)
				{
					ordinal = (int)found;
				}
				this.columnOrdinals[i] = ordinal;
			}
		}
		
		private ColumnDescriptor CreateResolvedColumn(int ordinal, System.String ownerName, NamedReference reference)
		{
			// Resolution is tried without an owner first, then with the object's table.
			ColumnDescriptor column = this.ResolveColumn(null, reference);
			if (column == null)
			{
				column = this.ResolveColumn(this.table, reference);
			}
			System.String name = (reference is NamedExpression) ? reference.GetName() : reference.GetAlias();
			System.String alias = reference.GetAlias();
			// Name and alias fall back to the resolved column's native type name and base column
			// name only when both are null.
			if (name == null && alias == null && column != null)
			{
				name = column.GetNativeTypeName();
				alias = column.GetBaseColumnName();
			}
			// An unresolved reference yields null, which BuildColumns stores as the descriptor.
			if (column == null)
			{
				return null;
			}
			ColumnDescriptor result;
			// For read-only objects the copy passes true where the column's IsHidden value goes,
			// and false for IsSigned and IsNullable; otherwise all three are copied.
			if (this.dbObject.IsReadOnly())
			{
				result = new ErrorInfo(ordinal, column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), ownerName, name, alias, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), true, column.IsExpression(), false, false, column.GetBaseTableName(), column.GetCatalogName(), PairListHelper.Flatten(column));
			}
			else
			{
				result = new ErrorInfo(ordinal, column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), ownerName, name, alias, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), PairListHelper.Flatten(column));
			}
			return result;
		}
	}
}
