/*
 * Lists table columns as rows of twenty-one declared columns plus the columns T adds. us reads
 * provider settings and criteria first and fetches the columns once. Each column then passes
 * pseudo-column, key and name filters before its row is built. Because the filters run before
 * ordinal numbering, counted ordinals include only kept columns. Provider failures that t does not
 * rethrow give an empty list.
 */
using System;

namespace ralvetro {
    internal sealed class SysTableColumns : fDS {
      public static readonly int CatalogNameIndex = 0, SchemaNameIndex = 1, TableNameIndex = 2, ColumnNameIndex = 3, DataTypeIndex = 4, DataTypeNameIndex = 5, LengthIndex = 6, DisplaySizeIndex = 7, NumericScaleIndex = 8, IsNullableIndex = 9, DescriptionIndex = 10, OrdinalIndex = 11, IsAutoIncrementIndex = 12, IsGeneratedColumnIndex = 13, IsReadOnlyIndex = 14, IsKeyIndex = 15, NumericPrecisionIndex = 16, IsHiddenIndex = 17, IsArrayIndex = 18, IsPseudoColumnIndex = 19, IsOdbcTypeCodeIndex = 20;
 public SysTableColumns() : base("sys_tablecolumns") { }

public override void HT()
{
base.C = 21;
			T = U((fYc) 30);
			eli = new fYU[base.C + T.Length];
			eli[CatalogNameIndex] = U(CatalogNameIndex, "CatalogName", 255);
			eli[SchemaNameIndex] = U(SchemaNameIndex, "SchemaName", 255);
			eli[TableNameIndex] = U(TableNameIndex, "TableName", 512);
			eli[ColumnNameIndex] = U(ColumnNameIndex, "ColumnName", 512);
			eli[DataTypeIndex] = X(DataTypeIndex, "DataType");
			eli[DataTypeNameIndex] = U(DataTypeNameIndex, "DataTypeName", 32);
			eli[LengthIndex] = X(LengthIndex, "Length");
			eli[DisplaySizeIndex] = X(DisplaySizeIndex, "DisplaySize");
			eli[NumericScaleIndex] = X(NumericScaleIndex, "NumericScale");
			eli[IsNullableIndex] = p(IsNullableIndex, "IsNullable");
			eli[DescriptionIndex] = U(DescriptionIndex, "Description", 1024);
			eli[OrdinalIndex] = X(OrdinalIndex, "Ordinal");
			eli[IsAutoIncrementIndex] = p(IsAutoIncrementIndex, "IsAutoIncrement");
			eli[IsGeneratedColumnIndex] = p(IsGeneratedColumnIndex, "IsGeneratedColumn");
			eli[IsReadOnlyIndex] = p(IsReadOnlyIndex, "IsReadOnly");
			eli[IsKeyIndex] = p(IsKeyIndex, "IsKey");
			eli[NumericPrecisionIndex] = X(NumericPrecisionIndex, "NumericPrecision");
			eli[IsHiddenIndex] = p(IsHiddenIndex, "IsHidden");
			eli[IsArrayIndex] = p(IsArrayIndex, "IsArray");
			eli[IsPseudoColumnIndex] = D(IsPseudoColumnIndex, "IsPseudoColumn", true);
			eli[IsOdbcTypeCodeIndex] = D(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
			base.HT();
		}

		public override fQU<wjj> us(UnB connection, fBh criteria, fYz context)
		{
			UBa provider = (UBa) ((fDQ) connection).BH();
			string catalog = n(criteria, "CatalogName", context);
			string schema = n(criteria, "SchemaName", context);
			string table = n(criteria, "TableName", context);
			fDS.wC columnFilter = h(criteria, "ColumnName", context);
			bool pseudoColumnsOnly = UnV.pH(n(criteria, "IsPseudoColumn", context), false);
			bool keysOnly = UnV.pH(n(criteria, "IsKey", context), false);
			bool odbcTypeCodes = UnV.pH(n(criteria, "IsOdbcTypeCode", context), false);
			UaQ options = new UaQ();
			options.F = true;
			options.a = false;
			options.r = true;
			options.Q = true;
			// ShowAPICallColumn, default false, only switches on options.I. NaturalColumnOrdinal,
			// default true, chooses between provider ordinals and the counting done further down.
			if (provider.ud("ShowAPICallColumn", false)) {
				options.I = true;
			}
			bool naturalOrdinal = provider.ud("NaturalColumnOrdinal", true);
			fYU[] columns = null;
			try {
				columns = provider.M(catalog, schema, table, options);
			} catch (Exception ex) {
				if (t(connection, ex))
					throw;
			}
			if (columns == null)
				return new fQU<wjj>();

			string pseudoColumnsSetting = provider.NE("PseudoColumns");
			// pseudoColumns is built by fhQ.IT from the PseudoColumns setting and the table
			// criterion, and is consulted only when pseudoColumnsOnly is false.
			fQU<fhp> pseudoColumns = fhQ.IT(pseudoColumnsSetting, table);
			wez<string, int> ordinals = null;
			// ordinals stays null when naturalOrdinal is true; only the else branch further down
			// uses it.
			if (!naturalOrdinal) {
				ordinals = new wez<string, int>();
			}
			fQU<wjj> list = new fQU<wjj>();
			Ulz typeInfo = provider.sr();
			for (int index = 0; index < columns.Length; index++) {
				fYU column = columns[index];
				bool isPseudoColumn = UnV.pH(column.Hl("IsPseudoColumn"), false);
				// When IsPseudoColumn is requested, only pseudo columns pass. Otherwise ordinary
				// columns always pass this step, and a pseudo column passes only when fhQ.IP
				// accepts its name against pseudoColumns.
				if (pseudoColumnsOnly) {
					if (!isPseudoColumn)
						continue;
				} else if (isPseudoColumn && !fhQ.IP(pseudoColumns, column.p())) {
					continue;
				}

				// isKey is also true when UnV.QF(yF()) is false. So keysOnly and DisplaySize use a
				// wider test than the IsKey slot, which stores yM() alone.
				bool isKey = column.yM() || !UnV.QF(column.yF());
				if (keysOnly && !isKey)
					continue;

				if (columnFilter.M != null) {
					if (!UnV.In(columnFilter.M, column.p()))
						continue;
				} else if (columnFilter.y != null && !UnV.pm(columnFilter.y, column.p())) {
					continue;
				}

				int dataType = column.q();
				string dataTypeName = UBV.W(column, provider.ni());
				int length = column.n();
				int scale = column.C();
				bool isArray = UnV.pH(column.Hl("IsArray"), false);
				wzz row = new wzz(eli.Length);
				row.C(eli.Length);
				row.q(CatalogNameIndex, column.X());
				row.q(SchemaNameIndex, column.e());
				row.q(TableNameIndex, column.F());
				row.q(ColumnNameIndex, column.p());
				row.q(DataTypeIndex, string.Concat(odbcTypeCodes ? (object) R(dataType) : dataType));
				row.q(DataTypeNameIndex, dataTypeName);
				// A value of -1 leaves its slots unset. For example, length -1 skips Length and
				// DisplaySize, while length 10 stores "10" and the TQ result for this type, length
				// and isKey; scale and precision follow the same rule.
				if (length > -1) {
					row.q(LengthIndex, string.Concat(length));
					row.q(DisplaySizeIndex, string.Concat(typeInfo.TQ(dataType, length, isKey)));
				}
				if (scale > -1) {
					row.q(NumericScaleIndex, string.Concat(scale));
				}
				row.q(IsNullableIndex, string.Concat(column.i()));
				row.q(DescriptionIndex, column.ye());
				int ordinal = 0;
				if (naturalOrdinal) {
					ordinal = column.M();
				} else {
					// Without natural ordinals, each catalog/schema/table key has its own counter
					// starting at 0. Three kept columns of one table get 0, 1 and 2, and the first
					// column of another table starts again at 0.
					string tableKey = fVg.J(column.X(), column.e(), column.F());
					if (ordinals.ContainsKey(tableKey)) {
						ordinal = ordinals.F(tableKey) + 1;
					} else {
						ordinal = 0;
					}
					// The counter is stored back for every row, so the next column of the same
					// table reads it and adds one.
					ordinals.K(tableKey, ordinal);
				}
				row.q(OrdinalIndex, string.Concat(ordinal));
				row.q(IsAutoIncrementIndex, string.Concat(column.yX()));
				row.q(IsGeneratedColumnIndex, string.Concat(column.h()));
				row.q(IsReadOnlyIndex, string.Concat(column.O()));
				row.q(IsKeyIndex, string.Concat(column.yM()));
				if (column.S() > -1) {
					row.q(NumericPrecisionIndex, string.Concat(column.S()));
				}
				row.q(IsHiddenIndex, string.Concat(column.J()));
				row.q(IsArrayIndex, isArray ? "true" : "false");
				row.q(IsPseudoColumnIndex, isPseudoColumn ? "true" : "false");
				M(row, column);
				wjj item = new wjY(new waI (String.Empty, new wjg(false, Y, row, null)), true);
				list.Add(item);
			}
			return list;
		}
    }

}
