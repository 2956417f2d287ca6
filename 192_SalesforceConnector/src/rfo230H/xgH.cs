/*
 * Runs one query request and passes each returned row on. Pc picks one of three paths: a dispatch
 * through context.Hy, a resume through dig, or a reader run through M with this object as the row
 * handler. The reader comes from CreatePassthroughReader, which parses the caller's own SOQL, or
 * from CreateQueryReader, which writes the query text and options into dic entries and picks a
 * bulk reader (xVy, xVt) or a page reader (xVs, xVA). CreateQueryReader also sets isJoin,
 * eventTable, phantomTable and possibly rowBatcher, which gJ reads later, so it must run before
 * rows arrive. Error messages that CheckRequiredFilters recognizes are rethrown as ADQ listing the
 * required filter columns.
 */
using System;

namespace rfo230H {
	internal class xgH : xWV, VI, IIH {
		public string gy() {
			string b = "";
			return b;
		}

		/// <summary>
		/// Tries the paths in order. The xft.L branch hands off to context.Hy and returns. A
		/// non-null dig resumes by offset or through t(). Otherwise a reader is built and run
		/// through M.
		/// </summary>
		public void Pc(AVM context) {
			QT(context);
			ARZ objectInfo;
			int offset;
			Pg statement;
			bool isPassthroughStatement, usePassthrough;
			InJ tableRef;
			VI reader;
			string message;
			// When xft.L and xft.j both hold, context.Hy gets an xfR or an xWZ handler depending
			// on xft.u, and nothing below runs.
			if (xft.L((ft)dif)) {
				objectInfo = gI.W(context, die.q().W(), true);
				if (xft.j(objectInfo)) {
					if (xft.u(objectInfo) == xfu.L) {
						context.Hy(new xfR(), dic);
					} else {
						context.Hy(new xWZ(), dic);
					}

					return;
				}
			}

			// nextPageToken is read before any reader is built because both reader factories use
			// it to tell a first page from a continuation.
			nextPageToken = r.yE("rows@next");
			x();
			if (dig != null) {
				if (dig.iv()) {
					// On this path the token is treated as a numeric offset, with 0 as the second
					// argument to Ec.Ik.
					offset = Ec.Ik(nextPageToken, 0);
					GE(offset);
				} else {
					this.t();
				}
			} else {
				statement = (Pg)context.wA("statement");
				isPassthroughStatement = statement.fi();
				// Either condition is enough for passthrough: the dif.AH("") setting passing
				// Ec.Ib, or the parsed statement reporting fi().
				usePassthrough = Ec.Ib(dif.AH(""), false) || isPassthroughStatement;
				// With ExposeNonQueryable on and no passthrough, a main table whose object info
				// fails the queryable check throws os here, before any reader is built.
				if (((ft)dif).sv("ExposeNonQueryable", false) && !usePassthrough) {
					if (die == null) {
						die = (Ifs)context.wA("query");
					}

					tableRef = die.Y();
					if (tableRef != null && !tableRef.KZ() && tableRef.Kc() != null && !tableRef.Kc().oo()) {
						objectInfo = gI.n(dif, xWV.V(d, dif, die.Y().W()), false);
						if (!Ec.IA(objectInfo.Ks("queryable"), true)) {
							throw new os("", "The object [" + objectInfo.Y() + "] is not queryable.");
						}
					}
				}

				// Must be set before CreateQueryReader runs. That method reads it to decide
				// whether binary columns force a fallback from bulk, and CreateBulkQuery reads it
				// to decide whether to list dummy fields.
				excludeBinaryFields = !Ec.IA(dif.AH("IncludeBinaryFieldValues"), true);
				reader = usePassthrough ? CreatePassthroughReader(context) : this.CreateQueryReader(context);
				// A null reader comes back when OrderItemsRest was handled directly or a
				// passthrough is schema-only. M is then skipped, and so is the finally below.
				if (reader == null) {
					return;
				}

				try {
					M(reader, this);
				} catch (os ex) {
					message = Ec.tt(ex);
					CheckRequiredFilters(message);
					throw;
				} finally {
					// rowBatcher is set only on CreateQueryReader's batching paths. Elsewhere it
					// stays null, and gJ sends each row to r.iU() instead.
					if (this.rowBatcher != null) {
						this.rowBatcher.n();
					}
				}
			}
		}

