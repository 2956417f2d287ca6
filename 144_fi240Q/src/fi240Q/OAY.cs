/*
 * Supplies field metadata for the columns of a formula query by matching each column, by position,
 * to the fields of the source result.
 */
using System;

namespace fi240Q
{
	internal sealed class OAY : eK
	{
		OLd<OYZ> columns;
		FFt[] functionFields;
		FFt[] resultFields;
		OLd<OYZ> sourceColumns;

		public OAY(OLd<OYZ> columns, OLd<OYZ> sourceColumns, FFt[] functionFields, FFt[] resultFields)
		{
			this.columns = columns;
			this.sourceColumns = sourceColumns;
			this.resultFields = resultFields;
			this.functionFields = functionFields;
		}

		public override FFt qU(FBO table, OYZ column)
		{
			// The index found in columns picks the entries in resultFields and functionFields, so
			// both arrays must be at least as long as columns; a column not in the list yields
			// null.
			int index = columns.IndexOf(column);
			if (index > -1)
			{
				FFt field = resultFields[index];
				FFt source = (functionFields == null) ? field : functionFields[index];
				OYZ current = columns.Q(index);
				string catalog = null;
				string schema = null;
				// Names set on the column win; otherwise catalog and schema fall back to those the
				// result field reports.
				if (current.C() != null)
				{
					catalog = current.C();
				}
				else
				{
					catalog = field.D();
				}
				if (current.L() != null)
				{
					schema = current.L();
				}
				else
				{
					schema = field.tU();
				}
				return Fht.l(index, current.A(), null, catalog, schema, source);
			}
			return null;
		}
	}
}
