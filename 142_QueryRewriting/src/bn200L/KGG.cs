/*
 * Runs a paged read of one table over a REST endpoint and rewrites column values in each returned
 * row. NN builds the request URL in one of two ways: from a continuation value of the form
 * "url|count", or from the base URL, the table name and the query-string made by the query
 * builder. NN also records which columns need special handling and hands the request to dfq.Hv,
 * with this object as the row callback. aq then runs once per row: on the first row it builds
 * columnMap and finds each special column's index, and on every row it edits those values in place
 * before passing the row on through dfq.Gc.
 */
using System;

using MelmeTro;
using XMLSchema;
using RSBCommons40m;
using RSBCommons40i;

namespace bn200L {
	internal class KGG : KFz , OU, wF {
		/// <summary>
		/// Number of rows already returned by earlier pages; it is read from the count part of
		/// "rows@next", stays 0 on a first page, and is sent on as "resultsSoFar".
		/// </summary>
		private int resultsSoFar = 0;
		/// <summary>
		/// Columns whose values aq remaps or rewrites; filled in NN and given their row positions
		/// on the first call to aq.
		/// </summary>
		private bMp<KGG.ColumnInfo> specialColumns = new bMp<KGG.ColumnInfo>();

		internal sealed class ColumnInfo {
			public string InternalName;
			public string Name;
			public bool IsReference;
			public KGG.RN Kind;
			public bool IsDomain;
			/// <summary>
			/// Position of the column in the row's value list; it stays -1 until aq finds a
			/// matching key in columnMap, and columns still at -1 are skipped when values are
			/// rewritten.
			/// </summary>
			public int Index = -1;

			public ColumnInfo(string name, bool isReference, KGG.RN kind, string internalName, bool isDomain) {
				Name = name;
				IsReference = isReference;
				Kind = kind;
				InternalName = internalName;
				IsDomain = isDomain;
			}
		}

		public void NN(iTG context) {
			R(context, (bTa)1);

			string table = this.w(dfs.K().ToLower(), false);
			string next = dfq.vI("rows@next");

			string url;
			// A non-empty "rows@next" value must hold "url|count"; for example "…&offset=100|100"
			// resumes at that URL with resultsSoFar set to 100.
			if (!Ha.om(next)) {
				string[] parts = Ha.de(next, "|");
				resultsSoFar = Ha.ob(parts[1]);

				url = parts[0];
			}

			else {
				// The "items" table is not read from the base table path: the base URL is cut just
				// before "now/v1", the catalogue-items path is appended, and no display-value
				// parameter is added.
				if (Ha.eT(table, "items")) {
					url = E.YW("BaseUrl");
					url = iOH.R(url, 0, url.IndexOf("now/v1"));
					url = url + "sn_sc/servicecatalog/items" + this.q.x(dfr.Q());
				}

				else {
					url = E.YW("BaseUrl") + table + this.q.x(dfr.Q()) + "sysparm_display_value="
						+ f(dfu);
				}
			}

			if (P) {
				url = url + "&sysparm_exclude_reference_link=" + P;
			}

			bOK[] columns = dft.j();
			int i = 0;

			while (i < columns.Length) {
				bOK column = columns[i];
				bool isReference = Ha.eT(column.MB("other:internaldatatype"), "reference");
				bool isDomain = Ha.ed(column.MB("other:domainid"), false);
				KGG.RN kind = KGG.w(column.MB("other:internaldatatype"));
				int dataType = column.t();

				// A column is special when the mode dfu is KFz.Lk.q (then every column is kept),
				// or when it is a reference or domain column, has data type 7, 17, 5 or 6, or is a
				// duration; only these columns are touched in aq.
				if (!(dfu != KFz.Lk.q && !isReference && !isDomain && dataType != 7 && dataType != 17 && dataType != 5 && dataType != 6 && kind != KGG.RN.Duration)) {
					specialColumns.Add(new KGG.ColumnInfo(column.s(), isReference, kind, column.MB("other:internalname"), isDomain));
				}
				JG.s(column, internalNames, "other:internalname");
				JG.E(column, E, "other:aggregate", "aggregatexpaths#", "aggregatenames#");

				i++;
			}

			// These settings drive the shared request helper: rows are read from /json/result, and
			// the page size comes from the query builder.
			E.ck("url", url);
			E.ck("jsonPath", "/json/result");
			E.ck("resultsSoFar", "" + resultsSoFar);
			E.ck("pageSize", "" + this.q.w());
			E.ck("requesttype", "GET");
			dfq.Hv(new KGw(), E, (wF)this);
		}

		public string ND() {
			String result = null;
			return result;
		}