		/// <summary>
		/// Puts the query text and reader options into dic entries and returns the reader for M.
		/// Returns null when OrderItemsRest was dispatched here.
		/// </summary>
		private VI CreateQueryReader(AVM context) {
			bool bulkQuery = xfc.n(context, (ft)dif);
			bool useBulk = bulkQuery || Ec.IA(dif.AH("usebulkapi"), false);
			bool useBulkV2 = !bulkQuery && useBulk && Ec.IC(dif.AH("BulkAPIVersion"), "v2");
			// Only one bulk flavour survives: choosing V2 clears useBulk, so batchRows is true
			// only for the other flavour. Example: usebulkapi true, BulkAPIVersion v2 and no
			// bulkQuery give useBulk false, useBulkV2 true and batchRows false.
			if (useBulkV2) {
				useBulk = false;
			}

			bool batchRows = useBulk;
			if (die.u() == IkQ.bh || die.u() == IkQ.bS) {
				throw xVn.Y("300", "Only Tables can be used as DDL targets.");
			}

			string soql = context.yE("SOQL");
			// A SOQL value from die.q().KE() that passes the Ec.DA check replaces the one read
			// from the context.
			if (die != null && !Ec.DA(gI.Ur(die.q().KE(), "SOQL"))) {
				soql = gI.Ur(die.q().KE(), "SOQL");
			}

			string tableName = die.Y().W();
			// For a table name with this prefix, the name of its joined table is used instead
			// whenever that table and its p() exist.
			if (tableName.StartsWith("mj1234567890")) {
				IfZ joinedTable = die.Y().Kc().B();
				if (joinedTable != null && joinedTable.p() != null) {
					tableName = joinedTable.p();
				}
			}

			// OrderItemsRest goes to context.Ai or context.Hy with an xgo handler, not to a
			// reader. When batching, the xkV gets its column names from gI.q and 2000 as its size,
			// and n() is called here because Pc returns before reaching its finally.
			if (Ec.IC(tableName, "OrderItemsRest")) {
				if (batchRows) {
					VQ orderColumns = gI.q(context, "OrderItemsRest");
					string[] orderColumnNames = new string[orderColumns.C()];
					for (int orderIndex = 0; orderIndex < orderColumnNames.Length; orderIndex++) {
						orderColumnNames[orderIndex] = orderColumns.S(orderIndex);
					}

					this.rowBatcher = new xkV(r, orderColumnNames, 2000);
					context.Ai(new xgo(), dic, this.rowBatcher);
					this.rowBatcher.n();
				} else {
					context.Hy(new xgo(), dic);
				}

				return null;
			}

			bool phantomTables = Ec.Ib(dif.AH("PhantomTables"), false);
			if (phantomTables) {
				// Any exception from the lookup is swallowed, so the query goes on without
				// ArchiveMode. phantomTable is set whatever the lookup returned, and gJ then
				// remaps columns from this one table instead of from the join tables.
				try {
					ARZ[] tables = dif.sX(dif.AU(), dif.Ao(), tableName);
					if (tables.Length > 0) {
						bool useQueryAll = Ec.IA(tables[0].Ks("other:usequeryall"), false);
						if (useQueryAll) {
							dic.lK("ArchiveMode", "true");
						}
					}
				} catch (Exception) {
				}

				this.phantomTable = tableName;
			}

			// eventTable is kept only if AddAllDayEventColumn finds IsAllDayEvent and a selected
			// start or end date column; otherwise it is reset to null.
			this.eventTable = this.FindEventTable();
			if (this.eventTable != null) {
				this.AddAllDayEventColumn();
			}

			isJoin = this.R();
			if (isJoin) {
				isInnerJoin = E.B();
			}

			string columnList = E.t();
			string aliasMap = E.x();
			if (!isJoin) {
				((ft)dif).sJ("Parsing State: AliasMap='" + aliasMap + "'", 4);
				dic.lK("IsJoin", "false");
			} else {
				tableName = Ec.IV(E.SW(), tableName);
				dic.lK("IsJoin", "true");
				// string.Concat on a bool yields True or False, so that is the text stored.
				dic.lK("IsC2pInnerJoin", string.Concat(this.isInnerJoin));
				string joinTables = E.R();
				dic.lK("JoinTables", joinTables);
				((ft)dif).sJ("Parsing State: JoinRelations='" + joinTables + "'AliasMap='" + aliasMap + "'IsC2pInnerJoin='" + this.isInnerJoin + "'", 4);
			}

			string filterScope = dif.AH("FilterScope");
			string originalTable = tableName;
			// tableColumns is fetched under the name as it stands before the next line rewrites
			// it, and the rewritten name is the one that goes into the query text.
			VQ tableColumns = gI.Uf(dif, originalTable);
			tableName = Ec.IV(context.yE("originaltablename"), xWV.V(d, dif, tableName));
			string query;
			// With a SOQL value, the statement is SELECT, the column list, FROM, the table, an
			// optional scope clause from AppendScope, and then the SOQL text. Without one, E.R
			// builds the whole statement.
			if (soql != null && !soql.Equals("")) {
				query = "SELECT " + columnList + " FROM " + tableName;
				query = AppendScope(query, null, filterScope);
				query = query + " " + soql;
			} else {
				query = E.R(tableName);
				bool hasFunction = false;
				string upperQuery = query.ToUpper();
				// The upper-cased query is searched for each xWf.B name followed by an opening
				// parenthesis. CONVERTCURRENCY and TOLABEL are skipped, so those alone never set
				// hasFunction.
				string[] functionNames = xWf.B;
				for (int functionIndex = 0; functionIndex < functionNames.Length; functionIndex++) {
					string functionName = functionNames[functionIndex];
					if (functionName.Equals("CONVERTCURRENCY") || functionName.Equals("TOLABEL")) {
						continue;
					}

					if (upperQuery.Contains(functionName + "(")) {
						hasFunction = true;
						break;
					}
				}

				// hasAggregates also holds when E.q() joined with E.M() fails the Ec.DA test. It
				// keeps the query off the bulk readers and makes bulkQuery throw below.
				this.hasAggregates = !Ec.DA(E.q() + E.M()) || hasFunction;
				string keyColumn = xWV.e(d, tableColumns);
				bool aggregatable = Ec.IA(tableColumns.B(keyColumn).Ks("aggregatable"), false);
				// For a Count() query on a table whose key column is not flagged aggregatable,
				// RepeatElementPath is set to the queryResponse result element.
				if (hasFunction && Ec.MY(query, "Count()", true) && !aggregatable) {
					dic.lK("RepeatElementPath", "/Envelope/Body/queryResponse/result");
				}
			}

			dic.lK("batchsize", Ec.IV(dif.AH("pagesize"), "2000"));
			dic.lK("query", query);
			if (!Ec.DA(aliasMap)) {
				dic.lK("aliasmapping", aliasMap);
			}

			AddAggregatedFields(tableColumns, dic, "xmlcompoundfieldname", "xmlaggregatedfields");
			if (this.dik) {
				AddAggregatedFields(tableColumns, dic, "compoundfieldname", "aggregatedfields");
			}

			// Checked only once isJoin and hasAggregates are both known. Bulk chosen by xfc.n has
			// no fallback and throws, while usebulkapi simply ends up in the page-reader branch
			// below.
			if (bulkQuery && (isJoin || this.hasAggregates)) {
				throw xfD.Y("500", "The BulkAPI cannot handle joins and aggregate functions.");
			}

			// Only when binary values are included: the first selected IWE column whose int_DSType
			// is xsd:base64Binary ends the scan. bulkQuery then throws; otherwise both bulk flags
			// drop, while batchRows stays as it was.
			if (!excludeBinaryFields && (useBulk || useBulkV2) && !isJoin && !this.hasAggregates) {
				IQo<IQt> columnEnumerator = die.Y().Kv().n();
				try {
					while (columnEnumerator.MoveNext()) {
						IQt column = columnEnumerator.Current;
						if (column is IWE) {
							int columnIndex = tableColumns.u(column.B(), column.R());
							if (columnIndex > -1 && Ec.IC(tableColumns.j(columnIndex).Ks("int_DSType"), "xsd:base64Binary")) {
								if (bulkQuery) {
									throw xfD.Y("500", "The BulkAPI cannot handle binary fields. To continue query using simple SELECT query or set IncludeBinaryFieldValues to false.");
								}

								useBulk = false;
								useBulkV2 = false;
								break;
							}
						}
					}
				} finally {
					if (columnEnumerator != null) {
						columnEnumerator.Dispose();
					}
				}
			}

			// With dij or dii set, aliasmapping is replaced by a version extended with the column
			// aliases of every join table.
			if (this.dij || this.dii) {
				dic.lK("aliasmapping", BuildAliasMapping(aliasMap, xgf.a(E.Sq()), dif));
			}

			VI reader;
			if ((useBulk || useBulkV2) && !isJoin && !this.hasAggregates) {
				dic.lK("rows@next", nextPageToken);
				if (useBulk) {
					reader = new xVy(CreateBulkQuery(query, tableName, bulkQuery));
				} else {
					reader = new xVt();
				}
			} else {
				// Batcher column names keep selection order. A join column with a V() qualifier
				// becomes qualifier.B(), using bf().a() when it differs from V() and V()
				// otherwise. Every other column uses R().
				if (batchRows) {
					IQB<IQt> selectedColumns = die.Y().Kv();
					string[] columnNames = new string[selectedColumns.j()];
					int position = 0;
					IQo<IQt> selectedEnumerator = selectedColumns.n();
					try {
						while (selectedEnumerator.MoveNext()) {
							IQt column = selectedEnumerator.Current;
							if (isJoin && !Ec.DA(column.V())) {
								if (!Ec.IC(column.bf().a(), column.V())) {
									columnNames[position] = column.bf().a() + "." + column.B();
								} else {
									columnNames[position] = column.V() + "." + column.B();
								}
							} else {
								columnNames[position] = column.R();
							}

							position++;
						}
					} finally {
						if (selectedEnumerator != null) {
							selectedEnumerator.Dispose();
						}
					}

					// The batchsize setting is consulted only when it passes the Ec.DA test, and
					// Ec.Ik also gets 2000.
					int batchSize = 2000;
					if (!Ec.DA(dif.AH("batchsize"))) {
						batchSize = Ec.Ik(dif.AH("batchsize"), batchSize);
					}

					this.rowBatcher = new xkV(r, columnNames, batchSize);
				}

				// A non-null token sets querylocator and selects xVs; a first page uses xVA.
				if (nextPageToken != null) {
					dic.lK("querylocator", nextPageToken);
					reader = new xVs();
				} else {
					reader = new xVA();
				}
			}

			return reader;
		}

