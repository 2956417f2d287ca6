/*
 * Lists procedure parameters as rows of twenty declared columns plus the columns T adds. us
 * fetches parameters for the given catalog, schema and procedure with a fixed UaS option set and
 * filters them by ColumnName. It then converts each parameter's values and Hl entries into row
 * text, passing data types through R when IsOdbcTypeCode is requested. Provider failures that t
 * does not rethrow give an empty list.
 */
using System;

namespace ralvetro {
    internal sealed class SysProcedureParameters : fDS {
      public static readonly int CatalogNameIndex = 0, SchemaNameIndex = 1, ProcedureNameIndex = 2, ColumnNameIndex = 3, DirectionIndex = 4, DataTypeIndex = 5, DataTypeNameIndex = 6, NumericPrecisionIndex = 7, LengthIndex = 8, NumericScaleIndex = 9, IsNullableIndex = 10, IsRequiredIndex = 11, IsArrayIndex = 12, DescriptionIndex = 13, OrdinalIndex = 14, ValuesIndex = 15, IsOdbcTypeCodeIndex = 16, SupportsStreamsIndex = 17, IsPathIndex = 18, DefaultIndex = 19;
 public SysProcedureParameters() : base("sys_procedureparameters") { }
            public override void HT() {
			base.C = 20;
			T = U((fYc) 35);
			// eli is sized for the 20 declared columns plus T's length, but this method assigns
			// only slots 0 to 19.
			eli = new fYU[base.C + T.Length];
			eli[CatalogNameIndex] = U(CatalogNameIndex, "CatalogName", 255);
			eli[SchemaNameIndex] = U(SchemaNameIndex, "SchemaName", 255);
			eli[ProcedureNameIndex] = U(ProcedureNameIndex, "ProcedureName", 512);
			eli[ColumnNameIndex] = U(ColumnNameIndex, "ColumnName", 512);
			eli[DirectionIndex] = X(DirectionIndex, "Direction");
			eli[DataTypeIndex] = X(DataTypeIndex, "DataType");
			eli[DataTypeNameIndex] = U(DataTypeNameIndex, "DataTypeName", 32);
			eli[NumericPrecisionIndex] = X(NumericPrecisionIndex, "NumericPrecision");
			eli[LengthIndex] = X(LengthIndex, "Length");
			eli[NumericScaleIndex] = X(NumericScaleIndex, "NumericScale");
			eli[IsNullableIndex] = p(IsNullableIndex, "IsNullable");
			eli[IsRequiredIndex] = p(IsRequiredIndex, "IsRequired");
			eli[IsArrayIndex] = p(IsArrayIndex, "IsArray");
			eli[DescriptionIndex] = U(DescriptionIndex, "Description", 512);
			eli[OrdinalIndex] = X(OrdinalIndex, "Ordinal");
			eli[ValuesIndex] = U(ValuesIndex, "Values", 2000);
			eli[IsOdbcTypeCodeIndex] = D(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
			eli[SupportsStreamsIndex] = p(SupportsStreamsIndex, "SupportsStreams");
			eli[IsPathIndex] = p(IsPathIndex, "IsPath");
			eli[DefaultIndex] = U(DefaultIndex, "Default", 2000);
			base.HT();
		}

public override fQU<wjj> us(UnB connection, fBh criteria, fYz context) {
			UBa provider = (UBa) ((fDQ) connection).BH();
			string catalog = n(criteria, "CatalogName", context);
			string schema = n(criteria, "SchemaName", context);
			string procedure = n(criteria, "ProcedureName", context);
			fDS.wC columnFilter = h(criteria, "ColumnName", context);
			// UnV.pH is given false as its default, so the ODBC mapping is off unless the
			// criterion turns it on.
			bool odbcTypeCodes = UnV.pH(n(criteria, "IsOdbcTypeCode", context), false);
			UaS options = new UaS();
			options.M = true;
			options.y = false;
			options.X = false;
			options.d = true;
			options.e = true;
			fzm[] parameters = null;
			try	{
				parameters = provider.L(catalog, schema, procedure, options);
			} catch (Exception ex) {
				if(t(connection, ex))
					throw;
			}
			if(parameters==null) 
				return new fQU<wjj>();

			fQU<wjj> list = new fQU<wjj>();
			for(int index = 0; index < parameters.Length; index++) {
				fzm parameter = parameters[index];
				wzz row = new wzz(eli.Length);
				row.C(eli.Length);
				if(columnFilter.M!=null) {
					// The filter tests parameter.Z(), the value stored as ColumnName. A skipped
					// parameter discards the row allocated just above.
					if(!UnV.In(columnFilter.M, parameter.Z()))
						continue;
				} 
				else if(columnFilter.y!=null && !UnV.pm(columnFilter.y, parameter.Z())) {
					continue;
				}

				row.q(CatalogNameIndex, parameter.D());
				row.q(SchemaNameIndex, parameter.W());
				row.q(ProcedureNameIndex, parameter.S());
				row.q(ColumnNameIndex, parameter.Z());
				row.q(DirectionIndex, string.Concat(parameter.NG()));
				// With odbcTypeCodes true, DataType holds R applied to Nq(); otherwise it holds
				// Nq() itself. The object cast gives the conditional a single type whatever R
				// returns.
				row.q(DataTypeIndex, string.Concat(odbcTypeCodes ? (object) R(parameter.Nq()) : parameter.Nq()));
				row.q(DataTypeNameIndex, parameter.fN());
				row.q(NumericPrecisionIndex, string.Concat(parameter.NW()));
				row.q(LengthIndex, string.Concat(parameter.ND()));
				row.q(NumericScaleIndex, string.Concat(parameter.NS()));
				row.q(IsNullableIndex, string.Concat(parameter.NZ()));
				row.q(IsRequiredIndex, string.Concat(parameter.fI()));
				// IsArray, SupportsStreams and IsPath are written as lowercase "true" or "false",
				// with false as UnV.pH's default.
				bool isArray = UnV.pH(parameter.Hl("IsArray"), false);
				row.q(IsArrayIndex, isArray ? "true" : "false");
				row.q(DescriptionIndex, parameter.ff());
				row.q(OrdinalIndex, string.Concat(parameter.G()));
				// The values and default entries are copied as returned by Hl, without parsing.
				row.q(ValuesIndex, parameter.Hl("values"));
				// A parameter whose StreamInput alone parses true still reports SupportsStreams as
				// true, and so does one with only StreamOutput.
				bool supportsStreams = UnV.pH(parameter.Hl("StreamInput"), false) || UnV.pH(parameter.Hl("StreamOutput"), false);
				row.q(SupportsStreamsIndex, supportsStreams ? "true" : "false");
				bool isPath = UnV.pH(parameter.Hl("IsPath"), false);
				row.q(IsPathIndex, isPath ? "true" : "false");
				row.q(DefaultIndex, parameter.Hl("default"));
				M(row, parameter);
				wjj item = new wjY(new waI (String.Empty, new wjg(false, Y, row, null)), true);
				list.Add(item);
			}
			return list;
	}
    }
}
