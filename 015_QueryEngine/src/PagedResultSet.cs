/*
 * Wraps an inner IResultSet so the columns of ResultTable can be read by their own positions. The
 * constructor stores Inner, then calls the virtual BuildColumnMap to fill ColumnMaps (an inner
 * position or -1 per column), then BuildColumnInfos. ReadValue reads mapped columns from Inner and
 * computes unmapped ones from their ColumnDesc. Cursor calls forward to Inner and track
 * CurrentRow, which must differ from -1 before any read. IBitSet calls forward to Inner when it
 * implements that interface.
 */
using System;

namespace QueryEngine;

internal class PagedResultSet : ITransport, IBitSet
{
	/// <summary>
	/// A null Inner makes GetFieldCount return -1 and ReadValue return null, and leaves every slot
	/// built by this class's BuildColumnMap at -1.
	/// </summary>
	protected internal IResultSet Inner;

	/// <summary>
	/// Indexed like ResultTable's column list; -1 marks a column that is computed, taken from a
	/// literal, or read as null.
	/// </summary>
	protected internal PagedResultSet.ColumnSlot[] ColumnMaps;

	private bool useAliasNames;

	/// <summary>
	/// One ColumnDesc per ResultTable column; a null entry makes ReadValue return null for that
	/// column.
	/// </summary>
	private ColumnDesc[] columnInfos;

	public PagedResultSet(IResultSet inner, ColumnSpec spec, IProviderContext context) : this(inner, spec, context, false)
	{
	}

	/// <summary>
	/// -1 means not positioned, and ReadValue throws while it holds.
	/// </summary>
	protected internal int CurrentRow = -1;

	/// <summary>
	/// BuildColumnMap is virtual, so a derived override runs here, before the derived constructor's
	/// own body.
	/// </summary>
	public PagedResultSet(IResultSet inner, ColumnSpec spec, IProviderContext context, bool useAliasNames) : base(spec, context, null)
	{
		this.useAliasNames = useAliasNames;
		this.Inner = inner;
		this.BuildColumnMap();
		this.columnInfos = this.BuildColumnInfos();
	}

	public override void CloseInto(IValueSink sink)
	{
		this.Inner.CloseInto(sink);
	}

	/// <summary>
	/// -99 means no type was requested, so ReadValue falls back to the column definition's type.
	/// </summary>
	public override object GetRawValue(int index)
	{
		object result = this.ReadValue(index, -99);
		return result;
	}

	public override object ReadTypedValue(int index, int type)
	{
		object result = this.ReadValue(index, type);
		return result;
	}

	/// <summary>
	/// A true answer from Inner steps CurrentRow back by one; failures are rethrown as
	/// ConnectionException keeping the original as inner exception.
	/// </summary>
	public override bool HasRows()
	{
		bool result;
		try
		{
			bool moved = this.Inner.HasRows();
			bool shouldUpdate = moved;
			if (shouldUpdate)
			{
				this.CurrentRow--;
			}
			result = moved;
		}
		catch (Exception innerException)
		{
			throw new ConnectionException("WrapperResultSet", CryptoException.e(innerException), innerException);
		}
		return result;
	}

	/// <summary>
	/// A true answer advances CurrentRow by one. Traced: from -1 a true result gives 0 and reads
	/// work; a true HasRows then returns it to -1, and ReadValue throws.
	/// </summary>
	public override bool IsClosed()
	{
		bool result;
		try
		{
			bool moved = this.Inner.IsClosed();
			bool shouldUpdate = moved;
			if (shouldUpdate)
			{
				this.CurrentRow++;
			}
			result = moved;
		}
		catch (Exception innerException)
		{
			throw new ConnectionException("WrapperResultSet", CryptoException.e(innerException), innerException);
		}
		return result;
	}