		/// <summary>
		/// Parses the input SOQL with xgE to get its output columns and reports them to context as
		/// schema rows, each ended by context.iU(). It then fills dic for a passthrough read, or
		/// returns null when the behavior is schema-only.
		/// </summary>
		private VI CreatePassthroughReader(AVM context) {
			int behavior = (int)context.wA("behavior");
			bool schemaOnly = LE.M(behavior);
			string query = die.x();
			// Schema rows and parameter bindings are emitted only on a first page, but
			// passthroughoutputcols is filled on every page.
			bool firstPage = Ec.DA(nextPageToken);
			xgE parser = new xgE();
			xJH projection = parser.e(query);
			if (dil != null) {
				dil.Nf(2, "[Salesforce] ", "Extracted projection from input SOQL.");
				dil.Nf(2, "[Salesforce] ", "Input: " + query);
				dil.Nf(2, "[Salesforce] ", "Output: " + projection.ToString());
			}

			VL columnResolver = new VL((ft)dif);
			IcB<xgW> outputColumns = parser.u(projection, columnResolver);
			ARQ parameters = (ARQ)context.wA("parameters");
			// The text is rewritten with the parameters only after the projection has been taken
			// from the unmodified input.
			query = parser.S(query, projection, parameters);
			bool queryAll = parser.M(projection);
			bool skipKeyInfo = projection.j();
			// A single projected column for which C() holds is reported as one COUNT column of
			// type long, flagged by passthroughbasiccount. This happens on every page.
			if (outputColumns.Kw() == 1 && outputColumns.lZ(0).C()) {
				dic.lK("passthroughbasiccount", "true");
				context.HU("@isschema", "true");
				context.HU("ColumnName", "COUNT");
				context.HU("DataTypeName", "long");
				context.iU();
			} else {
				int columnIndex = 0;
				IcB<string> boundParameters = new IcB<string>();
				xxt<xgW> columnEnumerator = outputColumns.a();
				try {
					while (columnEnumerator.MoveNext()) {
						xgW column = columnEnumerator.Current;
						if (firstPage) {
							context.HU("@isschema", "true");
							context.HU("ColumnName", column.B);
							context.HU("DataTypeName", column.y);
							// boundParameters stops a V name shared by several columns from
							// reaching passthroughpmbindings more than once.
							if (column.V != null && !boundParameters.Contains(column.V)) {
								dic.lb("passthroughpmbindings", column.V);
								boundParameters.Add(column.V);
							}

							if (column.dkf != null) {
								// IsKey and IsDBGenerated are left out when projection.j() holds;
								// the remaining metadata is reported either way.
								if (!skipKeyInfo) {
									context.HU("IsKey", column.dkf.sj() ? "true" : "false");
									context.HU("IsDBGenerated", column.dkf.h() ? "true" : "false");
								}

								if (!Ec.DA(column.dkf.sF())) {
									context.HU("Description", column.dkf.sF());
								}

								context.HU("NumericPrecision", column.dkf.u() + "");
								context.HU("NumericScale", column.dkf.L() + "");
								context.HU("ColumnSize", column.dkf.t() + "");
							}

							context.iU();
						}

						// The index is the column's position in the projection, counting from 0.
						dic.Av("passthroughoutputcols", column.B, columnIndex);
						columnIndex++;
					}
				} finally {
					if (columnEnumerator != null) {
						columnEnumerator.Dispose();
					}
				}
			}

			VI result;
			if (schemaOnly) {
				result = null;
			} else {
				if (queryAll) {
					dic.lK("ArchiveMode", "true");
				}

				dic.lK("query", query);
				// Unlike the query reader, the passthrough batch size is always 2000, whatever
				// pagesize says.
				dic.lK("batchsize", "2000");
				dic.lK("querypassthrough", "true");
				VI reader;
				if (!Ec.DA(nextPageToken)) {
					dic.lK("querylocator", nextPageToken);
					reader = new xVs();
				} else {
					reader = new xVA();
				}

				result = reader;
			}

			return result;
		}

