/*
 * Builds the rows of the sys_tablecolumns metadata table from the columns the provider reports for
 * the catalog, schema and table criteria. Wg reads connection settings that change the lookup
 * (ShowAPICallColumn), the numbering of columns (NaturalColumnOrdinal) and which pseudo columns
 * appear (PseudoColumns). It then filters each column by pseudo status, key status and name before
 * filling the row. Rows use the twenty-one fixed slots laid out by eP, and X also has room after
 * them for the M entries.
 */
using System;

using evdefen.util;

using rsdk.data;
using rsdk.data.metadata;
using rsdk.driver;
using rsdk.exceptions;

namespace rxo220u
{
	internal sealed class SYS_TableColumnsTable : JSk
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int DataTypeIndex = 4;
		public static readonly int DataTypeNameIndex = 5;
		public static readonly int LengthIndex = 6;
		public static readonly int DisplaySizeIndex = 7;
		public static readonly int NumericScaleIndex = 8;
		public static readonly int IsNullableIndex = 9;
		public static readonly int DescriptionIndex = 10;
		public static readonly int OrdinalIndex = 11;
		public static readonly int IsAutoIncrementIndex = 12;
		public static readonly int IsGeneratedColumnIndex = 13;
		public static readonly int IsReadOnlyIndex = 14;
		public static readonly int IsKeyIndex = 15;
		public static readonly int NumericPrecisionIndex = 16;
		public static readonly int IsHiddenIndex = 17;
		public static readonly int IsArrayIndex = 18;
		public static readonly int IsPseudoColumnIndex = 19;
		public static readonly int IsOdbcTypeCodeIndex = 20;

		public SYS_TableColumnsTable() : base("sys_tablecolumns")
		{
		}

		public override void eP()
		{
			// There are twenty-one fixed slots, 0 to 20; the M entries come after them in X and
			// are not assigned here.
			base.F = 21;
			this.M = m(JOt.TableColumns);

			base.X = new JOl[F + this.M.Length];
			this.X[CatalogNameIndex] = w(CatalogNameIndex, "CatalogName", 255);
			this.X[SchemaNameIndex] = w(SchemaNameIndex, "SchemaName", 255);
			this.X[TableNameIndex] = w(TableNameIndex, "TableName", 512);
			this.X[ColumnNameIndex] = w(ColumnNameIndex, "ColumnName", 512);
			this.X[DataTypeIndex] = f(DataTypeIndex, "DataType");
			this.X[DataTypeNameIndex] = w(DataTypeNameIndex, "DataTypeName", 32);
			this.X[LengthIndex] = f(LengthIndex, "Length");
			this.X[DisplaySizeIndex] = f(DisplaySizeIndex, "DisplaySize");
			this.X[NumericScaleIndex] = f(NumericScaleIndex, "NumericScale");
			this.X[IsNullableIndex] = b(IsNullableIndex, "IsNullable");
			this.X[DescriptionIndex] = w(DescriptionIndex, "Description", 1024);
			this.X[OrdinalIndex] = f(OrdinalIndex, "Ordinal");
			this.X[IsAutoIncrementIndex] = b(IsAutoIncrementIndex, "IsAutoIncrement");
			this.X[IsGeneratedColumnIndex] = b(IsGeneratedColumnIndex, "IsGeneratedColumn");
			this.X[IsReadOnlyIndex] = b(IsReadOnlyIndex, "IsReadOnly");
			this.X[IsKeyIndex] = b(IsKeyIndex, "IsKey");
            this.X[NumericPrecisionIndex] = f(NumericPrecisionIndex, "NumericPrecision");
            this.X[IsHiddenIndex] = b(IsHiddenIndex, "IsHidden");
            this.X[IsArrayIndex] = b(IsArrayIndex, "IsArray");
            this.X[IsPseudoColumnIndex] = T(IsPseudoColumnIndex, "IsPseudoColumn", true);
            this.X[IsOdbcTypeCodeIndex] = T(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);

			base.eP();
		}

