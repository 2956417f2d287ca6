/*
 * Builds the rows of the sys_procedureparameters metadata table from the parameters the provider
 * reports for the procedure criteria. eP lays out nineteen fixed column definitions plus room for
 * the array M taken from m(JOt.ProcedureParameters). Wg fetches the parameters in one call and
 * filters them by ColumnName. It then fills the fixed slots of each row, several of them from
 * named extra properties on the parameter.
 */
using System;

using evdefen.util;

using rsdk.data;
using rsdk.data.metadata;
using rsdk.driver;
using rsdk.exceptions;

namespace rxo220u
{
	internal sealed class SYS_ProcedureParametersTable : JSk
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int ProcedureNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int DirectionIndex = 4;
		public static readonly int DataTypeIndex = 5;
		public static readonly int DataTypeNameIndex = 6;
		public static readonly int NumericPrecisionIndex = 7;
		public static readonly int LengthIndex = 8;
		public static readonly int NumericScaleIndex = 9;
		public static readonly int IsNullableIndex = 10;
		public static readonly int IsRequiredIndex = 11;
		public static readonly int IsArrayIndex = 12;
		public static readonly int DescriptionIndex = 13;
		public static readonly int OrdinalIndex = 14;
		public static readonly int ValuesIndex = 15;
		public static readonly int IsOdbcTypeCodeIndex = 16;
		public static readonly int SupportsStreamsIndex = 17;
		public static readonly int IsPathIndex = 18;

		public SYS_ProcedureParametersTable() : base("sys_procedureparameters")
		{
		}

		public override void eP()
		{
			// X holds F + M.Length slots, but eP fills only indices 0 to 18, so any slots past 18
			// are not assigned in this method.
			base.F = 19;
			base.M = m(JOt.ProcedureParameters);

			base.X = new JOl[base.F + base.M.Length];
			this.X[CatalogNameIndex] = w(CatalogNameIndex, "CatalogName", 255);
			this.X[SchemaNameIndex] = w(SchemaNameIndex, "SchemaName", 255);
			this.X[ProcedureNameIndex] = w(ProcedureNameIndex, "ProcedureName", 512);
			this.X[ColumnNameIndex] = w(ColumnNameIndex, "ColumnName", 512);
			this.X[DirectionIndex] = f(DirectionIndex, "Direction");
			this.X[DataTypeIndex] = f(DataTypeIndex, "DataType");
			this.X[DataTypeNameIndex] = w(DataTypeNameIndex, "DataTypeName", 32);
			this.X[NumericPrecisionIndex] = f(NumericPrecisionIndex, "NumericPrecision");
			this.X[LengthIndex] = f(LengthIndex, "Length");
			this.X[NumericScaleIndex] = f(NumericScaleIndex, "NumericScale");
			this.X[IsNullableIndex] = b(IsNullableIndex, "IsNullable");
            this.X[IsRequiredIndex] = b(IsRequiredIndex, "IsRequired");
            this.X[IsArrayIndex] = b(IsArrayIndex, "IsArray");
			this.X[DescriptionIndex] = w(DescriptionIndex, "Description", 512);
			this.X[OrdinalIndex] = f(OrdinalIndex, "Ordinal");
			this.X[ValuesIndex] = w(ValuesIndex, "Values", 2000);
			this.X[IsOdbcTypeCodeIndex] = T(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
            this.X[SupportsStreamsIndex] = b(SupportsStreamsIndex, "SupportsStreams");
            this.X[IsPathIndex] = b(IsPathIndex, "IsPath");
			
			base.eP();
		}

		public override JQl<cOA> Wg(dd connection, JMt criteria, JGp context)
		{
			tB provider = (tB) ((JSO) connection).aa();
			string catalog = V(criteria, "CatalogName", context);
			string schema = V(criteria, "SchemaName", context);
			string procedure = V(criteria, "ProcedureName", context);
			JSk.jP columnFilter = S(criteria, "ColumnName", context);
			// This is read once before the loop; when it is true, every DataType value is passed
			// through i before being stored.
			bool odbcTypeCodes = pO.QH(V(criteria, "IsOdbcTypeCode", context), false);
			fJ options = new fJ();
			options.u = true;
			options.G = false;
			options.J = false;
			options.F = true;
			JGX[] parameters;
			try
			{ 
				parameters = provider.b(catalog, schema, procedure, options);
			}
			catch (Exception error)
			{
				// Any provider failure is wrapped in an Af and thrown, with no logged fallback
				// here.
				throw new Af(JTA.Gd, pO.Fh(error), error);
			}

			if (parameters == null)
            {
                return new JQl<cOA>();
            }

            JQl<cOA> rows = new JQl<cOA>();
			for (int index = 0; index < parameters.Length; index++)
			{
				JGX parameter = parameters[index];
				cup row = new cup(X.Length);
				row.V(X.Length);
				// Pattern u takes precedence over the plain value T; with neither set, every
				// parameter passes.
				if (columnFilter.u != null)
				{
					if (!pO.ry(columnFilter.u, parameter.q()))
                    {
                        continue;
                    }
                }
				else if (columnFilter.T != null && !pO.QN(columnFilter.T, parameter.q()))
                {
                    continue;
                }

                row.b(CatalogNameIndex, parameter.l());
				row.b(SchemaNameIndex, parameter.p());
				row.b(ProcedureNameIndex, parameter.V());
				row.b(ColumnNameIndex, parameter.q());
				// Direction, precision, length and scale are stored as text via string.Concat,
				// without the -1 checks used in sys_tablecolumns.
				row.b(DirectionIndex, string.Concat(parameter.A()));
				// For example, with IsOdbcTypeCode=true the stored code is i(G()), and otherwise
				// it is G() itself, both as text.
				row.b(DataTypeIndex, string.Concat(odbcTypeCodes ? i(parameter.G()) : parameter.G()));
				row.b(DataTypeNameIndex, parameter.ep());
				row.b(NumericPrecisionIndex, string.Concat(parameter.w()));
				row.b(LengthIndex, string.Concat(parameter.i()));
				row.b(NumericScaleIndex, string.Concat(parameter.eS()));
				row.b(IsNullableIndex, string.Concat(parameter.ex()));
				row.b(IsRequiredIndex, string.Concat(parameter.el()));
				// IsArray and IsPath come from extra properties and are written as the literal
				// text true or false, according to pO.QH.
				bool isArray = pO.QH(parameter.eu("IsArray"), false);
				row.b(IsArrayIndex, isArray ? "true" : "false");
				row.b(DescriptionIndex, parameter.eV());
				row.b(OrdinalIndex, string.Concat(parameter.S()));
				// The extra property key here is the lowercase values, unlike the other property
				// names.
				row.b(ValuesIndex, parameter.eu("values"));
                // A parameter counts as supporting streams if either StreamInput or StreamOutput
                // parses as true.
                bool supportsStreams = pO.QH(parameter.eu("StreamInput"), false) || pO.QH(parameter.eu("StreamOutput"), false);
                row.b(SupportsStreamsIndex, supportsStreams ? "true" : "false");
                bool isPath = pO.QH(parameter.eu("IsPath"), false);
                row.b(IsPathIndex, isPath ? "true" : "false");
                A(row, parameter);
                cOA record = new cOB(new cRI(CI.V, new cOS(false, base.P, row, null)), true);
				rows.Add(record);
			}

			return rows;
		}
	}
}