		/// <summary>
		/// Row handler passed to M. On the first row with d set, columnMap is taken from that row
		/// and remapped once through p. Then all-day event dates are trimmed, and the row goes to
		/// rowBatcher if there is one, otherwise to r.iU().
		/// </summary>
		public void gJ(xRV row) {
			IfZ table;
			if (d && columnMap == null) {
				columnMap = (xxu)row.iJ();
				// Without a phantom table, each join table is remapped under its own alias. With
				// one, only that table is remapped, and its name serves as the alias.
				if (Ec.DA(phantomTable)) {
					IQo<IfZ> tableEnumerator = xgf.a(E.Sq()).n();
					try {
						while (tableEnumerator.MoveNext()) {
							table = tableEnumerator.Current;
							p(columnMap, gI.Uf(dif, table.p()), "internal", isJoin, table.a());
						}
					} finally {
						if (tableEnumerator != null) {
							tableEnumerator.Dispose();
						}
					}
				} else {
					p(columnMap, gI.Uf(dif, phantomTable), "internal", isJoin, phantomTable);
				}
			}

			if (this.eventTable != null) {
				// The unqualified flag covers single-table rows. The flag qualified by the event
				// alias covers join rows and is checked only when the unqualified one is not true.
				if ("true".Equals(row.wK("IsAllDayEvent"))) {
					TrimToDate(row, "StartDateTime");
					TrimToDate(row, "EndDateTime");
				} else {
					if ("true".Equals(row.wK(this.eventTable.a() + ".IsAllDayEvent"))) {
						TrimToDate(row, this.eventTable.a() + ".StartDateTime");
						TrimToDate(row, this.eventTable.a() + ".EndDateTime");
					}
				}
			}

			if (this.rowBatcher != null) {
				this.rowBatcher.gJ(row);
			} else {
				r.iU();
			}
		}

