/*
 * Splits a query into pages and writes one string id per page, built by BNS.b, to writer. The
 * nested Ot client posts SuiteQL text, and its OS handler turns each returned item into an OX row
 * of min, max, count and all fields as strings. q either writes one id for the whole query or
 * first fetches min, max and count of a key column. When count exceeds fetchSize, q fetches
 * per-range counts in union batches from L, packs the ranges into groups with d, and writes ids
 * for each group's pages. E builds the range-restricted or statistics selects, and K renders them
 * to text.
 */
using System;

namespace dno220A
{
	internal class BNy
	{
		public sealed class Ot : BMq
		{
			public Ot(UJv context, UHE request, ND settings)
			{
				this.context = context;
				this.request = request;
				this.settings = settings;
				this.s(context, true); // execute
			}

			protected override void vx(UJv context)
			{
			}

			public yXR<BNy.OX> L(string query, int limit)
			{
				// The query is posted as a KU body at /json/q. The URL offset is always 0, so only
				// limit bounds the rows returned.
				string postData = new KU("/json/q", query, BN.l, false).ToString();
				BNS.d(this.request, this.settings, postData); // buildHeader
				this.request.tg("url", BNS.X(this.settings.mc(Biy.dlk), limit, 0)); // path
				Bip parseContext = new Bip(); // JsonParseContext
				BNy.OS handler = new BNy.OS(); // ParseHandler
				this.X(parseContext, this.context, this.request, handler); // parse
				// The handler collects one OX per item passed to its gc during parsing.
				yXR<BNy.OX> rows = handler.b();
				return rows;
			}

			private readonly UJv context;

			private readonly UHE request;

			private readonly ND settings;
		}

		public sealed class OX
		{
			public long E()
			{
				long result = this.min;
				return result;
			}

			public long M()
			{
				long result = this.max;
				return result;
			}

			public int o()
			{
				int result = this.count;
				return result;
			}

			public UGq P()
			{
				UGq result = this.values;
				return result;
			}

			/// <summary>
			/// L creates ranges with count -1, and E reads only their min and max, so that count is
			/// not used there.
			/// </summary>
			public OX(long min, long max, int count) : this(min, max, count, new UGq())
			{
			}

			public OX(long min, long max, int count, UGq values)
			{
				this.min = min;
				this.max = max;
				this.count = count;
				this.values = values;
			}

			private readonly long min;

			private readonly long max;

			private readonly int count;

			private UGq values;
		}

		public sealed class OS : Gi
		{
			public yXR<BNy.OX> b()
			{
				yXR<BNy.OX> result = this.rows;
				return result;
			}

			public void gc(UHE item)
			{
				// count, min and max are read with 0 as the fallback. They match the aliases that
				// CreateAggregate gives the statistics columns.
				int count = ap.Iu(item.JD("count"), 0);
				long min = ap.IH(item.JD("min"), 0L);
				long max = ap.IH(item.JD("max"), 0L);
				UGq values = new UGq();
				string name;
				// Every field, including min, max and count, is also copied into values as a
				// string with "" as the fallback; T reads isactive from here.
				string[] names = item.Fn();
				int index = 0;
				while (true)
				{
					bool more = index < names.Length;
					if (!more)
					{
						break;
					}
					name = names[index];
					values.P((object)name, (object)ap.Ia(item.JD(name), ""));
					index++;
				}
				this.rows.Add(new BNy.OX(min, max, count, values));
			}

			private readonly yXR<BNy.OX> rows = new yXR<BNy.OX>();
		}

		public void E(bool enabled)
		{
			this.enabled = enabled;
		}

		public BNy(ND settings, yyC writer)
		{
			this.settings = settings;
			this.writer = writer;
			this.fetchSize = BNS.Q(settings); // getDefaultVariableFetchSize
			this.maxUnions = BNS.C(settings); // getMaxUnionStatementsPerRequest
		}

