/*
 * Lists columns from the MessagesInternal.rsd definition. The requested table name is only echoed,
 * so every table gets the same columns. Each entry of type data or input becomes one output row
 * carrying schema, catalog, table, column name and attributes. Input entries are flagged as pseudo
 * columns. Any exception is swallowed, so a failure yields no rows or partial rows.
 */
using System;
using dlo220N;

namespace dlo220N
{
	internal class fYf : fMh
	{
		public void Bi(oYh conn, xNc statement, fMY context)
		{
			string tableName = context.G().HZ("tablename");
			try {
				xSx xsx = new xSx(conn, null);
				fxQ<Qzk> enumerator = xsx.k(xsx.u("MessagesInternal.rsd")).Q();
				try {
					while (enumerator.MoveNext()) {
						Qzk current = enumerator.Current;
						string variableType = current.gn("info:type");
						if (oLz.Tv(variableType, "data") || oLz.Tv(variableType, "input")) {
							context.G().iK("BaseSchemaName", conn.iE());
							context.G().iK("BaseCatalogName", conn.iC());
							context.G().iK("TableName", tableName);
							context.G().iK("ColumnName", current.gn("info:name"));
							AddColumn(context.G(), current);
						}
					}
				} finally {
					// Disposes the enumerator even when writing a row throws.
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			} catch (System.Exception) {}
		}

		private void AddColumn(Qjg output, Qzk row)
		{
			output.iK("IsKey", row.gn("info:iskey"));
			output.iK("DataTypeName", row.gn("info:datatype"));
			output.iK("Description", row.gn("info:description"));
			output.iK("other:filterable", row.gn("info:filterable"));
			output.iK("IsReadOnly", row.gn("info:isreadonly"));
			// Concatenating a bool yields "True" or "False".
			output.iK("IsPseudoColumn", "" + oLz.Tv(row.gn("info:type"), "input"));
			output.iK("other:internalname", row.gn("other:internalname"));
			// Each name matched by gl("other:*") is copied with its value, so other:internalname
			// may be written a second time.
			string[] values = row.gl("other:*");
			for (int i = 0; i < values.Length; i++) {
				string value = values[i];
				output.iK(value, row.gn(value));
			}
			output.MC();
		}

		public void Yi(QzN row, fMY context)
		{}

		public bool Aj(fMY context)
		{
			bool processed = false;
			return processed;
		}
	}
}