		public void aq(ieJ row) {
			// columnMap is built only from the first row's layout and reused for every later row
			// of this read.
			if (columnMap == null) {
				columnMap = (iqa)row.GY();
				JG.pm(columnMap, internalNames);
				JG.w(columnMap, dft, dfr.m(), this.mirrors, "other:mirror");

				iqz<KGG.ColumnInfo> mapEnumerator = specialColumns.i();
				try {
					while (mapEnumerator.MoveNext()) {
						KGG.ColumnInfo column = mapEnumerator.Current;

						// In mode q, the value column is looked up under the name itself when the
						// name already contains "_display_value", and otherwise under name +
						// "_value" (for example "caller" becomes "caller_value"); the plain name
						// is then mapped to the same index.
						if (dfu == KFz.Lk.q) {
							string key;
							if (column.Name.Contains("_display_value")) {
								key = column.Name;
							}

							else {
								key = column.Name + "_value";
							}

							Object index = columnMap.i(key);

							if (index != null) {
								column.Index = (int)(index);
								columnMap.x((Object)column.Name, (Object)column.Index);
							}
						}

						else {
							// In other modes, the key is the internal name (or the column name
							// when the internal name is empty); reference and domain columns get
							// "_display_value" added in mode r or "_value" in other modes, and
							// only those columns get their plain name remapped.
							string key;
							if (!Ha.om(column.InternalName)) {
								key = column.InternalName + (column.IsReference || column.IsDomain ? dfu == KFz.Lk.r ? "_display_value" : "_value" : "");
							}

							else {
								key = column.Name + (column.IsReference || column.IsDomain ? dfu == KFz.Lk.r ? "_display_value" : "_value" : "");
							}

							Object index = columnMap.i(key);

							if (index != null) {
								column.Index = (int)(index);

								if (column.IsReference || column.IsDomain) {
									columnMap.x((Object)column.Name, (Object)column.Index);
								}
							}
						}
					}
				} finally {
					if (mapEnumerator != null) {
						((IDisposable)mapEnumerator).Dispose();
					}
				}
			}

			iqq values = (iqq)row.GG();
			JG.j(columnMap, values, this.mirrors);

			iqz<KGG.ColumnInfo> valueEnumerator = specialColumns.i();
			try {
				while (valueEnumerator.MoveNext()) {
					KGG.ColumnInfo column = valueEnumerator.Current;

					// This bounds check skips positions beyond the current row's value list.
					if (column.Index > -1 && column.Index < values.w()) {
						string value = (String)values.b(column.Index);

						if (!Ha.om(value)) {
							if (column.Kind == KGG.RN.Duration) {
								// Unless the mode is r and the inner test holds, the duration text
								// is replaced by vR.h of that value against "1970-01-01 00:00:00"
								// with argument 3, turning the stored date-time into a number.
								if (!((column.Name.Contains("display_value") || dfu != KFz.Lk.q) && dfu == KFz.Lk.r)) {
									value = "" + vR.o(value).h(vR.o("1970-01-01 00:00:00"), 3);
								}
							} else if (column.Kind == KGG.RN.Time) {
								// Time values keep only the text from index 11 onward; for example
								// "1970-01-01 08:30:00" becomes "08:30:00".
								value = iOH.R(value, 11, value.Length);
							} else if (column.Kind == KGG.RN.Currency) {
								value = KMp.w(value);
							}
						}

						else {
							// Empty values of non-reference columns become "0" for durations and
							// null otherwise; empty reference values are written back unchanged.
							if (!column.IsReference) {
								if (column.Kind == KGG.RN.Duration) {
									value = "0";
								}

								else value = null;
							}
						}

						values.l(column.Index, value);
					}
				}
			} finally {
				if (valueEnumerator != null) {
					((IDisposable)valueEnumerator).Dispose();
				}
			}

			// Hands on the row after the in-place edits; this is called once for each row.
			dfq.Gc();
		}

		private iqa columnMap = null;
		private ibz<String, String> internalNames = new ibz<String, String>();
		private iqa mirrors = new iqa();

		/// <summary>
		/// Maps the internal data-type name, case-insensitively, to a handling kind; null and
		/// unrecognised names give Other.
		/// </summary>
		protected internal static RN w(string dataType) {
			if (dataType == null) {
				return KGG.RN.Other;
			}

			string lowered = dataType.ToLower();

			if (lowered.Equals("glide_duration")) {
				return KGG.RN.Duration;
			}
			
			if (lowered.Equals("glide_time")) {
				return KGG.RN.Time;
			}
			
			if (lowered.Equals("currency")) {
				return KGG.RN.Currency;
			}

			return KGG.RN.Other;
		}

		internal enum RN {
			Other, Duration, Time, Currency
		}

	}
}
