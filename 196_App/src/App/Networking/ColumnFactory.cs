/*
 * Converts stored field descriptions into column metadata objects. MapDataType is the shared step:
 * it maps a stored type code, flag bits, size and decimal count to a numeric data type plus a
 * TypeMapping from the DialectOptions. Both factory methods take their format values X, t and C
 * from that mapping. CreateColumn also records the raw field numbers as string attributes, using
 * the keys that the statement helpers in BtrieveSchemaProvider look up.
 */
namespace App.Networking
{
	using System;

	internal sealed class ColumnFactory
	{
		public static ColumnInfo CreateColumn(int a_iIndex, ITableInfo a_objTable, IndexInfo a_objColoumn, bool a_bIndex, int a_iPosInIndex, DialectOptions a_objFormatter)
		{
			// Flags is passed as the type code, KeyAttributes as the flag bits, Length as the size
			// and Segment as the decimals, so these properties decide the mapped type.
			object[] resultFromDataType = MapDataType(a_objColoumn.Flags, a_objColoumn.KeyAttributes, a_objColoumn.Length, a_objColoumn.Segment, a_objFormatter);
			int iDataType = (int)resultFromDataType[0];
			TypeMapping objFormat = (TypeMapping)resultFromDataType[1];
			// An unlisted type code leaves the format null. This fallback asks the formatter for a
			// default mapping of the resulting data type, which is -99 in that case.
			if (objFormat == null)
			{
				objFormat = a_objFormatter.e(iDataType, null, null, null);
			}
			string sTypeName = DataTypeNames.x(iDataType);
			PropertyBag objAttrs = new PropertyBag();
			objAttrs.p("SystemDataType", sTypeName);
			// The attribute keys do not match the property names: xe$offset holds Type,
			// xe$datatype holds Flags and xe$flags holds KeyAttributes. ColumnDescriptorBuilder
			// and KeyConditionResolver read attributes by these same keys.
			objAttrs.p("xf$id", "" + a_objColoumn.Offset);
			objAttrs.p("xe$id", "" + a_objColoumn.KeyNumber);
			objAttrs.p("xe$size", "" + a_objColoumn.Length);
			objAttrs.p("xe$datatype", "" + a_objColoumn.Flags);
			objAttrs.p("xe$offset", "" + a_objColoumn.Type);
			objAttrs.p("xe$dec", "" + a_objColoumn.Segment);
			objAttrs.p("xe$flags", "" + a_objColoumn.KeyAttributes);
			// The key position found by GetColumns, or -1 when the field matched no key segment.
			objAttrs.p("xi$number", "" + a_iPosInIndex);
			ColumnInfo objCol = new ColumnInfo(a_iIndex, a_objTable.p(), a_objTable.K(), a_objTable.f(), a_objColoumn.Name, iDataType, objFormat.X, objFormat.t, objFormat.C, false, false, false, a_objColoumn.IsSegmented(), false, a_bIndex, false, (string)null, (string)null, objAttrs);
			return objCol;
		}

		public static IColumnDescriptor CreateField(int a_iIndex, FieldDefinition a_objProcCol, DialectOptions a_objFormatter, ITableCursor a_objUnsupport)
		{
			// DataType is the type code, Length the flag bits, Size the size and Decimals the last
			// argument. The attribute list below labels them the same way.
			object[] resultFromDataType = MapDataType(a_objProcCol.DataType, a_objProcCol.Length, a_objProcCol.Size, a_objProcCol.Decimals, a_objFormatter);
			int iDataType = (int)resultFromDataType[0];
			TypeMapping objFormat = (TypeMapping)resultFromDataType[1];
			string sTypeName = DataTypeNames.x(iDataType);
			// A flat list of alternating keys and values, unlike the PropertyBag in CreateColumn.
			ObjectList<string> objAttrs = new ObjectList<string>();
			objAttrs.Add("SystemDataType");
			objAttrs.Add(sTypeName);
			objAttrs.Add("xe$size");
			objAttrs.Add("" + a_objProcCol.Size);
			objAttrs.Add("xe$datatype");
			objAttrs.Add("" + a_objProcCol.DataType);
			objAttrs.Add("xe$offset");
			objAttrs.Add("" + a_objProcCol.Offset);
			objAttrs.Add("xe$dec");
			objAttrs.Add("" + a_objProcCol.Decimals);
			objAttrs.Add("xe$flags");
			objAttrs.Add("" + a_objProcCol.Length);
			ITableName objTable = a_objUnsupport.IV();
			// The field's default value is the fallback. When the statement's table passes its
			// JC() test, its h() value is used instead.
			string sCol = a_objProcCol.DefaultValue;
			if (objTable.JC())
			{
				sCol = objTable.h();
			}

			IColumnDescriptor objCol = new IColumnDescriptor(a_iIndex, a_objProcCol.FieldName, a_objProcCol.DisplayName, a_objProcCol.DefaultValue, sCol, a_objProcCol.Comment, a_objProcCol.Comment, iDataType, 0, objFormat.X, objFormat.t, objFormat.C, false, false, false, a_objProcCol.IsNullable, false, a_objProcCol.IsReadOnly, a_objProcCol.IsBinaryField(), null, null, objAttrs);
			return objCol;
		}

