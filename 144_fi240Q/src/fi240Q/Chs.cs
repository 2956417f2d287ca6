/*
 * Row-oriented form of ChW's lookup. JK takes row dzw from D.j(), then the value at columnIndex,
 * and reads whichever typed field is set. Strings get the same handling as in ChW: returned as is
 * when 16 is both requested and stored, parsed by dzz.Ja unless the stored type is 6, 5 or 17, and
 * converted with the stored type when -99 is requested for those types. All other values are taken
 * raw and converted by Q with j(dataType, columnIndex).
 */
namespace fi240Q
{
	internal class Chs : ChF
	{
		public Chs(OZW connection, TTableSchema tableSchema, TOperationHandle operHandle, ChQ cursor, int maxResult, int offset, ChM tableInfo, sV rowFetchSize) : base(connection, tableSchema, operHandle, cursor, maxResult, offset, tableInfo, rowFetchSize)
		{
		}

		public override object JK(int columnIndex, int dataType)
		{
			TRow row = D.j()[dzw];
			TColumnValue columnValue = row.B()[columnIndex];
			object obj;
			// Unlike ChW, no null check is made here; the string field's value is read directly.
			if (columnValue.__isset.stringVal)
			{
				obj = columnValue.Q().B();
				if (dataType == 16)
				{
					if (dzv[columnIndex].k() == dataType)
					{
						return obj;
					}
					obj = dzz.Ja((string)obj, dzv[columnIndex].k(), dzv[columnIndex].h());
				}
				else if (!(dzv[columnIndex].k() == 6 || dzv[columnIndex].k() == 5 || dzv[columnIndex].k() == 17))
				{
					obj = dzz.Ja((string)obj, dzv[columnIndex].k(), dzv[columnIndex].h());
				}
				if (dataType == -99 && (dzv[columnIndex].k() == 6 || dzv[columnIndex].k() == 5 || dzv[columnIndex].k() == 17))
				{
					return this.Q(obj, dzv[columnIndex].k(), dzv[columnIndex].h());
				}
			}
			else if (columnValue.__isset.i16Val)
			{
				obj = columnValue.h().B();
			}
			else if (columnValue.__isset.i32Val)
			{
				obj = columnValue.C().I();
			}
			else if (columnValue.__isset.i64Val)
			{
				obj = columnValue.I().C();
			}
			else if (columnValue.__isset.boolVal)
			{
				obj = columnValue.B().B();
			}
			else if (columnValue.__isset.byteVal)
			{
				obj = columnValue.F().n();
			}
			else if (columnValue.__isset.doubleVal)
			{
				obj = columnValue.j().B();
			}
			else
			{
				// A value with none of the listed fields set throws tW, naming the stored type.
				throw new tW("ResultSet", "It doesn't support the data type [" + dzv[columnIndex].k() + "].");
			}
			return this.Q(obj, j(dataType, columnIndex), dzv[columnIndex].h());
		}
	}
}
