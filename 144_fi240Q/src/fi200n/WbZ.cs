/*
 * Reads one cell of the current row from a column-oriented Thrift row set. It works out which
 * value list the column holds by checking which `__isset` flag is set, in a fixed order. It
 * returns null when the row's bit is set in that list's null bitmap. It returns the stored value
 * unchanged when the requested type matches the column type, and otherwise passes the value to
 * base `v` to convert it. A column with none of the eight flags set throws.
 */
namespace fi200n
{
	internal class WbZ : Wbj
	{
		#region Constructors
		public WbZ(TTableSchema schema, TRowSet rowSet, WLW labels, xj connection) : base(schema, rowSet, labels, connection)
		{
		}
		public WbZ(VbN statement, TTableSchema schema, TOperationHandle operationHandle, WLV client, int fetchSize, WLW labels, xj connection) : base(statement, schema, operationHandle, client, fetchSize, labels, connection)
		{
		}
		#endregion
		#region Methods
		/// <summary>
		/// `dataType` -99 asks for the column's own type: `Ni` passes -99, and `T` turns it into
		/// `c[columnIndex].c()`.
		/// </summary>
		public override object ww(int columnIndex, int dataType)
		{
			// `g` is the batch most recently loaded by `Qr`. `V` is the row index within that
			// batch and starts at -1, so the cursor must have been advanced first.
			TColumn column = this.g.x()[columnIndex];
			object value, result;
			if (column.__isset.stringVal)
			{
				// `Wbj.F` tests bit `V` of the null bytes. For `V` = 10 it checks byte 1 against
				// mask 4, and an index past the end of the bitmap counts as not null.
				if (Wbj.F(this.V, column.O().q()))
				{
					result = null;
				}
				else
				{
					// String cells are returned unchanged only when both the requested type and
					// the column type are 16. Otherwise they go through `v`, which for type 16
					// passes the value to the date-time parser.
					if (dataType == 16 && this.c[columnIndex].c() == dataType)
					{
						result = column.O().u()[this.V];
					}
					else
					{
						value = column.O().u()[this.V];
						// For column types 6, 5 or 17 with a -99 request, the value is converted
						// to the column's own type.
						if (dataType == -99 && (this.c[columnIndex].c() == 6 || this.c[columnIndex].c() == 5 || this.c[columnIndex].c() == 17))
						{
							result = base.v(value, this.c[columnIndex].c());
						}
						else
						{
							result = base.v(value, this.T(dataType, columnIndex));
						}
					}
				}
			}
			else
			{
				if (column.__isset.binaryVal)
				{
					if (Wbj.F(this.V, column.c().u()))
					{
						result = null;
					}
					else
					{
						if (this.c[columnIndex].c() == dataType)
						{
							result = column.c().k()[this.V];
						}
						else
						{
							value = column.c().k()[this.V];
							result = base.v(value, this.T(dataType, columnIndex));
						}
					}
				}
				else
				{
					if (column.__isset.boolVal)
					{
						if (Wbj.F(this.V, column.s().O()))
						{
							result = null;
						}
						else
						{
							if (this.c[columnIndex].c() == dataType)
							{
								result = column.s().v()[this.V];
							}
							else
							{
								value = column.s().v()[this.V];
								result = base.v(value, this.T(dataType, columnIndex));
							}
						}
					}
					else
					{
						if (column.__isset.byteVal)
						{
							if (Wbj.F(this.V, column.d().H()))
							{
								result = null;
							}
							else
							{
								if (this.c[columnIndex].c() == dataType)
								{
									result = column.d().O()[this.V];
								}
								else
								{
									value = column.d().O()[this.V];
									result = base.v(value, this.T(dataType, columnIndex));
								}
							}
						}
						else
						{
							if (column.__isset.doubleVal)
							{
								if (Wbj.F(this.V, column.R().I()))
								{
									result = null;
								}
								else
								{
									// A double is returned unchanged only when the column type is
									// 8 and equals the requested type.
									if (this.c[columnIndex].c() == 8 && this.c[columnIndex].c() == dataType)
									{
										result = column.R().T()[this.V];
									}
									else
									{
										value = column.R().T()[this.V];
										result = base.v(value, this.T(dataType, columnIndex));
									}
								}
							}
							else
							{
								if (column.__isset.i16Val)
								{
									if (Wbj.F(this.V, column.n().q()))
									{
										result = null;
									}
									else
									{
										if (this.c[columnIndex].c() == dataType)
										{
											result = column.n().R()[this.V];
										}
										else
										{
											value = column.n().R()[this.V];
											result = base.v(value, this.T(dataType, columnIndex));
										}
									}
								}
								else
								{
									if (column.__isset.i32Val)
									{
										if (Wbj.F(this.V, column.v().b()))
										{
											result = null;
										}
										else
										{
											if (this.c[columnIndex].c() == dataType)
											{
												result = column.v().s()[this.V];
											}
											else
											{
												value = column.v().s()[this.V];
												result = base.v(value, this.T(dataType, columnIndex));
											}
										}
									}
									else
									{
										if (column.__isset.i64Val)
										{
											if (Wbj.F(this.V, column.k().p()))
											{
												result = null;
											}
											else
											{
												if (this.c[columnIndex].c() == dataType)
												{
													result = column.k().O()[this.V];
												}
												else
												{
													value = column.k().O()[this.V];
													result = base.v(value, this.T(dataType, columnIndex));
												}
											}
										}
										else
										{
											// The message reports the column's own type, not the
											// requested `dataType`.
											throw new NW("ResultSet", "It doesn't support the data type [" + this.c[columnIndex].c() + "].");
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		#endregion
	}
}