		public void q(yii query, BNy.Ot client, yRN keyColumn, int limit, int offset, int pageSize)
		{
			// singleQuery ends true when T says the feature is supported, when limit is under
			// 100000 with offset 0, when keyColumn is null, or when query.M().OR() has items. So
			// limit 500 with offset 0 always takes the single path.
			bool singleQuery = this.T(client);
			bool check = limit >= 100000 || offset != 0;
			string sql;
			yXR<yXR<BNy.OX>> groups;
			if (!check)
			{
				singleQuery = true;
			}
			check = singleQuery;
			if (!check)
			{
				singleQuery = keyColumn == null;
				check = singleQuery;
				if (!check)
				{
					singleQuery = query.M().OR().W() > 0;
				}
			}
			check = !singleQuery;
			if (!check)
			{
				// One id covering the whole query, with the flag true, is written, and no
				// statistics are fetched.
				sql = BNy.K(this.P((yii)query.pa(), null, keyColumn, false));
				this.writer.lu(BNS.b(sql, offset, true));
			}
			else
			{
				string statsSql = BNy.K(this.E((yii)query.pa(), (yXR<BNy.OX>)null, keyColumn, true, limit, offset));
				// In the rendered statistics select, the quoted lower-case key name is swapped for
				// the unquoted name. The select is then sent with limit 1, and its one row holds
				// min, max and count.
				check = !statsSql.Contains(keyColumn.X().ToLower());
				if (!check)
				{
					statsSql = ap.fO(statsSql, string.Concat("\"", keyColumn.X().ToLower(), "\""), keyColumn.X().ToLower()); // replace
				}
				BNy.OX stats = client.L(statsSql, 1).ek(0); // doSelect
				// At or below fetchSize rows, the overall statistics row forms the only group.
				check = stats.o() > this.fetchSize;
				yXR<BNy.OX> group;
				UGH<yiW> batchEnumerator;
				UGH<BNy.OX> rangeEnumerator;
				if (!check)
				{
					groups = new yXR<yXR<BNy.OX>>();
					group = new yXR<BNy.OX>();
					group.Add(stats);
					groups.Add(group);
				}
				else
				{
					// Each batch from L holds at most maxUnions selects, each returning one row,
					// so maxUnions is passed as the limit. All range rows are collected before d
					// packs them.
					yXR<yiW> batches = this.L(stats, query, keyColumn);
					yXR<BNy.OX> ranges = new yXR<BNy.OX>();
					batchEnumerator = batches.M();
					try
					{
						while (true)
						{
							check = !batchEnumerator.MoveNext();
							if (check)
							{
								break;
							}
							yiW batch = batchEnumerator.Current;
							rangeEnumerator = client.L(BNy.K(batch), this.maxUnions).M(); // doSelect
							try
							{
								while (true)
								{
									check = !rangeEnumerator.MoveNext();
									if (check)
									{
										break;
									}
									BNy.OX range = rangeEnumerator.Current;
									ranges.Add(range);
								}
							}
							finally
							{
								check = rangeEnumerator == null;
								if (!check)
								{
									((System.IDisposable)rangeEnumerator).Dispose();
								}
							}
						}
					}
					finally
					{
						check = batchEnumerator == null;
						if (!check)
						{
							((System.IDisposable)batchEnumerator).Dispose();
						}
					}
					groups = this.d(ranges);
				}
				UGH<yXR<BNy.OX>> groupEnumerator = groups.M();
				try
				{
					while (true)
					{
						check = !groupEnumerator.MoveNext();
						if (check)
						{
							break;
						}
						group = groupEnumerator.Current;
						// Each group gets its own select restricted to its key ranges, and its
						// page count comes from the summed counts of those ranges.
						sql = BNy.K(this.P((yii)query.pa(), group, keyColumn, false));
						int total = 0;
						rangeEnumerator = group.M();
						try
						{
							while (true)
							{
								check = !rangeEnumerator.MoveNext();
								if (check)
								{
									break;
								}
								BNy.OX range = rangeEnumerator.Current;
								total += range.o();
							}
						}
						finally
						{
							check = rangeEnumerator == null;
							if (!check)
							{
								((System.IDisposable)rangeEnumerator).Dispose();
							}
						}
						// A positive limit smaller than the summed count replaces it.
						check = limit <= 0 || !(limit < total);
						if (!check)
						{
							total = limit;
						}
						// Ids are written for offset, offset + pageSize and so on, while the
						// position does not exceed total. Total 250 with pageSize 100 and offset 0
						// gives 0, 100 and 200, and total 200 gives the same three.
						int position = offset;
						while (true)
						{
							check = position > total;
							if (check)
							{
								break;
							}
							this.writer.lu(BNS.b(sql, position, false)); // write
							position += pageSize;
						}
					}
				}
				finally
				{
					check = groupEnumerator == null;
					if (!check)
					{
						((System.IDisposable)groupEnumerator).Dispose();
					}
				}
			}
		}

		public bool T(BNy.Ot client)
		{
			bool supported = this.settings.xk("AccountSupportsSuiteAnalyticsConnect", false);
			bool autoDetect = this.settings.xk("__autoDetectSuiteAnalyticsConnectEnabled", true);
			// If the setting is true, or auto-detection is off, no lookup runs and the setting is
			// returned as it is.
			bool check = supported || !autoDetect;
			if (!check)
			{
				try
				{
					string sql = "SELECT CompanyFeatureSetup.isactive FROM CompanyFeatureSetup where id = 'SUITEANALYTICSCONNECT'";
					yXR<BNy.OX> rows = client.L(sql, 1); // doSelect
					// With no rows, the result stays false.
					check = rows.pu() <= 0;
					if (!check)
					{
						supported = ap.Ic((string)rows.ek(0).P().b("isactive"), false); // _get
					}
				}
				catch (To ex)
				{
					// A To failure is only logged, through BY() when it is non-null, and the
					// feature then counts as unsupported. Other exception types propagate.
					check = this.settings.BY() == null;
					if (!check)
					{
						this.settings.BY().xp(5, ex.o(), ex.E()); // warn
					}
				}
			}
			bool result = supported;
			return result;
		}

