using System;
using System.Collections.Generic;

namespace fu220A {
	class Ytt {
		private cXs<string, string> fields;
		private cXs<string, string> columns;
		private string jobId;
		private int limit;
		private long expiry;

		private Ytt(cXs<string, string> fieldMap, cXs<string, string> columnMap, int rowLimit, YtL job) {
			fields = fieldMap;
			columns = columnMap;
			limit = rowLimit;
			if (job != null) {
				jobId = job.k();
				expiry = job.T();
			}
		}

		public static Ytt P(WLp table, string search) {
			Ytt entry = n(table, search, null);
			return entry;
		}

		public static Ytt n(WLp table, string search, YtL job) {
			var split = pf.w(search, true, "|", true);
			var fieldMap = new cXs<string, string>();
			for (int i = 0; i < split.Length; i++) {
				string text = split[i];
				// Pieces starting with field or head are not stored, so they play no part in
				// matching.
				if (!text.StartsWith("field") && !text.StartsWith("head"))
					fieldMap.em(text, "");
			}
			var columnMap = new cXs<string, string>();
			WgI<WgY> columnEnumerator = table.Va().h();
			try {
				while (columnEnumerator.MoveNext()) {
					WgY column = columnEnumerator.Current;
					columnMap.em(column.o().ToLower(), "");
				}
			} finally {
				if (columnEnumerator != null)
					((IDisposable)columnEnumerator).Dispose();
			}
			return new Ytt(fieldMap, columnMap, table.T(), job);
		}

		/// <summary>
		/// Expired entries, those whose expiry is before the DL clock, are gathered first and
		/// removed in a second pass, after the first enumeration has finished.
		/// </summary>
		public static void I(WhI<Ytt> searches) {
			long currentTimeMillis = DL.R().WU();
			var expired = new WhI<Ytt>(searches.Vd());
			cvX<Ytt> entries = searches.I();
			try {
				while (entries.MoveNext()) {
					Ytt entry = entries.Current;
					if (entry.o() < currentTimeMillis)
						expired.Add(entry);
				}
			} finally {
				if (entries != null)
					((IDisposable)entries).Dispose();
			}
			entries = expired.I();
			try {
				while (entries.MoveNext()) {
					searches.Remove(entries.Current);
				}
			} finally {
				if (entries != null)
					((IDisposable)entries).Dispose();
			}
		}

		public static Ytt o(Ytt search, WhI<Ytt> searches, long margin) {
			cvX<Ytt> entries = searches.I();
			try {
				while (entries.MoveNext()) {
					Ytt entry = entries.Current;
					if (search.s(entry, margin))
						return entry;
				}
			} finally {
				if (entries != null)
					((IDisposable)entries).Dispose();
			}
			return null;
		}

		public bool s(Ytt other, long margin) {
			// other matches only if it has the same fields, all needed columns, a limit no smaller
			// than this one, and an expiry beyond now plus margin.
			if (!HasSameFields(other) || NeedsMoreColumns(other) || HasLargerLimit(other))
				return false;
			return DL.R().WU() + margin < other.o();
		}

		private bool HasSameFields(Ytt other) {
			if (fields.P() != other.fields.P())
				return false;
			cvc keys = pf.eT<string, string>(fields);
			while (keys.tm())
				if (!other.fields.ContainsKey((string)keys.tt()))
					return false;
			return true;
		}

		private bool NeedsMoreColumns(Ytt other) {
			// "*" in other covers any column, while "*" only in this entry needs more columns than
			// other can give.
			if (other.columns.ContainsKey("*"))
				return false;
			if (columns.ContainsKey("*"))
				return true;
			if (columns.P() > other.columns.P())
				return true;
			cvc keys = pf.eT<string, string>(columns);
			while (keys.tm())
				if (!other.columns.ContainsKey((string)keys.tt()))
					return true;
			return false;
		}

		private bool HasLargerLimit(Ytt other) {
			// -1 is the limit Ytf treats as unlimited: 100 against other 50 counts as larger, 100
			// against other -1 does not, and -1 needs other to be -1 as well.
			if (limit == -1)
				return other.limit != -1;
			return other.limit != -1 && limit > other.limit;
		}

		public long o() {
			return expiry;
		}

		public string J() {
			return jobId;
		}
	}
}
