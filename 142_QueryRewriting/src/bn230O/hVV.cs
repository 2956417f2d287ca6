/*
 * Builds and sends a GET request to a remote REST table endpoint, then reshapes the rows it
 * returns. aV runs first: it picks the endpoint URL, appends the query string produced by the
 * shared query builder in base.c, and records a BZ entry for each column whose returned value
 * needs later handling. It then stores url, requesttype and jsonPath options in u and hands a new
 * han to a.gt. dj receives the returned data. Its first call resolves result-column positions and
 * caches them in headerIndexes. Every call converts duration, time and currency values, then
 * copies aggregate aliases and group-by values into the record.
 */
namespace bn230O
{
	using System;

	internal class hVV : hVn, tE, SGV
	{
		private readonly SEr<BZ> columns = new SEr<BZ>();
		private hCo headerIndexes = null;
		private CEX<string, string> columnNameMap = new CEX<string, string>();
		private hCo mirrorColumns = new hCo();

		public void aV(CtZ d)
		{
			O(d, Soh.HTTP);

			string resourceName = p(X.E().ToLower(), false);
			string query = base.c.T(K.b());
			string baseUrl = u.KB("BaseUrl");
			string url;
			// The "items" resource uses a different endpoint: baseUrl is kept up to where "now/v1"
			// starts, and the catalog items path is appended there.
			if (lk.Ns(resourceName, "items"))
			{
				url = hhh.R(baseUrl, 0, baseUrl.IndexOf("now/v1")) + "sn_sc/servicecatalog/items" + query;
			}
			else
			{
				// eil is only filled by hVa.p when the select list has aggregate functions, so a
				// non-empty map switches the base URL from its "table" form to its "stats" form.
				url = base.c.eil.F() == 0 ? baseUrl : lk.km(baseUrl, "table", "stats");
				// The query string from hVa.T starts with "?" and always ends with "&" because
				// sysparm_limit is always written, so the display-value parameter can be appended
				// directly.
				url = url + resourceName + query + "sysparm_display_value=" + hVn.E(ehe);
			}
			if (A)
			{
				url += "&sysparm_exclude_reference_link=true";
			}
			foreach (SZB column in U.O())
			{
				bool bool_reference = lk.Ns(column.hx("other:internaldatatype"), "reference");
				bool bool_domain = lk.NP(column.hx("other:domainid"), false);
				BF column_type = F(column.hx("other:internaldatatype"));
				int dataType = column.i();

				// In E7 mode every column is tracked; otherwise only reference, domain and
				// duration columns and the listed data type codes are, since only those need index
				// lookups or value conversion in dj.
				if ((ehe == Bh.E7) || bool_reference || bool_domain || dataType == 7 || dataType == 17 || dataType == 5 || dataType == 6 || column_type == BF.Duration)
				{
					columns.Add(new BZ(column.U(), bool_reference, column_type, column.hx("other:internalname"), bool_domain, column.hx("other:displayvaluepath")));
				}

				// This name map is applied to headerIndexes in dj on the first record.
				oj.U(column, columnNameMap, "other:internalname");
				oj.O(column, u, "other:aggregate", "aggregatexpaths#", "aggregatenames#");
			}
			u.fh("url", url);
			u.fh("requesttype", "GET");
			u.fh("jsonPath", "/json/result");

			han sgHttp = new han(a);
			a.gt(sgHttp, u, this);
			y(X, sgHttp.C());
		}

		public string dt()
		{
			return null;
		}

