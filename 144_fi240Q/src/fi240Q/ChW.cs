/*
 * Reads one cell from a column-oriented result batch. JK takes column columnIndex from D.u(),
 * looks at row position dzw within it, and branches on which typed value list the TColumn has set.
 * In each branch, ChF.g checked against that list's extra data decides whether the cell is null. A
 * stored type dzv[columnIndex].k() equal to the requested dataType returns the raw value;
 * otherwise the value goes through Q with j(dataType, columnIndex).
 */
namespace fi240Q
{
	internal class ChW : ChF
	{
		public ChW(OZW connection, TTableSchema tableSchema, TOperationHandle operHandle, ChQ cursor, int maxResult, int offset, ChM tableInfo, sV rowFetchSize) : base(connection, tableSchema, operHandle, cursor, maxResult, offset, tableInfo, rowFetchSize)
		{
		}

		public override object JK(int columnIndex, int dataType)
		{
			TColumn tcolumn = D.u()[columnIndex];
			object obj;
			object retVal;
			// With dataType 16 and a matching stored type, the string is returned unchanged.
			// Stored types 6, 5 and 17 keep the raw string, and every other stored type is parsed
			// by dzz.Ja using k() and h().
			if (tcolumn.__isset.stringVal)
			{
				if (ChF.g(dzw, tcolumn.j().I()))
				{
					return null;
				}
				else if (dataType == 16)
				{
					if (dzv[columnIndex].k() == dataType)
					{
						return tcolumn.j().D()[dzw];
					}
					else
					{
						obj = dzz.Ja(tcolumn.j().D()[dzw], dzv[columnIndex].k(), dzv[columnIndex].h());
					}
				}
				else if (dzv[columnIndex].k() == 6 || dzv[columnIndex].k() == 5 || dzv[columnIndex].k() == 17)
				{
					obj = tcolumn.j().D()[dzw];
				}
				else
				{
					obj = dzz.Ja(tcolumn.j().D()[dzw], dzv[columnIndex].k(), dzv[columnIndex].h());
				}
				// When -99 is requested for stored types 6, 5 or 17, Q converts using the stored
				// type instead of j(dataType, columnIndex).
				if (dataType == -99 && (dzv[columnIndex].k() == 6 || dzv[columnIndex].k() == 5 || dzv[columnIndex].k() == 17))
				{
					return this.Q(obj, dzv[columnIndex].k(), dzv[columnIndex].h());
				}
			}
			else if (tcolumn.__isset.binaryVal)
			{
				if (ChF.g(dzw, tcolumn.e().@if()))
				{
					return null;
				}
				else if (dzv[columnIndex].k() == dataType)
				{
					return tcolumn.e().iU()[dzw];
				}
				else
				{
					obj = tcolumn.e().iU()[dzw];
				}
			}
			else if (tcolumn.__isset.boolVal)
			{
				if (ChF.g(dzw, tcolumn.F().o()))
				{
					return null;
				}
				else if (dzv[columnIndex].k() == dataType)
				{
					return tcolumn.F().I()[dzw];
				}
				else
				{
					obj = tcolumn.F().I()[dzw];
				}
			}
			else if (tcolumn.__isset.byteVal)
			{
				if (ChF.g(dzw, tcolumn.s().I()))
				{
					return null;
				}
				else if (dzv[columnIndex].k() == dataType)
				{
					return tcolumn.s().D()[dzw];
				}
				else
				{
					obj = tcolumn.s().D()[dzw];
				}
			}
			else if (tcolumn.__isset.doubleVal)
			{
				if (ChF.g(dzw, tcolumn.n().I()))
				{
					return null;
				}
				else if (dzv[columnIndex].k() == 8 && dzv[columnIndex].k() == dataType)
				{
					return tcolumn.n().D()[dzw];
				}
				else
				{
					obj = tcolumn.n().D()[dzw];
				}
			}
			else if (tcolumn.__isset.i16Val)
			{
				if (ChF.g(dzw, tcolumn.h().h()))
				{
					return null;
				}
				else if (dzv[columnIndex].k() == dataType)
				{
					return tcolumn.h().T()[dzw];
				}
				else
				{
					obj = tcolumn.h().T()[dzw];
				}
			}
			else if (tcolumn.__isset.i32Val)
			{
				if (ChF.g(dzw, tcolumn.w().s()))
				{
					return null;
				}
				else if (dzv[columnIndex].k() == dataType)
				{
					return tcolumn.w().A()[dzw];
				}
				else
				{
					obj = tcolumn.w().A()[dzw];
				}
			}
			else
			{
				// A column with none of the listed value lists set throws tW, naming the stored
				// type.
				if (!tcolumn.__isset.i64Val)
				{
					throw new tW("ResultSet", "It doesn't support the data type [" + dzv[columnIndex].k() + "].");
				}
				if (ChF.g(dzw, tcolumn.m().p()))
				{
					return null;
				}
				else if (dzv[columnIndex].k() == dataType)
				{
					return tcolumn.m().r()[dzw];
				}
				else
				{
					obj = tcolumn.m().r()[dzw];
				}
			}
			// Every value not returned early is converted here.
			retVal = this.Q(obj, j(dataType, columnIndex), dzv[columnIndex].h());
			return retVal;
		}
	}
}
