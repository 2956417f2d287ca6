/*
 * Produces the MailChimp query values MailChimpFilter, MailChimpInsert and MailChimpOrder on top
 * of the base JB formatter. ss asks Format first and falls back to base.ss whenever Format yields
 * an empty string, which the filter case always does, since it only walks the WHERE expression to
 * reject filters on non-key columns. The insert case turns the INSERT values into a JSON object,
 * grouping slash-separated json paths into nested objects, and the order case turns a single ORDER
 * BY column into sort_field and sort_dir. culture, read in Format, steers how ConvertValue parses
 * double values.
 */
namespace cmo160K {
	internal class MailChimpFormatter : JB {
		public MailChimpFormatter() {
			}
		/// <summary>
		/// Set by each Format call and read later by ConvertValue, so BuildInsert uses the culture
		/// of the query being formatted.
		/// </summary>
		private string culture;
		public override QaL<string> PU() {
			QaL<string> names = base.PU();
			names.Add("MailChimpFilter");
			names.Add("MailChimpOrder");
			names.Add("MailChimpInsert");
			QaL<string> result = names;
			return result;
		}
		public override string ss(string name, NJ query) {
			string value = Format(name, query);
			bool found = value != null && value.Length > 0;
			if (!found)
			{
				value = base.ss(name, query);
			}
			string result = value;
			return result;
		}
		private string Format(string name, NJ query) {
			QaL<Qtt> columns = query.k;
			this.culture = query.j.u("culture");
			bool condition = !Qxt.Pf(name, "MailChimpFilter");
			if (!condition)
			{
				Qxx filter = new Qxx();
				condition = query.U == null || query.U.p() == null || query.U.p().m == null;
				if (!condition)
				{
					CheckFilter(query.U.p().m, query.aul, filter, columns);
				}
				return "";
			}
			condition = !Qxt.Pf(name, "MailChimpInsert");
			if (!condition)
			{
				Qxx insert = new Qxx();
				condition = query.U == null || query.U.N() == null || query.U.N().R == null;
				if (!condition)
				{
					BuildInsert(insert, query.aul, columns, query.U.N().R);
				}
				// The braces are added even when no values were written, giving an empty JSON
				// object.
				return "{\r\n" + insert.ToString() + "\r\n}";
			}
			condition = !Qxt.Pf(name, "MailChimpOrder");
			if (!condition)
			{
				// Only one ORDER BY column is accepted, and it must hold a name and a direction
				// separated by a space: email_address desc gives sort_field email_address and
				// sort_dir DESC.
				string[] orderBy = QVi.M(base.ss("orderby", query), true, ",");
				condition = orderBy.Length >= 1;
				if (!condition)
				{
					return "";
				}
				condition = orderBy.Length <= 1;
				if (!condition)
				{
					throw new Qkt("MailChimpException", "MailChimp only supports ORDER BY with one column at a time.");
				}
				string[] parts = QVi.M(orderBy[0], true, " ");
				return "  \"sort_field\": \"" + QVi.xn(parts[0], false) + "\",\r\n  \"sort_dir\": \"" + parts[1].Trim().ToUpper() + "\"";
			}
			return "";
		}
		/// <summary>
		/// Walks binary Wi nodes through both children d and a and treats every other node as a WV
		/// comparison; a comparison whose column matches one not marked ISKEY true throws, so only
		/// key columns, or names not among the columns, pass.
		/// </summary>
		private void CheckFilter(Wx expression, QaL<NW> parameters, Qxx filter, QaL<Qtt> columns) {
			bool condition = !(expression == null);
			if (!condition)
			{
				return;
			}
			condition = !(expression is Wi);
			if (!condition)
			{
				Wi binary = (Wi)expression;
				CheckFilter(binary.d, parameters, filter, columns);
				CheckFilter(binary.a, parameters, filter, columns);
			}
			else
			{
				WV comparison = (WV)expression;
				string columnName = comparison.U.r.ToLower();
				QaO<Qtt> enumerator = columns.V();
				try
				{
					while (enumerator.MoveNext())
					{
						Qtt column = enumerator.Current;
						condition = column.GetAttr("ColumnName") == null || !column.GetAttr("ColumnName").ToLower().Equals(columnName) || column.GetAttr("ISKEY").ToLower().Equals("true");
						if (!condition)
						{
							throw new Qkt("MailChimp Exception", "Filtering is not supported by the MailChimp 3.0 API at this time.");
						}
					}
				}
				finally
				{
					condition = enumerator == null;
					if (!condition)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
		}
		/// <summary>
		/// Writes one JSON member per inserted value into builder, skipping entries that are Wp;
		/// the value is the bound parameter's value when entry.M.y() holds and parameters exist,
		/// otherwise the literal entry.M.r. A json path with a '/' puts the member inside an object
		/// named by its first segment, and these objects are appended after all top-level members.
		/// Example: merge_fields/FNAME with text Ann gives "merge_fields":{"fname":"Ann"}.
		/// </summary>
		private void BuildInsert(Qxx builder, QaL<NW> parameters, QaL<Qtt> columns, QaL<Ws> values) {
			QaV groups = new QaV();
			QaO<Ws> valueEnumerator = values.V();
			try
			{
				while (valueEnumerator.MoveNext())
				{
					Ws entry = valueEnumerator.Current;
					bool condition = !(entry is Wp);
					if (!condition)
					{
						continue;
					}
					string columnName = entry.i;
					string jsonPath = "";
					string text = "";
					string dataType = "";
					bool nested = false;
					condition = !entry.M.y() || parameters == null;
					if (!condition)
					{
						NW parameter = NH.a(parameters, entry.M.r);
						condition = parameter == null || parameter.c == null;
						if (!condition)
						{
							text = parameter.c.ToString();
							dataType = parameter.v.ToLower();
						}
					}
					else
					{
						text = entry.M.r;
					}
					QaO<Qtt> columnEnumerator = columns.V();
					try
					{
						while (columnEnumerator.MoveNext())
						{
							Qtt column = columnEnumerator.Current;
							condition = !QiZ.PA(column.GetAttr("ColumnName"), columnName);
							if (!condition)
							{
								jsonPath = column.GetAttr("other:jsonpath");
								condition = !QVi.yo(jsonPath);
								if (!condition)
								{
									return;
								}
								condition = !jsonPath.Contains("/");
								if (!condition)
								{
									nested = true;
								}
								// The column's datatype, lowercased, overrides the parameter's
								// type, and string is the default.
								condition = QVi.yo(column.GetAttr("datatype"));
								if (!condition)
								{
									dataType = column.GetAttr("datatype").ToLower();
								}
								else
								{
									dataType = "string";
								}
								break;
							}
						}
					}
					finally
					{
						condition = columnEnumerator == null;
						if (!condition)
						{
							((System.IDisposable)columnEnumerator).Dispose();
						}
					}
					// Values with empty text per QVi.yo are left out.
					condition = !QVi.yo(text);
					if (!condition)
					{
						continue;
					}
					// Only string values are quoted; every other type is written bare, dates
					// included.
					string quote = dataType.Equals("string") ? "\"" : "";
					condition = !nested;
					if (!condition)
					{
						// Only the first two path segments are used, and the inner key is
						// lowercased.
						string[] parts = QVi.M(jsonPath, true, "/");
						condition = !groups.ContainsKey(parts[0]);
						Qxx group;
						if (!condition)
						{
							group = (Qxx)groups.w(parts[0]);
						}
						else
						{
							group = new Qxx();
						}
						condition = group.nO() <= 0;
						if (!condition)
						{
							group.fA(",");
						}
						group.fA("\"" + QVi.xn(parts[1].ToLower(), false) + "\":" + quote + QVi.xn(ConvertValue(text, dataType), false) + quote);
						groups.u(parts[0], group);
					}
					else
					{
						condition = builder.nO() <= 0;
						if (!condition)
						{
							builder.fA(",");
						}
						builder.fA("\"" + QVi.xn(jsonPath.ToLower(), false) + "\":" + quote + QVi.xn(ConvertValue(text, dataType), false) + quote);
					}
				}
			}
			finally
			{
				bool disposed = valueEnumerator == null;
				if (!disposed)
				{
					((System.IDisposable)valueEnumerator).Dispose();
				}
			}
			Qax keys = groups.M();
			while (keys.nv())
			{
				string key = (string)keys.nx();
				bool empty = builder.nO() <= 0;
				if (!empty)
				{
					builder.fA(",");
				}
				builder.fA("\"" + QVi.xn(key.ToLower(), false) + "\":{" + ((Qxx) groups.w(key)).ToString() + "}");
			}
		}
		/// <summary>
		/// Values whose type starts with date are parsed and reformatted through QVk; double values
		/// are parsed in the query culture, or the current culture when none is set, and printed in
		/// the invariant culture, so 3,5 under de-DE becomes 3.5; types starting with bool become
		/// true or false through QVi.z; anything else passes through unchanged.
		/// </summary>
		private string ConvertValue(string value, string dataType) {
			string converted = value;
			bool condition = !dataType.StartsWith("date");
			if (!condition)
			{
				try
				{
					QVk date = QVk.a(converted, false, true);
					converted = date.r("", false);
				}
				catch (System.Exception)
				{
					throw new Qkt("Error", "Failed parsing date value [" + value + "]");
				}
			}
			else
			{
				condition = !dataType.Equals("double");
				if (!condition)
				{
					condition = QVi.yo(this.culture);
					if (!condition)
					{
						converted = double.Parse(converted, System.Globalization.CultureInfo.GetCultureInfo(this.culture)).ToString(System.Globalization.CultureInfo.InvariantCulture);
					}
					else
					{
						converted = double.Parse(converted, System.Globalization.CultureInfo.CurrentCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
					}
				}
				else
				{
					condition = !dataType.StartsWith("bool");
					if (!condition)
					{
						try
						{
							bool flag = QVi.z(value, false);
							converted = flag ? "true" : "false";
						}
						catch (System.Exception)
						{
							throw new Qkt("Error", "Failed parsing boolean value [" + value + "]");
						}
					}
				}
			}
			string result = converted;
			return result;
		}
	}
}