		/// <summary>
		/// Example: query SELECT Id FROM Account with chosen scope Mine gives SELECT Id FROM
		/// Account USING SCOPE Mine. A scope for which Ec.DA holds, or that matches NONE under
		/// Ec.IC, leaves the query unchanged.
		/// </summary>
		private static string AppendScope(string query, string scope, string defaultScope) {
			string filterScope = Ec.IV(scope, defaultScope);
			string result;
			if (!Ec.DA(filterScope) && !Ec.IC(filterScope, "NONE")) {
				query = query + " USING SCOPE " + filterScope;
			}

			result = query;
			return result;
		}

		/// <summary>
		/// Keeps the text before the first T, such as the date part of a date-time value, parses it
		/// with pattern yyyy-MM-dd and writes the result back under the same column. Values for
		/// which Ec.DA holds are left alone.
		/// </summary>
		private static void TrimToDate(xRV row, string column) {
			string value = row.wK(column);
			if (!Ec.DA(value)) {
				string datePart = xxQ.V(value, 0, value.IndexOf('T'));
				row.lK(column, oc.x(datePart, "yyyy-MM-dd", false) + "");
			}
		}

		/// <summary>
		/// Extends aliasMap with alias, =, name and ; for every column of every given table whose
		/// alias from xWV.B is non-empty and differs from its name. A ; is added first when
		/// aliasMap's last character is not one, and an empty builder yields an empty string.
		/// </summary>
		private static string BuildAliasMapping(string aliasMap, IQB<IfZ> tables, Po connection) {
			xxg builder = new xxg(aliasMap);
			if (builder.k() > 0 && builder.Y(builder.k() - 1) != ';') {
				builder.im(";");
			}

			string alias;
			IQo<IfZ> tableEnumerator = tables.n();
			try {
				while (tableEnumerator.MoveNext()) {
					IfZ table = tableEnumerator.Current;
					VQ tableColumns = gI.Uf(connection, table.p());
					IZf[] columns = tableColumns.k();
					for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++) {
						IZf column = columns[columnIndex];
						alias = xWV.B(column);
						if (!Ec.DA(alias) && !Ec.IC(column.p(), alias)) {
							builder.im(alias).im("=").im(column.p()).im(";");
						}
					}
				}
			} finally {
				if (tableEnumerator != null) {
					tableEnumerator.Dispose();
				}
			}