		public void dj(hGk d)
		{
			// Header positions are resolved once, on the first record, and reused for every later
			// record.
			if (headerIndexes == null)
			{
				headerIndexes = (hCo)d.nj();
				oj.SQ(headerIndexes, columnNameMap);
				oj.T(headerIndexes, U, K.J(), mirrorColumns, "other:mirror");
				foreach (BZ column in columns)
				{
					if (ehe == Bh.E7)
					{
						string key;
						if (column.eid)
						{
							// eid is only true when y is non-empty, so in E7 mode a column with a
							// display value path is looked up under that path and any other column
							// under its name plus "_value".
							key = lk.NR(column.y, column.O);
						}
						else
						{
							key = column.O + "_value";
						}

						object obj_index = headerIndexes.E(key);
						if (obj_index != null)
						{
							column.eic = (int)obj_index;
							// The position is also stored under the plain column name, so later
							// lookups by name reach the same value.
							headerIndexes.X(column.O, (object)column.eic);
						}
					}
					else
					{
						// Reference and domain columns carry a suffix: "_display_value" in U6
						// mode, otherwise "_value". For example, a reference column "caller" in U6
						// mode is looked up as "caller_display_value". If that key is missing and
						// an internal name V exists, V plus the same suffix is tried instead.
						string key = column.O + (column.ehz || column.eib ? (ehe == Bh.U6 ? "_display_value" : "_value") : "");
						if (!(lk.fC(column.V) || headerIndexes.ContainsKey((object)key.ToLower())))
						{
							key = column.V + (column.ehz || column.eib ? (ehe == Bh.U6 ? "_display_value" : "_value") : "");
						}
						object obj_index = headerIndexes.E(key.ToLower());
						if (obj_index != null)
						{
							column.eic = (int)obj_index;
							if (column.ehz || column.eib)
							{
								headerIndexes.X(column.O, (object)column.eic);
							}
						}
					}
				}
			}

			hCX fragment = (hCX)d.nV();
			oj.X(headerIndexes, fragment, mirrorColumns);
			foreach (BZ column in columns)
			{
				// eic stays -1 when no header matched, so such columns are skipped. The upper
				// bound guards against records shorter than the header.
				if (column.eic > -1 && column.eic < fragment.p())
				{
					string val_value = (string)fragment.p(column.eic);
					if (!lk.fC(val_value))
					{
						if (column.eia == BF.Duration)
						{
							// Durations are left as returned in U6 mode, and in E7 mode for
							// columns with a display value path. In every other case the date-time
							// text is turned into a difference from 1970-01-01 00:00:00 through
							// Yk.
							if (!((column.eid || ehe != Bh.E7) && (ehe == Bh.U6 || ehe == Bh.E7)))
							{
								val_value = string.Concat(Yk.R(val_value, true).T(Yk.R("1970-01-01 00:00:00", true), 3));
							}
						}
						else if (column.eia == BF.Time)
						{
							val_value = Pt.C(val_value).ToString();
						}
						else if (column.eia == BF.Currency)
						{
							val_value = lk.fV(val_value);
						}
					}
					else
					{
						// An empty value in a non-reference column becomes "0" for durations and
						// null otherwise. A reference column keeps the empty string.
						if (!column.ehz)
						{
							val_value = column.eia == BF.Duration ? "0" : null;
						}
					}
					fragment.R(column.eic, val_value);
				}
			}

			// eil maps result field names to user aliases. For example, SUM(price) AS total in
			// hVa.p yields "stats_sum_price" mapped to "total", so that value is copied to
			// "total".
			hCi aggregate_aliases = lk.aM<string, string>(base.c.eil);
			while (aggregate_aliases.ja())
			{
				string fieldName = (string)aggregate_aliases.jB();
				if (!lk.fC(d.KB(fieldName)))
				{
					string fieldAlias = base.c.eil.O(fieldName);
					d.fh(fieldAlias, d.KB(fieldName));
				}
			}
			// A group-by field name sits under a key such as "groupby_fields_x_field", and its
			// value sits under the same key with the trailing "field" replaced by "value". The
			// record gets an entry named after the field, holding that value.
			foreach (string fieldNameKey in d.Kd("groupby_fields*_field"))
			{
				string fieldNameValue = d.KB(fieldNameKey);
				string fieldValueValue = d.KB(hhh.R(fieldNameKey, 0, fieldNameKey.Length - "field".Length) + "value");
				if (!lk.fC(fieldValueValue))
				{
					d.fh(fieldNameValue, fieldValueValue);
				}
			}

			a.nl();
		}

		/// <summary>
		/// Maps an internal data type name, compared case-insensitively, to BF. Null and
		/// unrecognised names give None.
		/// </summary>
		protected internal static BF F(string d)
		{
			string f;
			if (d == null)
			{
				return BF.None;
			}
			else
			{
				f = d.ToLower();
				if (f.Equals("glide_duration"))
				{
					return BF.Duration;
				}
				else if (f.Equals("glide_time"))
				{
					return BF.Time;
				}
				else if (f.Equals("currency"))
				{
					return BF.Currency;
				}
				else
				{
					return BF.None;
				}
			}
		}

		protected internal enum BF
		{
			None = 0,
			Duration = 1,
			Time = 2,
			Currency = 3
		}

		/// <summary>
		/// Tracks one column that needs handling: O is its name, V its internal name, ehz marks a
		/// reference column and eib a domain column, eia is its type, y its display value path, eid
		/// is true when y is set, and eic is its position in the returned record, -1 until
		/// resolved.
		/// </summary>
		internal sealed class BZ
		{
			public string V;
			public string O;
			public bool ehz;
			public BF eia;
			public bool eib;
			public string y;
			public bool eid;
			public int eic = -1;

			public BZ(string d, bool f, BF i, string l, bool m, string n)
			{
				O = d;
				ehz = f;
				eia = i;
				V = l;
				eib = m;
				y = n;
				eid = !lk.fC(n);
			}
		}
	}
}