		public static yRN E(yii query, Hy columns, int limit, int offset)
		{
			string tableName = query.o().V();
			string columnName = null;
			yHR keyColumn = null;
			int index = 0;
			while (true)
			{
				bool more = index < columns.y();
				if (!more)
				{
					break;
				}
				yHR column = columns.s(index);
				// The key is the first column with ix() true whose r() matches the query's table
				// name under ap.IO. If none matches, the result is null, which makes q write a
				// single id.
				bool skip = !column.ix() || !ap.IO(column.r(), tableName);
				if (!skip)
				{
					columnName = column.y();
					keyColumn = column;
					break;
				}
				index++;
			}
			bool check = !(keyColumn == null);
			yRN result;
			if (!check)
			{
				result = null;
			}
			else
			{
				// With limit under 100000 and offset 0, the column is qualified by its table;
				// otherwise only its name is used.
				check = limit >= 100000 || offset != 0;
				if (!check)
				{
					result = new yol(new yNU((string)null, (string)null, keyColumn.r(), keyColumn.r()), keyColumn.y());
				}
				else
				{
					result = new yol(columnName);
				}
			}
			return result;
		}

		public yXR<yiW> L(BNy.OX stats, yii query, yRN keyColumn)
		{
			yXR<yiW> batches = new yXR<yiW>();
			// Cuts [min, max] into windows of fetchSize keys, each turned into a statistics select
			// restricted to that window. For example, min 1, max 250000 and fetchSize 100000 give
			// 1-100000, 100001-200000 and 200001-250000.
			long start = stats.E();
			int count = 0;
			yiZ union = null;
			while (true)
			{
				bool check = start > stats.M();
				if (check)
				{
					break;
				}
				long end = Math.Min(start + (long)this.fetchSize - 1L, stats.M());
				yXR<BNy.OX> ranges = new yXR<BNy.OX>();
				ranges.Add(new BNy.OX(start, end, -1));
				yiW select = this.P((yii)query.pa(), ranges, keyColumn, true);
				// Selects are chained into yiZ nodes. The first select fills the left side and the
				// second fills r(); each later one wraps the current node as the left side of a
				// new yiZ.
				check = !(union == null);
				if (!check)
				{
					union = new yiZ(select, new ylJ());
					union.j((yNZ)1);
				}
				else
				{
					check = !(union.r() == null);
					if (!check)
					{
						union.P(select);
					}
					else
					{
						union = new yiZ(union, new ylJ());
						union.j((yNZ)1);
						union.P(select);
					}
				}
				start = end + 1L;
				count++;
				// A batch closes after maxUnions selects or at the last window. A batch with one
				// select is added as union.T() instead of the yiZ, and then count and union reset.
				check = count != this.maxUnions && !(start > stats.M());
				if (!check)
				{
					check = !(union.r() == null);
					if (!check)
					{
						batches.Add(union.T());
					}
					else
					{
						batches.Add(union);
					}
					count = 0;
					union = null;
				}
			}
			return batches;
		}