			string result = builder.k() > 0 ? xxQ.M(builder, 0, builder.k() - 1) : "";
			return result;
		}

		/// <summary>
		/// Collects the compoundKey values of the columns as keys of fieldNames, with one shared
		/// marker as every value, and writes them under targetKey, each followed by ;. No entry is
		/// written when no column has such a value.
		/// </summary>
		private static void AddAggregatedFields(VQ tableColumns, xRV settings, string compoundKey, string targetKey) {
			xxg builder = new xxg();
			AcR<string, object> fieldNames = new AcR<string, object>();
			object marker = new object();
			IZf[] columns = tableColumns.k();
			for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++) {
				IZf column = columns[columnIndex];
				if (!Ec.DA(column.Ks(compoundKey))) {
					fieldNames.Pi(column.Ks(compoundKey), marker);
				}
			}

			if (fieldNames.Y() > 0) {
				xxy keys = Ec.tq(fieldNames);
				while (keys.QH()) {
					string fieldName = (string)keys.Qg();
					builder.im(fieldName).im(";");
				}

				settings.lK(targetKey, builder.ToString());
			}
		}

		/// <summary>
		/// Checks three places, and the first match wins: the main table, the joined table behind a
		/// prefixed name, then the target of each join. Returns null when none of them is named
		/// event under Ec.IC.
		/// </summary>
		private IfZ FindEventTable() {
			Ifk table = (Ifk)die.Y();
			IfZ joinedTable;
			IWn join;
			if (Ec.IC(table.W(), "event")) {
				return table.Kc();
			}

			if (table.W().StartsWith("mj1234567890")) {
				joinedTable = table.Kc().B();
				if (joinedTable != null && Ec.IC(joinedTable.p(), "event")) {
					return joinedTable;
				}
			}

			IQo<IWn> joinEnumerator = table.bo().n();
			try {
				while (joinEnumerator.MoveNext()) {
					join = joinEnumerator.Current;
					if (Ec.IC(join.x().p(), "event")) {
						return join.x();
					}
				}
			} finally {
				if (joinEnumerator != null) {
					joinEnumerator.Dispose();
				}
			}

			return null;
		}

		/// <summary>
		/// Moves each ordinal in columnMap from a column's lowercased internal name to its
		/// lowercased column name. For joins both names carry the table alias. When the new name is
		/// already present, the old entry stays and the new one is added from pending after the
		/// loop.
		/// </summary>
		public static void p(xxu columnMap, VQ tableColumns, string nameKey, bool isJoin, string tableAlias) {
			string columnName = null;
			int ordinal = 0;
			AcR<string, int> pending = new AcR<string, int>();
			IZf column = null;
			IZf[] columns = tableColumns.k();
			for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++) {
				column = columns[columnIndex];
				columnName = column.p().ToLower();
				string internalName = (isJoin ? tableAlias + "." : "") + Ec.Mf(column.Ks(nameKey), "/", "_");
				if (!Ec.DA(internalName)) {
					internalName = internalName.ToLower();
					if (columnMap.ContainsKey(internalName)) {
						ordinal = (int)columnMap.R(internalName);
						// Join names take Ec.iN(tableAlias) as their prefix, while the internal
						// name used the alias as given.
						string mappedName = (isJoin ? Ec.iN(tableAlias) + "." : "") + columnName;
						if (!columnMap.ContainsKey(mappedName)) {
							columnMap.Remove(internalName);
							columnMap.a(mappedName, ordinal);
						} else {
							pending.Pi(mappedName, ordinal);
						}
					}
				}
			}

			xxy keys = pending.S();
			while (keys.QH()) {
				columnName = (string)keys.Qg();
				ordinal = pending.W(columnName);
				columnMap.a(columnName, ordinal);
			}
		}

		/// <summary>
		/// Adds IsAllDayEvent to the selection only when the event metadata has that column and a
		/// StartDateTime or EndDateTime column is selected, so that gJ can read the flag. In every
		/// other case eventTable is cleared and gJ trims nothing.
		/// </summary>
		private void AddAllDayEventColumn() {
			VQ eventColumns = gI.q(r, "event");
			int allDayIndex = eventColumns.u("IsAllDayEvent", null);
			if (allDayIndex > -1) {
				string[] dateColumns = new string[] { "StartDateTime", "EndDateTime" };
				IQB<IQt> selectedColumns = E.Sq().Kv();
				bool hasDateColumn = false;
				IQo<IQt> columnEnumerator = selectedColumns.n();
				try {
					while (columnEnumerator.MoveNext()) {
						IQt column = columnEnumerator.Current;
						string columnName = column.B();
						if (column is IWE && Ec.MA(dateColumns, columnName, true)) {
							hasDateColumn = true;
							break;
						}
					}
				} finally {
					if (columnEnumerator != null) {
						columnEnumerator.Dispose();
					}
				}

				if (hasDateColumn) {
					E.Sq().Kv().Add(new IWE(this.eventTable, "IsAllDayEvent"));
				} else {
					this.eventTable = null;
				}
			} else {
				this.eventTable = null;
			}
		}

		/// <summary>
		/// Builds the xVE job. Filter and order presence go to xfs.M, and a new work directory
		/// named evdefen-sf- plus Ec.S() is made under temporarydirectory, or under Ec.W() when
		/// that setting fails the Ec.DA test.
		/// </summary>
		private xVE CreateBulkQuery(string query, string tableName, bool bulkQuery) {
			xVE bulk = new xVE(query, tableName, r);
			bool hasFilter = die.q() != null && die.q().S() != null;
			bool hasOrder = die.q() != null && die.q().br() != null && die.q().br().j() != 0;
			bulk.L(xfs.M((ft)dif, tableName, hasOrder, hasFilter));
			bulk.M(xJP.x(r.iX(), (Ifs)r.wA("query")));
			string tempDirectory = dif.AH("temporarydirectory");
			if (Ec.DA(tempDirectory)) {
				tempDirectory = Ec.W();
			}

			string workDirectory = Ec.V(tempDirectory, "evdefen-sf-" + Ec.S());
			bulk.u(workDirectory);
			Ec.V(workDirectory);
			if (bulkQuery) {
				bulk.x(true);
				// In both branches D receives false whenever hasOrder holds. The other branch
				// takes ChunkSize, with 100000 passed to Ec.Ik, and lists E.SM() as
				// bulkquerydummyfields indexed from 0 only when binaries are excluded.
				bulk.D(!hasOrder && xfc.k((ft)dif, xfc.e(r)));
				bulk.n(xfc.F((ft)dif, xfc.e(r)));
				bulk.W(xfc.I(r, (ft)dif));
			} else {
				bulk.D(!hasOrder);
				bulk.W(Ec.Ik(dif.AH("ChunkSize"), 100000));
				if (this.excludeBinaryFields) {
					IcB<int> dummyFields = E.SM();
					for (int fieldIndex = 0; fieldIndex < dummyFields.Kw(); fieldIndex++) {
						dic.Av("bulkquerydummyfields", dummyFields.lZ(fieldIndex) + "", fieldIndex);
					}
				}
			}

			xVE result = bulk;
			return result;
		}

		/// <summary>
		/// Throws ADQ with the required columns for recognized messages and returns for all others.
		/// The external-object checks run only when MALFORMED_QUERY is absent.
		/// </summary>
		private void CheckRequiredFilters(string message) {
			int malformedIndex = message.IndexOf("[sf:MALFORMED_QUERY]");
			int externalIndex = message.IndexOf("[sf:EXTERNAL_OBJECT_UNSUPPORTED_EXCEPTION]");
			if (malformedIndex >= 0) {
				int position = message.IndexOf("column is required");
				if (position >= 0) {
					string columns = xxQ.S(message, position);
					// Bounded by the position just after the first [ and the position of the first
					// ] in the text from the phrase onward. The result is handed to Ec.eA with a
					// comma.
					columns = xxQ.V(columns, columns.IndexOf("[") + 1, columns.IndexOf("]"));
					throw new ADQ("500", Ec.eA(columns, ","));
				}

				// For this Vote restriction the required columns are fixed rather than read from
				// the message.
				if (Ec.MY(message, "Implementation restriction: When querying the Vote object, you must filter using the following syntax", true)) {
					throw new ADQ("500", new[] { "ParentId", "ParentType", "Id" });
				}
			} else {
				if (externalIndex >= 0) {
					int position = message.IndexOf("Where clauses should contain");
					if (position >= 0) {
						// 29 is the length of the 28-character phrase Where clauses should contain
						// plus one more character. The end bound is two short of the message
						// length.
						string columns = xxQ.V(message, position + 29, (message.Length - 2));
						throw new ADQ("500", Ec.eA(columns, ","));
					}

					position = message.IndexOf("The WHERE clause must contain a ");
					if (position >= 0) {
						// 32 is the length of The WHERE clause must contain a, trailing space
						// included, and the end bound is the first field expression.
						string columns = xxQ.V(message, position + 32, message.IndexOf("field expression"));
						throw new ADQ("500", Ec.eA(columns, ","));
					}
				}
			}
		}

		/// <summary>
		/// Set in CreateQueryReader and read by gJ when it calls p.
		/// </summary>
		private bool isJoin = false;
		private bool hasAggregates = false;
		private bool excludeBinaryFields = false;
		private bool isInnerJoin = false;
		/// <summary>
		/// Non-null only while all-day date trimming applies to rows.
		/// </summary>
		private IfZ eventTable = null;
		private xkV rowBatcher;

		/// <summary>
		/// Taken from the first row in gJ and kept, so the remap runs at most once per instance.
		/// </summary>
		private xxu columnMap;

		private string phantomTable;

		/// <summary>
		/// The rows@next value read in Pc; on a first page it is null, or fails the Ec.DA test.
		/// </summary>
		private string nextPageToken;
	}
}
