/*
 * Runs a paged table read and turns each row it gets back into a result row. aY checks two things:
 * that no "tabkey" state is stored and that the predicate has no ReplicateDateTimeColumn
 * comparison. If either fails, the query goes to iUF; otherwise l handles it. l reads the
 * connection settings and resolves the pagination scheme. It then picks the key and result columns
 * and fills ebm with the row window, ordering, column list and filter before calling wS with this
 * instance. CI handles rows one at a time: the first row maps result positions, FormatRow
 * normalizes each row, and the row that ends a page carries a continuation token. CI reads fields
 * that l sets, so l must run first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using rys250J;
namespace rys250J
{
	internal class iUV : iSU, AY, QiX
	{
		private string langCodeFormat = "SAP";
		/// <summary>
		/// One-based count of rows seen by CI. The value 1 triggers column mapping, and reaching
		/// rowCount marks the last row of the page.
		/// </summary>
		private int rowNumber = 1;
		private bool countOnly = false;
		private bool ignoreInvalidDates = false;
		private string trimStrings = "TrimAll";
		private bool hasFilter = false;
		private Qdm tableColumns = null;
		/// <summary>
		/// Selected result columns. MapColumns fills each entry's position n and drops entries that
		/// are absent from the result.
		/// </summary>
		private iVQ<icQ> columnInfos = new iVQ<icQ>();
		private QiL<string> countColumns = new QiL<string>();
		private bool whitespaceToNull = false;
		/// <summary>
		/// Key columns, meaning those whose Tj() is true. They are gathered only for schemes iSU.Y
		/// and iSU.q, and they feed ordering and key-filter tokens.
		/// </summary>
		private Qdm keyColumns = new Qdm();
		private string paginationScheme = iSU.q;
		private int rowIndex = 0;
		private int rowCount = 0;
		/// <summary>
		/// Set by GetRowCount when the page reaches the maxRows limit, so that CI emits no
		/// continuation token.
		/// </summary>
		private bool lastPage = false;
		public string xn() {
			string result = "";
			return result;
		}
		public void aY(iej eje)
		{
			QZU query = (QZU)eje.Ro("query");
			QiU stateStore = (QiU)eje.Ro("statestore");
			// True only when no "tabkey" state exists and h finds no ReplicateDateTimeColumn
			// comparison in the query's predicate.
			bool flag = stateStore.Cv("tabkey") == null && !this.h(query.b().BH());
			if (!flag) {
				new iUF().T(eje, false);
			} else {
				this.l(eje, null);
			}
		}
		protected internal bool h(QUd pred)
		{
			bool result = false;
			bool flag = !(pred is Qcr);
			if (flag) {
				flag = !(pred is Qce);
				if (!flag) {
					Qce comparison = (Qce)pred;
					// Matches a column reference named ReplicateDateTimeColumn compared with an
					// rQB, with the operands in either order.
					flag = (!(comparison.r() is Qcn) || !(comparison.V() is rQB) || !tQ.Eo(((Qcn)comparison.r()).r(), "ReplicateDateTimeColumn")) && (!(comparison.V() is Qcn) || !(comparison.r() is rQB) || !tQ.Eo(((Qcn)comparison.V()).r(), "ReplicateDateTimeColumn"));
					if (!flag) {
						result = true;
					}
				}
			} else {
				Qcr combined = (Qcr)pred;
				// Only combinations with operator QZh.Gol are searched. Any other combination
				// gives false, as does any predicate that is neither a combination nor a
				// comparison.
				flag = !(combined.P() == QZh.Gol);
				if (!flag) {
					// The right side is checked only when the left side found nothing.
					result = this.h(combined.U());
					flag = result;
					if (!flag) {
						result = this.h(combined.T());
					}
				}
			}
			return result;
		}
		public void l(iej eje, string filter)
		{
			this.i(eje);
			QZU query = (QZU)eje.Ro("query");
			string tableName = query.r().q();
			this.tableColumns = iSU.c(eje, tableName);
			this.hasFilter = !tQ.nd(filter);
			bool flag;
			// A filtered read starts from row 0 with count 0. It gathers no key columns, so
			// paginationScheme keeps its current value.
			if (this.hasFilter) {
				this.rowIndex = 0;
				this.rowCount = 0;
			} else {
				string scheme = this.R.tL("PaginationScheme");
				flag = tQ.Eo(scheme, iSU.Y) || tQ.Eo(scheme, iSU.q);
				if (flag) {
					for (int i = 0; i < this.tableColumns.e(); i++) {
						riB column = this.tableColumns.P(i);
						flag = column.Tj();
						if (flag) {
							this.keyColumns.l(column);
						}
					}
				}
				// The third argument, keyColumns.c(), can force the fallback from iSU.Y to iSU.q.
				this.paginationScheme = this.ResolvePaginationScheme(scheme, tableName, this.keyColumns.c());
				int maxRows = query.b().q();
				int offset = query.b().G();
				string pageToken = eje.RC("rows@next");
				// Example: offset 10 and token "100" under a scheme other than "Key" give RowIndex
				// 110.
				this.rowIndex = this.GetRowIndex(offset, pageToken, this.paginationScheme);
				this.rowCount = this.GetRowCount(maxRows, pageToken, this.paginationScheme);
			}
			this.ebm.vB("RowIndex", tQ.nF(this.rowIndex));
			this.ebm.vB("RowCount", tQ.nF(this.rowCount));
			this.countColumns = new QiL<string>();
			flag = query.r() != null;
			if (flag) {
				this.countColumns = LX.i("count", query.r());
			}
			rek tableInfo = LX.Da(eje, tableName, true);
			// The table's internal name, when present, sets both "domain" and "table". Otherwise
			// the request's "table" value sets only "domain", and failing that the query's table
			// name sets "table".
			flag = tQ.nd(tableInfo.gE("other:internaltablename"));
			if (!flag) {
				this.ebm.vB("domain", tableInfo.gE("other:internaltablename"));
				this.ebm.vB("table", tableInfo.gE("other:internaltablename"));
			} else {
				flag = tQ.nd(eje.RC("table"));
				if (!flag) {
					this.ebm.vB("domain", eje.RC("table"));
				} else {
					this.ebm.vB("table", tableName);
				}
			}
			this.trimStrings = this.R.tL("TrimStrings");
			this.ignoreInvalidDates = this.R.uD("IgnoreInvalidDates", false);
			this.whitespaceToNull = tQ.ES(this.R.tL("WhitespaceToNull"), false);
			flag = tQ.nd(this.R.tL("LangCodeFormat"));
			if (!flag) {
				this.langCodeFormat = this.R.tL("LangCodeFormat");
				// Normalized for the comparisons in FormatRow; for example, "iso 639-1" becomes
				// "ISO639-1".
				this.langCodeFormat = this.langCodeFormat.ToUpper().Replace(" ", "");
			}
			ich objoptsOption = new ich();
			flag = tQ.nd(this.R.tL("ReadTableFunction"));
			if (!flag) {
				objoptsOption.T(this.R.tL("ReadTableFunction"));
			}
			objoptsOption.l(tQ.Eo(this.A, "Null"));
			objoptsOption.s(this.tableColumns);
			objoptsOption.h(this.keyColumns);
			// True unless USE_ET_DATA_4_RETURN is set to true.
			bool flag2 = !tQ.ES(this.ebm.pf("USE_ET_DATA_4_RETURN"), false);
			objoptsOption.V(query.b(), flag2, this.R.uD("SupportServerSideCount", false));
			// For a count-only read, RowCount is reset to "-1" and CI later aggregates counts
			// instead of formatting rows.
			flag = !tQ.Eo(objoptsOption.k(), "CountOnly");
			if (!flag) {
				this.ebm.vB("RowCount", "-1");
				this.countOnly = true;
			}
			flag = !tQ.Eo(this.paginationScheme, iSU.Y);
			if (!flag) {
				flag = !tQ.ES(this.ebm.pf("SUPPORT_GET_SORTED"), false);
				if (!flag) {
					this.ebm.vB("GET_SORTED", "true");
				} else {
					flag = !tQ.ES(this.ebm.pf("SupportOrderBy"), false);
					if (!flag) {
						string value = this.BuildOrderBy(query.b().Cw(), this.keyColumns);
						this.ebm.vB("OrderBy", value);
					} else {
						// Paging by key needs rows in key order. Without either capability it
						// cannot be honored, so the query fails.
						throw eo.A(new riW("Please use the function RFC_READ_TABLE with the parameter 'GET_SORTED' or the Z_CUSTOM_READ_TABLE with the parameter 'ORDER_BY' when the paginationScheme = 'key'."));
					}
				}
			} else {
				flag = !tQ.Eo(this.paginationScheme, iSU.q);
				if (!flag) {
					// P(tableName) decides whether sorting is requested. When it is false, the
					// request gets either GET_SORTED "false" or no ordering at all.
					bool flag3 = this.P(tableName);
					flag = !tQ.ES(this.ebm.pf("SUPPORT_GET_SORTED"), false);
					if (!flag) {
						flag = !flag3;
						if (!flag) {
							this.ebm.vB("GET_SORTED", "true");
						} else {
							this.ebm.vB("GET_SORTED", "false");
						}
					} else {
						flag = !tQ.ES(this.ebm.pf("SupportOrderBy"), false) || !flag3;
						if (!flag) {
							string value2 = this.BuildOrderBy(query.b().Cw(), this.keyColumns);
							this.ebm.vB("OrderBy", value2);
						}
					}
				} else {
					// For other schemes, only the requested orderings are sent, separated by
					// commas, with no key columns added.
					flag = !tQ.ES(this.ebm.pf("SupportOrderBy"), false);
					if (!flag) {
						QUk<QZL> oobAttrs = query.b().Cw();
						iVA orderBy = new iVA();
						for (int i = 0; i < oobAttrs.s(); i++) {
							QZL attr = oobAttrs.V(i);
							orderBy.pI(attr.T());
							flag = attr.N() == QUi.Ascending;
							if (flag) {
								orderBy.pI(" ASCENDING ");
							} else {
								flag = attr.N() == QUi.Descending;
								if (flag) {
									orderBy.pI(" DESCENDING ");
								}
							}
							flag = i < oobAttrs.s() - 1;
							if (flag) {
								orderBy.pI(", ");
							}
						}
						this.ebm.vB("OrderBy", orderBy.ToString());
					}
				}
			}
			string cols = objoptsOption.O();
			QiL<string> qiL = objoptsOption.c();
			Qdm qdm = objoptsOption.M();
			for (int i = 0; i < this.tableColumns.e(); i++) {
				riB column = this.tableColumns.P(i);
				flag = "ReplicateDateTimeColumn".Equals(column.A());
				if (!flag) {
					string columninfo = this.tableColumns.EB(i, "other");
					// A comma after the first character of a column's "other" info marks an older
					// schema format, which is rejected; current schemas use other:* attributes.
					flag = tQ.nd(columninfo) || !(columninfo.IndexOf(',') > 0);
					if (!flag) {
						throw new Fe("The table schema for " + query.r().q() + " is no longer supported. Please run the CreateTableSchema stored procedure again to generate a new one.");
					}
					// Only columns listed by objoptsOption.c() become result columns. Their
					// internal name falls back to the schema name when empty.
					flag = qiL.Contains(iSU.k(column));
					if (flag) {
						icQ columnInfo = new icQ();
						columnInfo.S = column.A().ToUpper();
						columnInfo.H = column.gE("other:internalname");
						flag = !tQ.nd(columnInfo.H);
						if (!flag) {
							columnInfo.H = column.A();
						}
						columnInfo.f = column.G();
						columnInfo.c = column.gE("other:datatype").ToUpper();
						columnInfo.k = column.gE("other:initialvalue");
						columnInfo.D = column.l();
						// T marks columns named in objoptsOption.M(); MapColumns removes their
						// name from the row's column map.
						flag = qdm.b(column.A());
						if (flag) {
							columnInfo.T = true;
						}
						this.columnInfos.Add(columnInfo);
					}
				}
			}
			this.ebm.vB("Cols", cols);
			string text = objoptsOption.T();
			// A caller's filter is ANDed onto the option filter, while an unfiltered key-paged
			// read may instead add the filter carried in the page token.
			flag = !this.hasFilter;
			if (!flag) {
				flag = tQ.nd(text);
				if (flag) {
					text = filter;
				} else {
					text = text + " AND " + filter;
				}
			} else {
				flag = tQ.Eo(this.paginationScheme, "key");
				if (flag) {
					string keyToken = eje.RC("rows@next");
					int commaIndex = keyToken == null ? -1 : keyToken.IndexOf(',');
					// The token is split at the first comma only, because the filter part can hold
					// commas inside quoted values. Example: "5000, ( ID > '7' ) " splits into
					// "5000" and " ( ID > '7' ) ".
					string[] array = commaIndex < 0 ? null : new string[] { keyToken.Substring(0, commaIndex), keyToken.Substring(commaIndex + 1) };
					// The token's filter is used only if it has exactly the shape BuildKeyFilter
					// produces over the key columns' internal names; otherwise it is ignored.
					flag = array == null || array.Length != 2 || tQ.nd(array[1]) || !this.IsKeyFilter(array[1], this.columnInfos, this.keyColumns);
					if (!flag) {
						flag = tQ.nd(text);
						if (flag) {
							text = array[1];
						} else {
							text = text + " AND " + array[1];
						}
					}
				}
			}
			this.ebm.vB("Query", text);
			flag = tQ.nd(text);
			if (!flag) {
				this.R.wp().nn(2, VF.TI, "Querying SAP with filter: " + text, new object[0]);
			}
			this.ebm.vB("ConnectionGuid", this.R.en());
			this.ebm.vB("QueryGuid", (string)eje.Ro("queryid") ?? "");
			// This choice between iSF and iSd matches CI's choice between formatting rows and
			// aggregating counts.
			flag = !this.countOnly;
			if (flag) {
				this.ebm.vB("PushType", "Event");
				((ieg)eje).wS(new iSF(), this.ebm, this);
			} else {
				((ieg)eje).wS(new iSd(), this.ebm, this);
			}
		}
		/// <summary>
		/// Computes the number of rows to fetch for this page from the PageSize setting and the
		/// rows still allowed by maxRows.
		/// </summary>
		private int GetRowCount(int maxRows, string pageToken, string scheme)
		{
			bool flag = !tQ.Eo(scheme, "MaxRows");
			int result;
			if (!flag) {
				result = Math.Max(maxRows, 0);
			} else {
				int num = this.GetPageOffset(pageToken, scheme);
				bool flag2 = tQ.Eo(this.R.tL("ConnectionType"), "SOAP");
				int defaultValue = flag2 ? 5000 : 50000;
				int num2 = this.R.uu("PageSize", defaultValue);
				// A PageSize of zero or less means one page of maxRows rows. SOAP connections are
				// capped at 5000 rows per page.
				flag = num2 <= 0;
				if (flag) {
					num2 = Math.Max(maxRows, 0);
				} else {
					flag = flag2 && num2 > 5000;
					if (flag) {
						num2 = 5000;
					}
				}
				// -1 means no limit. Example: maxRows 12000, token "10000", page size 5000: 5000
				// exceeds the remaining 2000, so lastPage is set and 2000 is returned.
				flag = maxRows == -1;
				if (flag) {
					result = num2;
				} else {
					flag = num2 > maxRows - num;
					if (flag) {
						this.lastPage = true;
						result = maxRows - num;
					} else {
						result = num2;
					}
				}
			}
			return result;
		}
		private int GetRowIndex(int offset, string pageToken, string scheme)
		{
			// With no token, a negative offset clamps to 0. Under "Key" the position is carried by
			// the token's filter instead, so the index is 0.
			bool flag = !tQ.nd(pageToken);
			int result;
			if (!flag) {
				result = Math.Max(offset, 0);
			} else {
				flag = tQ.Eo(scheme, "Key");
				if (flag) {
					result = 0;
				} else {
					int num = tQ.Ev(pageToken, 0);
					result = ((offset > 0) ? (num + offset) : num);
				}
			}
			return result;
		}
		private int GetPageOffset(string pageToken, string scheme)
		{
			int result;
			// Returns the number of rows already read before this page: 0 with no token or under
			// "MaxRows", the part before the first comma under "Key", otherwise the whole token.
			bool flag = !tQ.nd(pageToken);
			if (!flag) {
				result = 0;
			} else {
				int num = -1;
				flag = tQ.Eo(scheme, "MaxRows");
				if (flag) {
					num = 0;
				} else {
					flag = tQ.Eo(scheme, "Key");
					if (flag) {
						string[] array = tQ.bd(pageToken, ",");
						num = tQ.Ev(array[0], 0);
					} else {
						num = tQ.Ev(pageToken, 0);
					}
				}
				result = num;
			}
			return result;
		}
		/// <summary>
		/// Builds a condition for rows that come after the given row in key order, comparing the
		/// key values lexicographically. With keys A, B and values 1, x, the result is " ( A &gt;
		/// '1' )  OR  ( A = '1' AND B &gt; 'x' ) ".
		/// </summary>
		private string BuildKeyFilter(iXU row, iVQ<icQ> infos, Qdm keys)
		{
			iVA filter = new iVA();
			iVB values = (iVB)row.oS();
			int num = keys.e();
			for (int i = 0; i <= num - 1; i++) {
				iVA group = new iVA();
				group.pI(" ( ");
				for (int j = 0; j <= i; j++) {
					riB key = keys.P(j);
					foreach (icQ current in infos)
					{
						bool flag = tQ.Eo(current.S, key.A());
						if (flag) {
							// The value is read from the row at the position MapColumns recorded.
							// Single quotes are doubled so the value stays inside its quotes.
							string text = (string)values.d(current.n);
							text = tQ.eI(text, "'", "''");
							// Earlier keys are pinned with equality, and only the group's last key
							// uses ">".
							flag = j < i;
							if (flag) {
								group.pI(current.H).pI(" = '").pI(text).pI("' AND ");
							} else {
								group.pI(current.H).pI(" > '").pI(text).pI("'");
							}
							break;
						}
					}
				}
				group.pI(" ) ");
				bool flag2 = i > 0;
				if (flag2) {
					filter.pI(" OR ");
				}
				filter.pI(group);
			}
			string result = filter.ToString();
			return result;
		}
		/// <summary>
		/// Accepts only filters built from the key columns' internal names in the layout
		/// BuildKeyFilter writes. If no key name resolves, it returns false.
		/// </summary>
		private bool IsKeyFilter(string filter, iVQ<icQ> infos, Qdm keys)
		{
			List<string> names = new List<string>();
			for (int j = 0; j < keys.e(); j++) {
				riB key = keys.P(j);
				foreach (icQ current in infos)
				{
					if (tQ.Eo(current.S, key.A())) {
						if (current.H != null) {
							names.Add(Regex.Escape(current.H));
						}
						break;
					}
				}
			}
			if (names.Count == 0) {
				return false;
			}
			string name = "(?:" + string.Join("|", names) + ")";
			string value = "'(?:[^']|'')*'";
			// Each group has zero or more "name = 'value' AND" terms and an optional "name >
			// 'value'", with quoted values allowing doubled quotes. Groups are joined by " OR ",
			// and the whole string must match.
			string group = " \\( (?:" + name + " = " + value + " AND )*(?:" + name + " > " + value + ")? \\) ";
			string pattern = "^" + group + "(?: OR " + group + ")*$";
			return Regex.IsMatch(filter, pattern);
		}
		/// <summary>
		/// Example: ordering NAME descending with key ID gives "NAME DESCENDING , ID ASCENDING ".
		/// </summary>
		private string BuildOrderBy(QUk<QZL> orderings, Qdm keys)
		{
			iVA orderBy = new iVA();
			bool flag;
			QUL<QZL> enumerator = orderings.U();
			try {
				while (enumerator.MoveNext())
				{
					QZL current = enumerator.Current;
					orderBy.pI(current.T());
					flag = current.N() == QUi.Ascending;
					if (flag) {
						orderBy.pI(" ASCENDING ");
					} else {
						flag = current.N() == QUi.Descending;
						if (flag) {
							orderBy.pI(" DESCENDING ");
						}
					}
					// Each requested ordering is followed by ", ", so the key columns that follow
					// join the list correctly; if there are no key columns the trailing separator
					// is removed at the end.
					orderBy.pI(", ");
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			// Key columns are appended in ascending order after the requested orderings, so rows
			// that tie on those still come back in a fixed key order.
			for (int i = 0; i < keys.e(); i++) {
				string text = iSU.k(keys.P(i));
				orderBy.pI(text);
				orderBy.pI(" ASCENDING ");
				flag = i < keys.e() - 1;
				if (flag) {
					orderBy.pI(", ");
				}
			}
			string result = orderBy.ToString();
			if (keys.e() == 0 && result.EndsWith(", ")) {
				result = result.Substring(0, result.Length - 2);
			}
			return result;
		}
		/// <summary>
		/// Takes the column map from the first row and links each column info to its position,
		/// under the lowercase internal name. When the schema name differs, the map also gets that
		/// name, unless the column is marked T.
		/// </summary>
		private static void MapColumns(iXU currentRow, iXU target, iVQ<icQ> infos)
		{
			iVd columnMap = (iVd)currentRow.oY();
			for (int i = 0; i < infos.T(); i++) {
				icQ columnInfo = infos.X(i);
				bool flag = tQ.Eo(columnInfo.H, columnInfo.S);
				string key = columnInfo.H.ToLower();
				bool flag2 = columnMap.ContainsKey(key);
				if (flag2) {
					columnInfo.n = (int)columnMap.e(key);
					flag2 = columnInfo.T;
					if (flag2) {
						columnMap.Remove(key);
					} else {
						flag2 = flag;
						if (!flag2) {
							columnMap.c(columnInfo.S.ToLower(), columnInfo.n);
						}
					}
				} else {
					// Drops infos whose column is absent from the result. Decrementing i keeps the
					// next entry from being skipped.
					infos.V(i);
					i--;
				}
			}
			// The continuation token goes one past the row's existing values, which is where
			// FormatRow appends it.
			columnMap.c("rows@next", currentRow.oS().Count);
			target.pE(true);
			target.pK(columnMap);
		}
		private iVB FormatRow(iXU row, iVQ<icQ> colInfos, string nextToken, iXU target)
		{
			iVB values = (iVB)row.oS();
			// A result with one column gets a fresh map: the column at 0 and "rows@next" at 1.
			bool flag = colInfos.T() == 1 && target.oY().Count != 2;
			if (flag) {
				icQ columnInfo = colInfos.h(0);
				iVd columnMap = new iVd();
				columnMap.c(columnInfo.S.ToLower(), 0);
				columnMap.c("rows@next", 1);
				target.pK(columnMap);
			}
			for (int i = 0; i < colInfos.T(); i++) {
				icQ columnInfo = colInfos.h(i);
				string text = (string)values.d(columnInfo.n);
				flag = text == null;
				if (flag) {
					text = "";
				}
				// When the null mode is "Null", a value equal to the column's initial value
				// becomes null. The comparison uses the untrimmed value if the initial value
				// contains a space, and the trimmed value otherwise.
				flag = columnInfo.k != null && tQ.Eo(this.A, "Null");
				if (flag) {
					flag = columnInfo.k.IndexOf(' ') > -1;
					if (flag) {
						flag = columnInfo.k.Equals(text);
						if (flag) {
							values.T(null, columnInfo.n);
							continue;
						}
					} else {
						flag = columnInfo.k.Equals(text.Trim());
						if (flag) {
							values.T(null, columnInfo.n);
							continue;
						}
					}
				}
				// The raw text is kept so that the TrimStrings modes can trim one side only or not
				// at all.
				string text2 = text;
				text = text.Trim();
				flag = this.whitespaceToNull && tQ.nd(text);
				if (flag) {
					values.T(null, columnInfo.n);
				} else {
					flag = columnInfo.f == 16;
					if (flag) {
						flag = tQ.Eo(this.trimStrings, "TrimLeft");
						if (flag) {
							text = tQ.Yw(text2);
						} else {
							flag = tQ.Eo(this.trimStrings, "TrimRight");
							if (flag) {
								text = tQ.YB(text2);
							} else {
								// Values other than the listed modes keep the fully trimmed text.
								flag = !(tQ.Eo(this.trimStrings, "TrimAll") || tQ.Eo(this.trimStrings, "true"));
								if (flag) {
									flag = tQ.Eo(this.trimStrings, "None") || tQ.Eo(this.trimStrings, "false");
									if (flag) {
										text = text2;
									}
								}
							}
						}
						flag = columnInfo.c.Equals("LANG");
						if (flag) {
							flag = this.langCodeFormat.Equals("ISO639") || this.langCodeFormat.Equals("ISO639-1");
							if (flag) {
								// A one-character language code is looked up in iSU.p and replaced
								// by the entry at the same index in iSU.n; unmatched codes stay as
								// they are.
								flag = !tQ.nd(text) && text.Length == 1;
								if (flag) {
									char c = text[0];
									for (int j = 0; j < iSU.p.Length; j++) {
										flag = iSU.p[j] == c;
										if (flag) {
											text = iSU.n[j];
											break;
										}
									}
								}
							}
						}
					} else {
						flag = columnInfo.f == 8;
						if (flag) {
							text = iSU.h(text);
						} else {
							flag = (columnInfo.f == 7 || columnInfo.f == 11);
							if (flag) {
								text = iSU.h(text);
								flag = (ebp.I != null && ebp.C != null);
								if (flag) {
									text = iSU.T(text, columnInfo.D, ebp.I, ebp.C);
								}
							} else {
								flag = iSU.X(text);
								if (flag) {
									// Values that iSU.X accepts are converted through k or iSU.T.
									// A null result is stored as null.
									flag = (columnInfo.f == 5 && text.Length >= 8);
									if (flag) {
										text = this.k(text, 0, 0);
										flag = (text == null);
										if (flag) {
											values.T(text, columnInfo.n);
											continue;
										}
									} else {
										flag = (columnInfo.f == 17 && text.Length >= 6);
										if (flag) {
											text = iSU.T(text);
											flag = (text == null);
											if (flag) {
												values.T(null, columnInfo.n);
												continue;
											}
										} else {
											// Four- or five-character values are left-padded with
											// zeros to six characters; for example, "1230" becomes
											// "001230".
											flag = (columnInfo.f == 17 && text.Length >= 4);
											if (flag) {
												flag = (text.Length == 5);
												if (flag) {
													text = iSU.T("0" + text);
												} else {
													text = iSU.T("00" + text);
												}
												flag = (text == null);
												if (flag) {
													values.T(null, columnInfo.n);
													continue;
												}
											} else {
												// When ignoreInvalidDates is set, type 5 and 17
												// values that cannot be converted become null
												// instead of staying as text.
												flag = ((columnInfo.f == 5 || columnInfo.f == 17) && this.ignoreInvalidDates);
												if (flag) {
													values.T(null, columnInfo.n);
													continue;
												}
											}
										}
									}
								} else {
									flag = ((columnInfo.f == 5 || columnInfo.f == 17) && this.ignoreInvalidDates);
									if (flag) {
										values.T(null, columnInfo.n);
										continue;
									}
								}
							}
						}
					}
					// In "Null" mode, an empty result is stored as null.
					flag = (tQ.nd(text) && tQ.Eo(this.A, "Null"));
					if (flag) {
						values.T(null, columnInfo.n);
					} else {
						values.T(text, columnInfo.n);
					}
				}
			}
			// Appended last, matching the "rows@next" position set in MapColumns.
			values.Add(nextToken);
			return values;
		}
		private string ResolvePaginationScheme(string scheme, string tableName, bool skipKeyPagination)
		{
			string result = scheme;
			// Key pagination falls back to iSU.q, with a warning, when skipKeyPagination is true
			// or P(tableName) is false.
			bool flag = !tQ.Eo(scheme, iSU.Y);
			if (!flag) {
				flag = (!skipKeyPagination && this.P(tableName));
				if (!flag) {
					result = iSU.q;
					this.R.wp().nn(1, VF.TI, "Warning : the table '{0}' does not support the ORDER BY clause or has no primary key. We would use the default pagination scheme instead of key pagination scheme", new object[] { tableName });
				}
			}
			return result;
		}
		public void CI(iXU row)
		{
			bool flag = !this.countOnly;
			if (!flag) {
				LX.Dv(this.countColumns, row.pf("Count"), this.S.ov());
				this.S.oC();
			} else {
				// Only the first row builds the column map, which every later row reuses.
				flag = this.rowNumber == 1;
				if (flag) {
					iUV.MapColumns(row, this.S.ov(), this.columnInfos);
				}
				string nextToken = null;
				flag = this.hasFilter;
				if (flag) {
					// A filtered read sets a fixed token on every row instead of a paging
					// position.
					nextToken = "DummyToken";
				} else {
					// Only the page's last row carries a token, and only if more rows remain.
					// Example: previous token "5000" and rowCount 5000 give "10000" on row 5000;
					// under "key" a key filter for that row follows a comma.
					flag = (this.rowNumber == this.rowCount && !this.lastPage);
					if (flag) {
						iVA token = new iVA();
						token.pI((object)(this.GetPageOffset(this.S.RC("rows@next"), this.paginationScheme) + this.rowNumber));
						flag = tQ.Eo(this.paginationScheme, "key");
						if (flag) {
							token.pI(",").pI(this.BuildKeyFilter(row, this.columnInfos, this.keyColumns));
						}
						nextToken = token.ToString();
					}
				}
				this.S.ov().px(this.FormatRow(row, this.columnInfos, nextToken, this.S.ov()));
				this.rowNumber++;
				this.S.oC();
			}
		}
	}
}