	/// <summary>
	/// Only a true answer moves CurrentRow to row, so a failed positioning keeps the previous
	/// position.
	/// </summary>
	public override bool HasRowAt(int row)
	{
		bool result;
		try
		{
			bool moved = this.Inner.HasRowAt(row);
			bool shouldUpdate = moved;
			if (shouldUpdate)
			{
				this.CurrentRow = row;
			}
			result = moved;
		}
		catch (Exception innerException)
		{
			throw new ConnectionException("WrapperResultSet", CryptoException.e(innerException), innerException);
		}
		return result;
	}

	public override void Close()
	{
		try
		{
			this.Inner.Close();
		}
		catch (Exception innerException)
		{
			throw new ConnectionException("WrapperResultSet", CryptoException.e(innerException), innerException);
		}
	}

	public override int GetRowIndex()
	{
		int result = this.CurrentRow;
		return result;
	}

	public override int GetFieldCount()
	{
		int result;
		bool hasInner = this.Inner != null;
		if (hasInner)
		{
			result = this.Inner.GetFieldCount();
		}
		else
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Forwards only when Inner implements IBitSet, otherwise throws ConnectionException from the
	/// not-supported template; the IBitSet members below follow the same pattern except Reset.
	/// </summary>
	public bool IsSet(int index)
	{
		bool result;
		bool supported = this.Inner is IBitSet;
		if (supported)
		{
			result = ((IBitSet)this.Inner).IsSet(index);
		}
		else
		{
			string msg = "WrapperResultSet";
			string text = "The method '{0}' is not supported yet.";
			object[] array = new object[1];
			array[0] = "setIndexWithinPage";
			throw new ConnectionException(msg, ErrorFactory.y(text, array));
		}
		return result;
	}

	public void SetBit(int index)
	{
		bool supported = this.Inner is IBitSet;
		if (supported)
		{
			((IBitSet)this.Inner).SetBit(index);
		}
		else
		{
			string msg = "WrapperResultSet";
			string text = "The method '{0}' is not supported yet.";
			object[] array = new object[1];
			array[0] = "setCacheSize";
			throw new ConnectionException(msg, ErrorFactory.y(text, array));
		}
	}

	public int GetSetCount()
	{
		int result;
		bool supported = this.Inner is IBitSet;
		if (supported)
		{
			result = ((IBitSet)this.Inner).GetSetCount();
		}
		else
		{
			string msg = "WrapperResultSet";
			string text = "The method '{0}' is not supported yet.";
			object[] array = new object[1];
			array[0] = "getRowsInPage";
			throw new ConnectionException(msg, ErrorFactory.y(text, array));
		}
		return result;
	}

	public int GetFirstSet()
	{
		int result;
		bool supported = this.Inner is IBitSet;
		if (supported)
		{
			result = ((IBitSet)this.Inner).GetFirstSet();
		}
		else
		{
			string msg = "WrapperResultSet";
			string text = "The method '{0}' is not supported yet.";
			object[] array = new object[1];
			array[0] = "getCacheSize";
			throw new ConnectionException(msg, ErrorFactory.y(text, array));
		}
		return result;
	}

	public bool IsEmpty()
	{
		bool result;
		bool supported = this.Inner is IBitSet;
		if (supported)
		{
			result = ((IBitSet)this.Inner).IsEmpty();
		}
		else
		{
			string msg = "WrapperResultSet";
			string text = "The method '{0}' is not supported yet.";
			object[] array = new object[1];
			array[0] = "moveToFirstPage";
			throw new ConnectionException(msg, ErrorFactory.y(text, array));
		}
		return result;
	}

	public bool IsFull()
	{
		bool result;
		bool supported = this.Inner is IBitSet;
		if (supported)
		{
			result = ((IBitSet)this.Inner).IsFull();
		}
		else
		{
			string msg = "WrapperResultSet";
			string text = "The method '{0}' is not supported yet.";
			object[] array = new object[1];
			array[0] = "nextPage";
			throw new ConnectionException(msg, ErrorFactory.y(text, array));
		}
		return result;
	}

	/// <summary>
	/// Returns false instead of throwing when Inner is not an IBitSet; the &amp;&amp;
	/// short-circuits, so the cast is never attempted then.
	/// </summary>
	public bool Reset()
	{
		bool result = this.Inner is IBitSet && ((IBitSet)this.Inner).Reset();
		return result;
	}

	/// <summary>
	/// Chooses among three sources: a mapped slot reads Inner by position, an unmapped descriptor
	/// with b set and J true is evaluated, and an unmapped literal descriptor yields its value;
	/// anything else gives null.
	/// </summary>
	private object ReadValue(int index, int type)
	{
		bool positioned = this.CurrentRow != -1;
		if (!positioned)
		{
			throw new ConnectionException("WrapperResultSet", ErrorFactory.y("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
		}
		ColumnDesc info = this.columnInfos[index];
		ColumnDefinition definition = null;
		bool canRead = info != null && this.Inner != null && this.CurrentRow != -1;
		object result;
		if (canRead)
		{
			PagedResultSet.ColumnSlot slot = this.ColumnMaps[index];
			int sourceIndex = slot.GetIndex();
			object obj = null;
			bool mapped = sourceIndex > -1;
			if (mapped)
			{
				try
				{
					// With -99 the definition's G() type goes to GetValueRange; without a
					// definition GetValueAt reads the value as stored.
					bool useDefaultType = type == -99;
					if (useDefaultType)
					{
						definition = info.W();
						bool hasDefinition = definition != null;
						if (hasDefinition)
						{
							obj = this.Inner.GetValueRange(sourceIndex, definition.G());
						}
						else
						{
							obj = this.Inner.GetValueAt(sourceIndex);
						}
					}
					else
					{
						obj = this.Inner.GetValueRange(sourceIndex, type);
					}
				}
				catch (Exception ex)
				{
					throw new ConnectionException("WrapperResultSet", CryptoException.e(ex), ex);
				}
			}
			else
			{
				bool isComputed = info.b != null && info.J;
				if (isComputed)
				{
					// -99 becomes the definition's G() when a definition exists, and otherwise
					// stays -99, which later skips conversion.
					bool useDefaultType = type == -99;
					if (useDefaultType)
					{
						definition = info.W();
						bool hasDefinition = definition != null;
						if (hasDefinition)
						{
							type = definition.G();
						}
					}
					IValueConverter converter = info.b.bs();
					bool hasConverter = converter != null;
					// The type the evaluated value arrives in: the converter's GetRank(), the
					// definition's G() when the converter is a yls whose cD() is true, or 16 when
					// b supplies no converter.
					int sourceType;
					if (hasConverter)
					{
						sourceType = converter.GetRank();
						bool usesColumnType = converter is yls && ((yls)converter).cD();
						if (usesColumnType)
						{
							definition = info.W();
							bool hasDefinition = definition != null;
							if (hasDefinition)
							{
								sourceType = definition.G();
							}
						}
					}
					else
					{
						sourceType = 16;
					}
					try
					{
						// An OGy converter receives this wrapper as its only argument; every other
						// case, including a null converter, calls info.b.bP with Inner.
						bool takesResultSet = converter is OGy;
						if (takesResultSet)
						{
							obj = converter.ConvertArgs(new object[]
							{
								this
							});
						}
						else
						{
							obj = info.b.bP(this.Inner);
						}
					}
					catch (Exception ex)
					{
						// Failures are logged when Source and its logger exist, then always
						// rethrown wrapped.
						bool hasSource = this.Source != null;
						if (hasSource)
						{
							IErrorLogger logger = ((IConnectionContext)this.Source).CreateLogger();
							bool hasLogger = logger != null;
							if (hasLogger)
							{
								logger.LogException(0, "", ex);
							}
						}
						throw new ConnectionException("WrapperResultSet", CryptoException.e(ex), ex);
					}
					try
					{
						definition = info.W();
						// Converts only when a requested type differs from sourceType. Example:
						// GetRank() 16 with a request for 16 keeps the evaluated value; a request
						// for another type passes it through NullConverter.z and Collation.e with
						// the definition's W().
						bool needsConversion = type != -99 && type != sourceType;
						if (needsConversion)
						{
							int source = definition.W();
							obj = NullConverter.z(obj);
							obj = this.Collation.e((string)obj, type, source);
						}
					}
					catch (Exception ex)
					{
						// If IsIgnoredError accepts the requested type, the failure is logged and
						// null returned; otherwise the original exception is rethrown with its
						// stack.
						bool ignored = this.IsIgnoredError(type);
						if (ignored)
						{
							bool hasSource = this.Source != null;
							if (hasSource)
							{
								IErrorLogger logger = ((IConnectionContext)this.Source).CreateLogger();
								bool hasLogger = logger != null;
								if (hasLogger)
								{
									logger.LogException(0, "", ex);
								}
							}
							result = null;
							return result;
						}
						throw;
					}
				}
				else
				{
					// A LiteralKind.Null literal yields null unconverted; any other literal goes
					// through Collation.e to the requested type, or to the definition's G() when
					// -99 was passed.
					bool isLiteral = info.P != null && info.cxx;
					if (isLiteral)
					{
						bool isNull = info.P.j() == LiteralKind.Null;
						if (isNull)
						{
							obj = null;
						}
						else
						{
							obj = info.P.S((string)null);
							definition = info.W();
							bool useDefaultType = type == -99;
							if (useDefaultType)
							{
								type = definition.G();
							}
							int source = definition.W();
							obj = this.Collation.e((string)obj, type, source);
						}
					}
				}
			}
			result = obj;
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Returns the row count of a CachedResultSet inner, and -1 for any other inner, including
	/// null.
	/// </summary>
	public override int GetPosition()
	{
		int result;
		bool isCached = this.Inner is CachedResultSet;
		if (isCached)
		{
			result = ((CachedResultSet)this.Inner).GetRowCount();
		}
		else
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Always returns null, so no copied cursor is produced.
	/// </summary>
	public override ITransport CopyCursor()
	{
		ITransport result = null;
		return result;
	}

	/// <summary>
	/// Keys are lowercased and, when ResultTable.vf() is true, prefixed as table.name on both the
	/// inner side and the result side so they can match.
	/// </summary>
	protected internal virtual void BuildColumnMap()
	{
		ConnectionParams indexMap = null;
		bool qualify = this.ResultTable.vf();
		bool hasInner = this.Inner != null;
		if (hasInner)
		{
			try
			{
				// Inner keys use Pc() when non-null, else H(). Only the first column with a key is
				// added, while position counts every column: with ID, Name, id unqualified, id
				// gets 0, name gets 1, the second id is skipped.
				ColumnDefinition[] array = this.Inner.GetColumns();
				bool hasColumns = array != null && array.Length != 0;
				if (hasColumns)
				{
					indexMap = new ConnectionParams();
					int position = 0;
					ColumnDefinition[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						ColumnDefinition column = array2[i];
						string value = ((column.Pc() != null) ? column.Pc() : column.H()).ToLower();
						// The table part is Pb(), or ResultTable.vK()'s p() when Ev holds for
						// Pb(); if Ev still holds, the bare name is the key.
						bool useTableName = qualify;
						if (useTableName)
						{
							string text = column.Pb();
							bool noTable = StringHelper.Ev(text);
							if (noTable)
							{
								IQueryClause table = this.ResultTable.vK();
								text = ((table != null) ? table.p() : null);
							}
							bool stillNoTable = StringHelper.Ev(text);
							string value2;
							if (stillNoTable)
							{
								value2 = value;
							}
							else
							{
								value2 = text.ToLower() + "." + value;
							}
							bool isNew = !indexMap.ContainsKey(value2);
							if (isNew)
							{
								indexMap.S(value2, position);
							}
						}
						else
						{
							bool isNew = !indexMap.ContainsKey(value);
							if (isNew)
							{
								indexMap.S(value, position);
							}
						}
						position++;
					}
				}
			}
			catch (Exception innerException)
			{
				throw new ConnectionException("WrapperResultSet", CryptoException.e(innerException), innerException);
			}
		}
		// If Inner is null or reported no columns, indexMap stays null and every slot below gets
		// -1.
		IQueryClause defaultTable = this.ResultTable.vK();
		this.ColumnMaps = new PagedResultSet.ColumnSlot[this.ResultTable.vv().H()];
		for (int j = 0; j < this.ResultTable.vv().H(); j++)
		{
			object found = null;
			INode node = this.ResultTable.vv().r(j);
			ColumnDesc desc = node.p();
			string name = node.C();
			bool hasMap = indexMap != null;
			if (hasMap)
			{
				bool isColumn = node is ColumnExpr;
				if (isColumn)
				{
					bool isComputed = desc != null && desc.J && desc.b != null;
					if (isComputed)
					{
						found = null;
					}
					else
					{
						// The alias S() is used when useAliasNames is set, otherwise C(); the
						// node's own vl() table is preferred over the default vK() table.
						string key = this.useAliasNames ? node.S() : node.C();
						bool useTableName = qualify;
						if (useTableName)
						{
							IQueryClause table = node.vl();
							bool noTable = table == null;
							if (noTable)
							{
								table = defaultTable;
							}
							bool hasTable = table != null;
							if (hasTable)
							{
								string tableName = table.p();
								bool emptyName = StringHelper.Ev(tableName);
								if (!emptyName)
								{
									key = tableName.ToLower() + "." + key;
								}
							}
						}
						bool hasKey = key != null;
						if (hasKey)
						{
							found = indexMap.S(key.ToLower());
						}
					}
				}
				else
				{
					// Function, wrapped and expression columns match on S() unqualified; group
					// terms add the default table's name when qualifying, and other node types
					// stay at -1.
					bool isFunction = node is IFunctionColumn;
					if (isFunction)
					{
						string key = node.S();
						bool hasKey = key != null;
						if (hasKey)
						{
							found = indexMap.S(key.ToLower());
						}
					}
					else
					{
						bool isGroupTerm = node is IGroupTerm;
						if (isGroupTerm)
						{
							bool isComputed = desc != null && desc.b != null && desc.J;
							if (isComputed)
							{
								found = null;
							}
							else
							{
								string key = node.S();
								bool useTableName = qualify;
								if (useTableName)
								{
									bool hasTable = defaultTable != null;
									if (hasTable)
									{
										string tableName = defaultTable.p();
										bool emptyName = StringHelper.Ev(tableName);
										if (!emptyName)
										{
											key = tableName.ToLower() + "." + key;
										}
									}
								}
								found = indexMap.S(key.ToLower());
							}
						}
						else
						{
							bool isWrapped = node is WrappedExpr;
							if (isWrapped)
							{
								string key = node.S();
								found = indexMap.S(key.ToLower());
							}
							else
							{
								bool isExpression = node is IExpressionColumn;
								if (isExpression)
								{
									string key = node.S();
									found = indexMap.S(key.ToLower());
								}
							}
						}
					}
				}
			}
			// A non-null lookup result is cast to int as the source position; null keeps -1.
			int sourceIndex = -1;
			bool wasFound = found != null;
			if (wasFound)
			{
				sourceIndex = (int)found;
			}
			this.ColumnMaps[j] = new PagedResultSet.ColumnSlot(sourceIndex, name);
		}
	}

	/// <summary>
	/// Entries line up with ColumnMaps by index, since both walk the same ResultTable column list
	/// in order.
	/// </summary>
	private ColumnDesc[] BuildColumnInfos()
	{
		IReferenceList<INode> columns = this.ResultTable.vv();
		ColumnDesc[] array = new ColumnDesc[columns.H()];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = columns.r(i).p();
		}
		return array;
	}

	/// <summary>
	/// Holds an inner position, -1 when unmapped, with the column name; built by BuildColumnMap.
	/// </summary>
	protected internal sealed class ColumnSlot
	{
		private readonly int index;

		private readonly string name;

		public ColumnSlot(int index, string name)
		{
			this.index = index;
			this.name = name;
		}

		public int GetIndex()
		{
			int result = this.index;
			return result;
		}
	}
}