		public yXR<yXR<BNy.OX>> d(yXR<BNy.OX> ranges)
		{
			yXR<yXR<BNy.OX>> groups = new yXR<yXR<BNy.OX>>();
			yXR<BNy.OX> group = new yXR<BNy.OX>();
			int total = 0;
			UGH<BNy.OX> enumerator = ranges.M();
			bool check;
			try
			{
				while (true)
				{
					check = !enumerator.MoveNext();
					if (check)
					{
						break;
					}
					BNy.OX range = enumerator.Current;
					check = range.o() == 0;
					if (!check)
					{
						check = total + range.o() > this.fetchSize;
						if (!check)
						{
							total += range.o();
							group.Add(range);
							continue;
						}
						groups.Add(group);
						group = new yXR<BNy.OX>();
						group.Add(range);
						total = range.o();
						continue;
					}
				}
			}
			finally
			{
				check = enumerator == null;
				if (!check)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			// The last open group is added only if it is non-empty.
			check = group.pu() <= 0;
			if (!check)
			{
				groups.Add(group);
			}
			yXR<yXR<BNy.OX>> result = groups;
			return result;
		}

		public yiW P(yii query, yXR<BNy.OX> ranges, yRN keyColumn, bool statsOnly)
		{
			// Passing -1 for limit and offset skips the ROWNUM wrapping in E.
			yiW result = this.E(query, ranges, keyColumn, statsOnly, -1, -1);
			return result;
		}

		public yiW E(yii query, yXR<BNy.OX> ranges, yRN keyColumn, bool statsOnly, int limit, int offset)
		{
			yiW select = (yiW)query.o().pa();
			bool check = !statsOnly;
			if (!check)
			{
				// With a positive limit, the select keeps only ROWNUM aliased RN and the key
				// column. It is wrapped in a select that compares RN with offset and with limit,
				// then wrapped once more, so the statistics cover only that row window.
				check = limit <= 0;
				if (!check)
				{
					select.Ok().Clear();
					select.Ok().Add(new yoy("RN", new yNN((yNC)0, "ROWNUM")));
					select.Ok().Add(keyColumn);
					yii inner = yii.j("select * from dummy");
					inner.o().eF(new yNU(select, (string)null, (string)null));
					yol rowNumber = new yol("RN");
					yRv lowerBound = new yRv((yRi)rowNumber, (ylK)2, (yRi)new yoH(offset.ToString()));
					yRv upperBound = new yRv((yRi)rowNumber, (ylK)4, (yRi)new yoH(limit.ToString()));
					inner.M().eH(new yRp(lowerBound, (yov)1, upperBound));
					select = inner.M();
					yii outer = yii.j("select * from dummy");
					outer.o().eF(new yNU(select, (string)null));
					select = outer.M();
				}
				// Every column is replaced with min, max and count of the key, and Oc() is
				// cleared. The reply is then one row whose fields match what OS.gc reads.
				select.Ok().Clear();
				select.Ok().Add(this.CreateAggregate("min", keyColumn));
				select.Ok().Add(this.CreateAggregate("max", keyColumn));
				select.Ok().Add(this.CreateAggregate("count", keyColumn));
				select.Oc().Clear();
			}
			check = ranges == null;
			if (!check)
			{
				yRp condition = null;
				UGH<BNy.OX> enumerator = ranges.M();
				try
				{
					while (true)
					{
						check = !enumerator.MoveNext();
						if (check)
						{
							break;
						}
						BNy.OX range = enumerator.Current;
						check = range == null;
						if (!check)
						{
							// Each non-null range becomes two comparisons of the key, one with its
							// min and one with its max, joined by yov 1. Successive ranges are
							// chained with yov 2 before eJ attaches the whole condition.
							yRv lowerBound = new yRv((yRi)keyColumn, (ylK)2, (yRi)new yNN((yNC)4, range.E().ToString()));
							yRv upperBound = new yRv((yRi)keyColumn, (ylK)4, (yRi)new yNN((yNC)4, range.M().ToString()));
							yRp between = new yRp(lowerBound, (yov)1, upperBound);
							check = !(condition == null);
							if (!check)
							{
								condition = between;
							}
							else
							{
								condition = new yRp(condition, (yov)2, between);
							}
						}
					}
				}
				finally
				{
					check = enumerator == null;
					if (!check)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
				select.eJ(condition);
			}
			yiW result = select;
			return result;
		}

		public static string K(yRU statement)
		{
			try
			{
				ylJ formatter = new ylJ();
				// Identifiers are rendered in double quotes and parameters as @ followed by the
				// name.
				ylH dialect = new ylH("\"{0}\"", "@{0}", false, false, false, false, false);
				dialect.f(true);
				formatter.X(dialect);
				yRT writer = yRT.b((RM)formatter);
				return writer.bq(statement);
			}
			catch (System.Exception ex)
			{
				// Any rendering failure is rethrown as a To with code "500" and the text from
				// ap.bd.
				throw new To("500", ap.bd(ex));
			}
		}

		private yoX CreateAggregate(string name, yRN column)
		{
			// The alias equals the function name, so the result fields are named min, max and
			// count.
			yoX result = this.CreateFunction(name, name, column);
			return result;
		}

		private yoX CreateFunction(string name, string alias, yRN column)
		{
			yRM<yRi> arguments = new yRM<yRi>();
			arguments.Add(column);
			yoX result = new yoX(name, alias, arguments);
			return result;
		}

		private readonly ND settings;

		private readonly yyC writer;

		/// <summary>
		/// Taken from _countlimit via BNS.Q. It bounds both the key window width in L and the
		/// summed count per group in d.
		/// </summary>
		private readonly int fetchSize;

		/// <summary>
		/// The most selects one union batch holds, and also the limit sent with that batch.
		/// </summary>
		private readonly int maxUnions;

		private bool enabled;
	}

}