		public override JQl<cOA> Wg(dd connection, JMt criteria, JGp context)
		{
			tB provider = (tB) ((JSO) connection).aa();
			string catalog = V(criteria, "CatalogName", context);
			string schema = V(criteria, "SchemaName", context);
			string table = V(criteria, "TableName", context);
			JSk.jP columnFilter = S(criteria, "ColumnName", context);
			// The IsPseudoColumn and IsKey criteria narrow the result, while IsOdbcTypeCode
			// changes how DataType is written.
			bool pseudoOnly = pO.QH(V(criteria, "IsPseudoColumn", context), false);
			bool keysOnly = pO.QH(V(criteria, "IsKey", context), false);
			bool odbcTypeCodes = pO.QH(V(criteria, "IsOdbcTypeCode", context), false);
			Rk options = new Rk();
			options.s = true;
			options.X = false;
			options.t = true;
			options.H = true;

			if (provider.Ws("ShowAPICallColumn", false))
            {
                options.L = true;
            }

			// When this setting is off, ordinals are numbered per table in the order columns
			// arrive instead of being taken from the column.
			bool naturalOrdinal = provider.Ws("NaturalColumnOrdinal", true);
			JOl[] columns = null;
			try
			{
				columns = provider.w(catalog, schema, table, options);
			}
			catch (OR)
			{
				// OR exceptions always propagate. Other failures propagate only with
				// ReportMetadataExceptions on; otherwise they are logged and columns stays null,
				// so an empty result is returned.
				throw;
			}
			catch (Exception error)
			{
				if (provider.Ws("ReportMetadataExceptions", false))
                {
                    throw;
                }

                provider.g(ckk.i(error), 1, "SQL ", "Transc");
			}

			if (columns == null)
            {
                return new JQl<cOA>();
            }

            string pseudoColumnSetting = provider.DJ("PseudoColumns");
			// The list built from the PseudoColumns setting and the table is consulted only for
			// pseudo columns, and only when pseudoOnly is false.
			JQl<JWG> pseudoColumns = JWO.q(pseudoColumnSetting, table);
			clp<string, int> ordinals = null;

			// ordinals exists only when naturalOrdinal is false, which is the only branch that
			// uses it.
			if (!naturalOrdinal)
            {
                ordinals = new clp<string, int>();
            }

            JQl<cOA> rows = new JQl<cOA>();
			MB typeInfo = provider.HM();
			for (int index = 0; index < columns.Length; index++)
			{
				JOl column = columns[index];
				bool isPseudo = pO.QH(column.eu("IsPseudoColumn"), false);
				// With pseudoOnly set, non-pseudo columns are dropped. Otherwise ordinary columns
				// always pass, and a pseudo column passes only if JWO.Y finds it in pseudoColumns.
				if (pseudoOnly)
				{ // We only want pseudocolumns
					if (!isPseudo)
                    {
                        continue;
                    }
                }
				else if (isPseudo && !JWO.Y(pseudoColumns, column.T()))
                {
                    continue;
                }

                // A column counts as a key if qY() is true or pO.YF is false for qA(). This wider
                // test drives the IsKey filter and the display size, while the IsKey slot below
                // stores qY() alone.
                bool isKey = column.qY() || !pO.YF(column.qA());
				if (keysOnly && !isKey)
                {
                    continue;
                }

                if (columnFilter.u != null)
				{ 
					if (!pO.ry(columnFilter.u, column.T()))
                    {
                        continue;
                    }
                }
				else if (columnFilter.T != null && !pO.QN(columnFilter.T, column.T()))
                {
                    continue;
                }

                int dataType = column.C();
				// The type name comes from Mh.Y using the provider's OG() value, not from the
				// column alone.
				string dataTypeName = Mh.Y(column, provider.OG());
				int length = column.U();
				int scale = column.l();
				bool isArray = pO.QH(column.eu("IsArray"), false);
				cup row = new cup(X.Length);
				row.V(X.Length);
				row.b(CatalogNameIndex, column.q());
				row.b(SchemaNameIndex, column.m());
				row.b(TableNameIndex, column.Y());
				row.b(ColumnNameIndex, column.T());
				row.b(DataTypeIndex, string.Concat(odbcTypeCodes ? i(dataType) : dataType));
				row.b(DataTypeNameIndex, dataTypeName);
				// A negative length leaves both Length and DisplaySize unset; likewise a negative
				// scale or precision leaves its own slot unset.
				if (length > -1)
				{
					row.b(LengthIndex, string.Concat(length));
					// The display size is derived by typeInfo.WI from the type code before any
					// ODBC mapping, the length and the wider key flag.
					row.b(DisplaySizeIndex, string.Concat(typeInfo.WI(dataType, length, isKey)));
				}

				if (scale > -1)
                {
                    row.b(NumericScaleIndex, string.Concat(scale));
                }

                row.b(IsNullableIndex, string.Concat(column.qq()));
				row.b(DescriptionIndex, column.qC());
				int ordinal = 0;
				if (naturalOrdinal)
                {
                    ordinal = column.R();
                }
                else
				{
					// Counters are kept per catalog, schema and table key, so a table's first
					// column gets 0 and each later one gets the previous value plus 1. For
					// example, columns arriving as A1, A2, B1, A3 get 0, 1, 0, 2.
					string tableKey = JSS.R(column.q(), column.m(), column.Y());
					if (ordinals.ContainsKey(tableKey))
                    {
                        ordinal = ordinals.m(tableKey) + 1;
                    }
                    else
                    {
                        ordinal = 0;
                    }
                    ordinals.HJ(tableKey, ordinal);
				}
				row.b(OrdinalIndex, string.Concat(ordinal));
				row.b(IsAutoIncrementIndex, string.Concat(column.qT()));
				row.b(IsGeneratedColumnIndex, string.Concat(column.S()));
				row.b(IsReadOnlyIndex, string.Concat(column.qm()));
				row.b(IsKeyIndex, string.Concat(column.qY()));
				if (column.E() > -1)
                {
                    row.b(NumericPrecisionIndex, string.Concat(column.E()));
                }

                row.b(IsHiddenIndex, string.Concat(column.qR()));
				row.b(IsArrayIndex, isArray ? "true" : "false");
				row.b(IsPseudoColumnIndex, isPseudo ? "true" : "false");
				A(row, column);
				cOA record = new cOB(new cRI(CI.V, new cOS(false, base.P, row, null)), true);
				rows.Add(record);
			}

			return rows;
		}
	}
}
