/*
 * Converts string values for one column using the session's default formats, with Create wiring
 * the column and the two TypeMap objects.
 */
using System;

namespace QueryEngine
{
	internal sealed class GenericConverter : ValueConverter2
	{
		public static GenericConverter Create(ISessionContext conn, IColumnInfo columnData)
		{
			if (conn == null)
			{
				throw new ArgumentException("Parameter conn is null");
			}
			TypeMap dtf = ValueConverter2.GetValueReader(conn);
			TypeMap tf = ValueConverter2.GetTypeMapper(conn);
			GenericConverter converter = new GenericConverter();
			converter.SetKeepRawString(conn.GetOptionBool(ConnectionOption.eMu, false));
			converter.Initialize(columnData, dtf, tf);
			return converter;
		}

		public override object ReadValue(string value, int columnType, int columnSize)
		{
			// For requested types 16 and 23, the input string is returned unchanged when the
			// column code is 1, 16 or 23. Otherwise the string is parsed with the column's own
			// code and formatted by TypeMapper.CG, and a columnSize of -1 is replaced with
			// Column.mG().
			if (columnType == 16 || columnType == 23)
			{
				int num = Column.mm();
				if (num == 1)
				{
					return value;
				}
				if (num == 16 || num == 23)
				{
					return value;
				}
				int utcResultColumnSize = columnSize;
				if (columnSize == -1)
				{
					utcResultColumnSize = Column.mG();
				}
				object obj = ValueReader.V(value, num, utcResultColumnSize);
				return TypeMapper.CG(obj);
			}
			return ValueReader.V(value, columnType, columnSize);
		}
	}
}