		public static object[] MapDataType(int a_iType, int a_iFlag, int a_iSize, int a_iDec, DialectOptions a_objFormatter)
		{
			TypeMapping objFormat = null;
			// -99 marks no match. An unlisted type code keeps -99 and a null format. A listed code
			// with an unlisted size keeps -99 but still asks the formatter; for example, type 15
			// with size 8 requests a mapping for -99.
			int iDataType = -99;
			try
			{
				switch (a_iType)
				{
					case 15:
						if (a_iSize == 2)
						{
							iDataType = 10;
						}
						else if (a_iSize == 4)
						{
							iDataType = 11;
						}

						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					case 9:
						if (a_iSize == 4)
						{
							iDataType = 15;
						}
						else if (a_iSize == 8)
						{
							iDataType = 8;
						}

						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					// Bit 4096 wins over 2048: flags 6144 (4096 plus 2048) give 1, while 2048
					// alone and no bit both give 16.
					case 21:
						if ((a_iFlag & 4096) > 0)
						{
							iDataType = 1;
						}
						else if ((a_iFlag & 2048) > 0)
						{
							iDataType = 16;
						}
						else
						{
							iDataType = 16;
						}

						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					case 19:
						iDataType = 8;
						objFormat = a_objFormatter.e(iDataType, null, null, a_iDec);
						break;

					case 3:
						iDataType = 5;
						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					case 30:
						iDataType = 6;
						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					case 5:
						iDataType = 7;
						objFormat = a_objFormatter.e(iDataType, null, a_iSize, a_iDec);
						break;

					case 2:
						if (a_iSize == 4)
						{
							iDataType = 15;
						}
						else if (a_iSize == 8)
						{
							iDataType = 8;
						}

						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					case 27:
						iDataType = 9;
						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					case 1:
						// Sizes 1, 2, 4 and 8 select 2, 10, 11 and 12. Only size 1 passes the size
						// and 1 to the formatter, so type 1 with size 4 gives 11 with all format
						// arguments null.
						if (a_iSize == 1)
						{
							iDataType = 2;
						}
						else if (a_iSize == 2)
						{
							iDataType = 10;
						}
						else if (a_iSize == 4)
						{
							iDataType = 11;
						}
						else if (a_iSize == 8)
						{
							iDataType = 12;
						}

						if (a_iSize == 1)
						{
							objFormat = a_objFormatter.e(iDataType, a_iSize, 1, null);
						}
						else
						{
							objFormat = a_objFormatter.e(iDataType, null, null, null);
						}

						break;

					case 6:
						iDataType = 7;
						objFormat = a_objFormatter.e(iDataType, null, a_iSize, a_iDec);
						break;

					case 8:
					case 18:
					case 28:
						iDataType = 7;
						objFormat = a_objFormatter.e(iDataType, null, a_iSize, a_iDec);
						break;

					case 29:
						iDataType = 7;
						// The third formatter argument is the size minus one, so size 9 with 2
						// decimals passes 8 and 2.
						objFormat = a_objFormatter.e(iDataType, null, a_iSize - 1, a_iDec);
						break;

					case 31:
						iDataType = 7;
						objFormat = a_objFormatter.e(iDataType, null, a_iSize, a_iDec);
						break;

					case 17:
						iDataType = 7;
						objFormat = a_objFormatter.e(iDataType, null, a_iSize - 1, a_iDec);
						break;

					case 0:
						if ((a_iFlag & 4096) > 0)
						{
							iDataType = 1;
						}
						else
						{
							iDataType = 16;
						}

						objFormat = a_objFormatter.e(iDataType, a_iSize, null, null);
						break;

					case 4:
						iDataType = 17;
						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					case 20:
						iDataType = 6;
						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					case 14:
						// Uses the same size table and formatter arguments as type code 1.
						if (a_iSize == 1)
						{
							iDataType = 2;
						}
						else if (a_iSize == 2)
						{
							iDataType = 10;
						}
						else if (a_iSize == 4)
						{
							iDataType = 11;
						}
						else if (a_iSize == 8)
						{
							iDataType = 12;
						}

						if (a_iSize == 1)
						{
							objFormat = a_objFormatter.e(iDataType, a_iSize, 1, null);
						}
						else
						{
							objFormat = a_objFormatter.e(iDataType, null, null, null);
						}

						break;

					case 25:
						iDataType = 16;
						// Integer division halves the size for the second formatter argument: size
						// 20 passes 10. Type 26 then subtracts one (9), and type 11 subtracts one
						// from the whole size.
						objFormat = a_objFormatter.e(iDataType, a_iSize / 2, null, null);
						break;

					case 26:
						iDataType = 16;
						objFormat = a_objFormatter.e(iDataType, a_iSize / 2 - 1, null, null);
						break;

					case 11:
						iDataType = 16;
						objFormat = a_objFormatter.e(iDataType, a_iSize - 1, null, null);
						break;

					case 16:
						iDataType = 3;
						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;

					case 7:
						// Size 1 gives 3 and size 2 gives 10; any other size keeps -99.
						if (a_iSize == 1)
						{
							iDataType = 3;
						}
						else if (a_iSize == 2)
						{
							iDataType = 10;
						}

						objFormat = a_objFormatter.e(iDataType, null, null, null);
						break;
				} // switch
			} catch (Exception ex)
			{
				throw ex;
			}
			// Callers cast index 0 to int and index 1 to TypeMapping, which may be null.
			object[] return_object = new object[2];
			return_object[0] = iDataType;
			return_object[1] = objFormat;
			return return_object;
		}
	}
}
