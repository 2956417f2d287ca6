/*
 * Runs a select whose columns may carry a path in their metadata. BZ sets up shared state through
 * Cis.q, loads the table's column metadata, rewrites the query so pathed columns use the name
 * taken from their path and the table name can be swapped, runs it, and writes one schema row per
 * column and then one output row per result row.
 */
using System;

namespace rcp240Y
{
	internal class Ciy : Cis, st
	{
		/// <summary>The list of extended metadatas.</summary>
		private GGw[] columnMetadata;

		/// <summary>The name of the queried table.</summary>
		private string tableName;

		public string el ()
		{
			string name = Cmc.T ("Bcy+ciE+jhJ");

			return name;
		}

		public void BZ (CCw provider)
		{
			// q must run first, because O, r, D, E, C and the flag d are set there.
			this.q (provider);

			GlK table = base.P.q ().Qe ();
			columnMetadata = qK.L (O, table.a (), table.G (), table.k ());

			// When this setting is present, it replaces the table name in the rebuilt query.
			tableName = r.ip (Cis.n);
			GCz statement = new GCz (Kzd.R (RebuildQuery (base.P.q (), tableName)), 1);

			try {
				CyG result = (CyG)D.DA (new mX (O, statement), C, 0);
				OutputQueryResult (result);
			} catch (Exception ex) {
				throw new ad ("ExecuteSelect", HG.Tk (ex));
			}
		}

		private void OutputQueryResult (CyG result)
		{
			try {
				Cba columnIndexes = new Cba ();
				int columnCount = 0;

				KyH<Ksz> columns = base.P.q ().QA ().q ();

				try {
					// Each column adds a schema row and a lowercase name to position entry; the
					// name is I() when n() holds, else M().
					while (columns.MoveNext ()) {
						Ksz column = columns.get_Current ();
						CVy schemaRow = A.yr ();
						schemaRow.ft ("@isschema", "true");
						string columnName = column.n () ? column.I () : column.M ();
						schemaRow.ft ("ColumnName", columnName);
						columnIndexes.d (columnName.ToLower (), (object)columnCount++);
					}
				} finally {
					if (columns != null) {
						((IDisposable)columns).Dispose ();
					}
				}

				CVy row = A.yr ();
				row.ie (true);
				int rowNumber = 0;

				while (result.lN ()) {
					rowNumber++;
					Caz values = new Caz ();
					row.iA (columnIndexes);
					int valueCount = columnIndexes.T ();

					for (int index = 0; index < valueCount; index++) {
						object value = result.yi (index);
						string text = "";

						Ksz column = base.P.q ().QA ().M (index);
						// Metadata is found by M() even when the output name came from I().
						GGw metadata = FindColumnMetadata (columnMetadata, column.M ());

						if (metadata != null) {
							string path = metadata.KQ (Cis.f);

							// Only values that COH.X accepts go through the parsed path; null
							// yields empty text below.
							if (!HG.WU (path) && COH.X (value)) {
								value = COH.P (E.I (path), value);
							}
						}

						if (COH.X (value)) {
							text = COH.X (value, false, d);
						} else if (value != null) {
							text = value.ToString ();
						}

						values.Add ((object)text);
					}

					// On the row whose number equals result.ls(), if result.P() holds, an extra
					// rows@next column carries result.M(); with three columns it gets index 3.
					// Cis.q gives CXN the same key.
					if (rowNumber == result.ls () && result.P ()) {
						int nextIndex = columnIndexes.T ();
						columnIndexes.d ("rows@next", (object)nextIndex);
						values.Add ((object)result.M ());
					}

					row.iA (columnIndexes);
					row.@if (values);
					A.yB ();
				}
			} catch (Exception ex) {
				throw new ad ("outputQueryResult", HG.Tk (ex));
			}
		}

		private string RebuildQuery (Ksq query, string tableName)
		{
			Kyb<Ksz> columns = query.QA ();
			Kyb<Ksz> rewrittenColumns = new Kyb<Ksz> ();

			KyH<Ksz> enumerator = columns.q ();

			try {
				while (enumerator.MoveNext ()) {
					Ksz column = enumerator.get_Current ();
					GGw metadata = FindColumnMetadata (columnMetadata, column.M ());

					if (metadata == null) {
						rewrittenColumns.Add (column);
						continue;
					}

					string path = metadata.KQ (Cis.f);

					if (HG.WU (path)) {
						rewrittenColumns.Add (column);
						continue;
					}

					string name = column.M ();

					try {
						// Parts "$","city" give city, parts "city" give city, and a lone "$" keeps
						// M(); a parse failure reports the path as an unknown column.
						object[] parts = E.I (path);

						if (parts != null && parts.Length > 0) {
							if (parts[0].Equals ("$")) {
								if (parts.Length > 1) {
									name = parts[1].ToString ();
								}
							} else {
								name = parts[0].ToString ();
							}
						}
					} catch (Exception) {
						object[] arguments = new object[1];
						arguments[0] = path;

						throw CXs.X ("ExecuteSelect", "The column name '{0}' is unknown.", arguments);
					}

					rewrittenColumns.Add (column.n () ? new KuJ (name, column.I ()) : new KuJ (name, column.M ()));
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose ();
				}
			}

			GlK table = query.Qe ();

			// Only the table name changes, and the other properties are copied, when the new name
			// is non-empty and HG.FG finds it differs from k().
			if (!HG.WU (tableName) && !HG.FG (tableName, table.k ())) {
				table = GlK.d (table.a (), table.G (), tableName).Kw (table.L ()).Kf (table.F ()).Km (table.I ()).KK (table.T ()).KB (table.q ()).j ();
			}

			string rebuiltQuery;

			try {
				KyG builder = COK.C (o, false);

				builder.k (query);
				builder.n (rewrittenColumns);
				builder.LL (table);

				rebuiltQuery = builder.a ();
			} catch (Exception ex) {
				throw new ad ("rebuildQuery", HG.Tk (ex));
			}

			return rebuiltQuery;
		}

		/// <summary>
		/// Linear search for the first candidate that Cbm.O matches; a null array or a null name
		/// gives null.
		/// </summary>
		private static GGw FindColumnMetadata (GGw[] metadata, string columnName)
		{
			if (metadata != null) {
				foreach (GGw candidate in metadata) {
					if (columnName != null && Cbm.O (columnName, candidate.C ())) {
						return candidate;
					}
				}
			}

			return null;
		}
	}
}
