/*
 * Builds the schema description of a table: it gathers columns, keeps their types in an OAt, and
 * writes one schema row per column into jsonData, then a pseudo column, then buffered data rows.
 * Columns come from a table description (Y), a supplied schema (a), or traversal callbacks (eG,
 * ey, eV, ef, Lu) that track the current path while a document is walked, with eI buffering rows.
 * mapping holds each column's api name, relative path, full path and index, and remap turns paths
 * into output names. n only writes; v also collects copies and builds ggg objects.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace dds240O
{
	class OAd : OAg, OAO
	{
		readonly nX conn;
		readonly OAt colTypes;
		readonly String table;
		readonly OOg jsonData;
		/// <summary>
		/// Used as a set of column names; x replaces it wholesale and a adds to it.
		/// </summary>
		private gUk<string, string> primaryKeys = new gUk<string, string>();
		private readonly OFj currentJSONPath = new OFj();
		private readonly OFj currentColName = new OFj();
		private readonly OFj currentColPath = new OFj();
		private readonly Okm<string> propertyNames = new Okm<string>();
		/// <summary>
		/// Stack parallel to the paths: -1 for a property step, the element index for an array
		/// step; ey walks its tail to rebuild nested indexes.
		/// </summary>
		private readonly Okm<int> isArrayIndex = new Okm<int>();
		private Oky mapping = new Oky();
		private Oky remap = new Oky();
		private bool returnPath;
		private LCd<OAV> rowSequence = new LCd<OAV>();
		private LCd<string> columnSequence = new LCd<string>();
		private gUk<string, string> dynamicColumns = new gUk<string, string>();
		private readonly char pathSep;
		private readonly bool disableReservedSchemaColNames;
		/// <summary>
		/// Lower-cased column names taken from an insert; DescribeColumns adds those without a
		/// known type as string columns.
		/// </summary>
		private Oky nonpseudoCols = new Oky();
		
		public OAt Y()//getter
		{
			OAt colTypesCopy = this.colTypes; return colTypesCopy;
		}

		public OAd(OOg jsonData, String table, bool returnPath)
		{
			this.conn = (nX)jsonData.qe("connection");
			this.colTypes = new OAt(conn);
			this.disableReservedSchemaColNames = conn.Xt("UseSimpleNames", false);
			this.table = table;
			this.jsonData = jsonData;
			this.pathSep = OAm.T(conn);
			this.returnPath = returnPath;
		}

		public void x(gUk<string, string> keyCols)
		{
			primaryKeys = keyCols;
		}

		public void Y(gUk<string, Okm<string>> mapping)
		{
			var iterator = mapping.l();
			while (iterator.GO())
			{
				string colName = (string)iterator.GX();
				var tmp = mapping.T(colName);
				string annotatedType = tmp.R(0);
				string type = OAH.o(annotatedType);

				////column remapping mechanism
				Oky colRemap = new Oky();
				colRemap.T("other:apiname", "\"" + colName + "\"");
				colRemap.T("other:relativepath", colName);
				colRemap.T("other:fullpath", colName);
				// Slot 1 carries index names from OAL; other:index is set only when that slot
				// exists and jd.tP is false on it.
				if (!(tmp.F() <= 1 || jd.tP(tmp.R(1))))
					colRemap.T("other:index", tmp.R(1));
				this.mapping.T(colName, colRemap);
				this.remap.T(colName, colName);
				colTypes.m(colName, type, OAH.n(annotatedType));
			}

		}

		public void a(yk schema)
		{
			foreach (ggg colDefnArray in schema.B())
			{
				if (!returnPath)//no remapping of columns for hierarchies
				{
					var colRemap = new Oky();
					colRemap.T("other:apiname", colDefnArray.uj("other:apiname"));
					colRemap.T("other:relativepath", colDefnArray.uj("other:relativepath"));
					colRemap.T("other:fullpath", colDefnArray.uj("other:fullpath"));
					this.mapping.T(colDefnArray.d(), colRemap);
					this.remap.T(colDefnArray.uj("other:fullpath"), colDefnArray.d());

				}
				if (colDefnArray.Z())
					primaryKeys.F(colDefnArray.d(), "");
				// Type code -1 marks schema columns; OAt.m keeps the first code registered for a
				// name, so a later registration cannot replace it.
				colTypes.m(colDefnArray.d(), LWU.B(colDefnArray.C()), -1);

			}
		}

		public void F(LAn insertTree)
		{
			using (LyC<LAP> insertCols = OyL.Y(insertTree).Y())
			{
				while (insertCols.MoveNext())
				{
					LAP colData = insertCols.Current;
					// A gtR among the insert columns empties the set and ends the scan, so no
					// extra columns are added.
					if (colData is gtR)
					{
						nonpseudoCols.Clear();
						break;
					}
					nonpseudoCols.T(colData.P().ToLower(), "");
				}
			}

		}

		public void n()
		{
			DescribeColumns(null);
		}

		public ggg[] v()//for when a user calls getschema directly and doesn't call execute before-hand
		{
			var colData = new LCd<OWV>();
			DescribeColumns(colData);
			LFR result = new LFR(conn, null);
			ggg[] ret = result.h(table, colData, false);
			return ret;
		}

		private void DescribeColumns(LCd<OWV> colData)
		{
			var pathsToCol = OAm.Y(columnSequence);

			// Names are compared lower-cased, e.g. insert column "Color" is removed by known path
			// "color"; whatever remains after the loop is added below.
			var missingCols = (Oky)nonpseudoCols.Clone();
			using (Okz<string> paths = colTypes.F().a())
			{
				while (paths.MoveNext())
				{
					string path = paths.Current;
					WriteColumn(path, pathsToCol, colData);

					missingCols.Remove(path.ToLower());
				}
			}

			//add rest of columns as long-tail
			var it = missingCols.C();
			while (it.GO())
			{
				string path = (string)it.GX();
				// Code 2 makes OAt.n report string unless a date or time type was detected.
				colTypes.m(path, "string", 2);
				Oky tmp = new Oky();
				tmp.T("other:apiname", "\"" + path + "\"");
				tmp.T("other:relativepath", path);
				tmp.T("other:fullpath", path);
				mapping.T(path, tmp);
				WriteColumn(path, pathsToCol, colData);
			}

			// Order matters: column rows first, then the pseudo column, then data rows, whose
			// names depend on remap entries set while columns were written.
			WritePseudoColumns(colData);
			WriteRows();
		}

		private void WriteColumn(string path, Oky pathsToCol, LCd<OWV> colData)
		{
			string sqlType = colTypes.n(path);

			Oky boxedResult = (Oky)mapping.l(path);

			// The same jsonData fields are refilled for each column and emitted with ej, so every
			// field must be set on each call.
			jsonData.Kz("@isschema", "true");
			jsonData.Kz("TableName", table);
			// A name recorded in columnSequence replaces the raw path, and remap is pointed at it
			// so data rows get the same output name; without returnPath, remap is keyed by the
			// full path from mapping.
			if (pathsToCol.ContainsKey(path))
			{
				jsonData.Kz("ColumnName", (string)pathsToCol.l(path));
				if (returnPath)
					remap.T(path, (string)pathsToCol.l(path));
				else
					remap.T(boxedResult.l("other:fullpath"), (string)pathsToCol.l(path));
			}
			else if (disableReservedSchemaColNames)
			{
				string it = jd.rF(path);
				jsonData.Kz("ColumnName", it);
				if (returnPath)
					remap.T(path, it);
				else
					remap.T(boxedResult.l("other:fullpath"), it);
			}
			else
				jsonData.Kz("ColumnName", path);
			jsonData.Kz("SystemDataType", sqlType);

			jsonData.Kz("Description", "Dynamic Column.");
			jsonData.Kz("other:filterable", "true");

			if (primaryKeys != null && primaryKeys.ContainsKey(path))//primary keys
				jsonData.Kz("IsKey", "true");

			// Date and time columns, and every column when paths are returned, only offer IS and
			// IS_NOT.
			if (jd.We(sqlType, "datetime") || jd.We(sqlType, "date") || jd.We(sqlType, "time") || returnPath)
				jsonData.Kz("other:supportedoperators", "IS,IS_NOT");
			else
				jsonData.Kz("other:supportedoperators", "=,!=,>,<,>=,<=,IS,IS_NOT,IN,NOT_IN");

			if (!returnPath)
			{
				jsonData.Kz("other:apiname", (string)boxedResult.l("other:apiname"));
				jsonData.Kz("other:relativepath", (string)boxedResult.l("other:relativepath"));
				jsonData.Kz("other:fullpath", (string)boxedResult.l("other:fullpath"));
				jsonData.Kz("other:index", (string)boxedResult.l("other:index"));
			}
			jsonData.Kz("other:dynamodatatype", colTypes.i(path) ?? "");
			if (colData != null)
			{
				// Only when v collects columns: a copy of the current row is kept before ej is
				// called.
				OWV outputCopy = jsonData.er();
				outputCopy.WL(true);
				jd.EE(jsonData.eM(), outputCopy, false);
				colData.Add(outputCopy);
			}
			jsonData.ej();
		}

		/**
		 * reports the pseudo column used for specifying which secondary index to use when selecting data
		 */
		private void WritePseudoColumns(LCd<OWV> colData)
		{
			// The pseudo column is written only when jd.We is false for the PseudoColumns value
			// against "*=*".
			if (!jd.We(jsonData.qc("PseudoColumns"), "*=*"))
			{
				jsonData.Kz("ColumnName", "SecondaryIndexName");
				jsonData.Kz("SystemDataType", "string");
				jsonData.rO("Description", "A column for specifying which index to use when selecting data.");
				jsonData.Kz("IsReadOnly", "true");
				jsonData.Kz("IsPseudoColumn", "true");
				if (colData != null)
				{
					OWV outputCopy = jsonData.er();
					outputCopy.WL(true);
					jd.EE(jsonData.eM(), outputCopy, false);
					colData.Add(outputCopy);
				}
				jsonData.ej();
			}
		}

		void WriteRows()
		{
			using (Okz<OAV> rows = rowSequence.a())
			{
				while (rows.MoveNext())
				{
					OAV pair = rows.Current;
					jsonData.eM().WL(true);

					// Each buffered name passes through remap, so a full path becomes the short
					// name chosen in Lu; names without an entry stay unchanged.
					for (int i = 0; i < pair.R().jD(); i++)
					{
						string colName = pair.R().rc(i);
						if (this.remap.ContainsKey(colName))
							colName = (string)this.remap.l(colName);

						jsonData.Kz(colName, pair.E().rc(i));
					}
				
					jsonData.ej();
				}
			}
		}

		public void eG(string propertyName)//array of objects, not an array
		{
			// Pushes a property step on the name and JSON paths; the column path grows only after
			// an array index above 0 has started it.
			this.currentColName.WW(this.pathSep).WW(propertyName);
			this.currentJSONPath.WW(this.pathSep).WW(this.Quote(propertyName));
			if (this.currentColPath.F() > 0)
				this.currentColPath.WW(this.pathSep).WW(propertyName);

			propertyNames.Add(propertyName);
			isArrayIndex.Add(-1);
		}

		public void ey(int index)//array element
		{
			// Example with separator '.', last property "items" and stack [-1, 2]: ey(2) on an
			// empty column path appends ".items" then "[2]"; a stack [-1, 0, 3] would give
			// "[0][3]".
			isArrayIndex.Add(index);
			currentColName.WW(this.pathSep).WW((object)index);
			currentJSONPath.WW("[").WW((object)index).WW("]");

			if (currentColPath.F() == 0)
			{
				// Index 0 leaves the column path empty, so the first element keeps the bare
				// property as its relative path.
				if (index > 0)
				{
					currentColPath.WW(this.pathSep).WW(propertyNames.R(propertyNames.F() - 1));
					OFj indexPath = new OFj();
					for (int i = isArrayIndex.F() - 1; i >= 0; i--)
					{
						if (isArrayIndex.R(i) == -1)
							break;
						indexPath.jt(0, "]").jt(0, "" + isArrayIndex.R(i)).jt(0, "[");
					}
					currentColPath.WW(indexPath);
				}
			}
			else
			{
				currentColPath.WW("[").WW((object)index).WW("]");
			}
		}

		/**
		 * pop off a colPath component
		 */
		public void eV(int index)//array
		{
			isArrayIndex.o(isArrayIndex.F() - 1);

			// The amounts subtracted match what ey appended: separator plus digits on the name
			// path, brackets plus digits on the others; index 12 gives F()-3 and F()-4.
			currentColName.C(currentColName.F() - 1 - ("" + index).Length);
			currentJSONPath.C(currentJSONPath.F() - 2 - ("" + index).Length);

			if (currentColPath.F() > 0)
				currentColPath.C(currentColPath.F() - 2 - ("" + index).Length);

		}

		public void ef(string propertyName)//array of simple objects
		{
			// Pops the -1 pushed by eG and, at the end, the property name.
			isArrayIndex.o(isArrayIndex.F() - 1);

			currentColName.C(currentColName.F() - 1 - propertyName.Length);
			// 3 covers the separator and the two quotes that Quote added in eG.
			currentJSONPath.C(currentJSONPath.F() - 3 - propertyName.Length);
			if (currentColPath.F() > 0)
				currentColPath.C(currentColPath.F() - 1 - propertyName.Length);
			propertyNames.o(propertyNames.F() - 1);
		}

		public void Lu(string colName, string sqlType, int jdbcType)
		{
			string simpleName = OFI.l(currentColName, 1);

			// Each new simple name enters columnSequence once, in first-seen order, in jd.rF form
			// when UseSimpleNames is set.
			if (!dynamicColumns.ContainsKey(simpleName))
            {
				if (disableReservedSchemaColNames)
					columnSequence.Add(jd.rF(simpleName));
				else
					columnSequence.Add(simpleName);
				dynamicColumns.F(simpleName, "");
			}
			// With returnPath, types are keyed by the full name colName; otherwise they are keyed
			// by the simple name, with remap and mapping linking the two.
			if (returnPath)
			{
				colTypes.l(colName, sqlType, jdbcType);
			}
			else
			{
				remap.T(colName, simpleName);

				//add component traversal -> column mappings
				if (!mapping.ContainsKey(simpleName))
				{
					Oky boxedResult = new Oky();
					boxedResult.T("other:apiname", OFI.l(currentJSONPath, 1));
					// Before any indexed array step, the relative path is just the last property
					// name.
					boxedResult.T("other:relativepath", currentColPath.F() == 0 ? propertyNames.R(propertyNames.F() - 1) : OFI.l(currentColPath, 1));
					boxedResult.T("other:fullpath", colName);
					mapping.T(simpleName, boxedResult);
				}

				colTypes.l(simpleName, sqlType, jdbcType);
			}
		}

		string Quote(string name)
		{
			string result = "\"" + name + "\"";
			return result;
		}

		public void eI(OAV row)
		{
			// Rows wait here until DescribeColumns writes them after the column rows.
			rowSequence.Add(row.P());
		}

	}
}
