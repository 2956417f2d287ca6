/*
 * Translates a parsed SQL statement into Couchbase query text, runs it, and turns the results into
 * rows or insert status rows. IB is the entry point. It builds a pah options object from
 * connection settings. It then either forwards the raw query, or calls n, which gathers schemas
 * and a ppQ context and hands off to the N1QL or Analytics builder. Both builders end in
 * ApplyTranslatedQuery, which sends the output text and settings through base.K. BuildN1qlQuery
 * stores insertedKeys and insertedRowCount, and WriteInsertResults reads them later, so n must run
 * before it on the same instance.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ck200r
{
	/// <summary>
	/// Keeps per-request state in fields that IB, n and the Build methods fill, and that O and
	/// WriteInsertResults read afterwards.
	/// </summary>
	internal class paR : ppK, nf
	{
		/// <summary>
		/// Assigned in IB from the request's "query" entry. n and BuildN1qlQuery read it to find
		/// the insert statement, preferring RO() over RR().
		/// </summary>
		private hME query;

        /// <summary>
        /// Set only by BuildN1qlQuery, and only when the resolved entity has IS() &gt; 0. Otherwise
        /// it keeps its earlier value, which is null on a fresh instance.
        /// </summary>
        private hab<string> insertedKeys;
        /// <summary>
        /// A value of -1 sends WriteInsertResults down its per-key branch. Any other value is
        /// reported as the count for the single first key.
        /// </summary>
        private int insertedRowCount;
        /// <summary>
        /// Assigned in a finally block, so it reflects the last visitor even when building the
        /// query threw.
        /// </summary>
        private hab<object> queryParameters;
		private sX logger;

        /// <summary>
        /// Returns the parameters captured by the most recent ApplyTranslatedQuery call. It is null
        /// if no translation has run yet.
        /// </summary>
        public hab<object> O() {
			return queryParameters;
		}

		public string IY() {
			return "";
		}

        /// <summary>
        /// Skips translation and sends the query's own text from query.x() together with fixed mode
        /// and type detection settings.
        /// </summary>
        private void ApplyPassthroughQuery(bool typeDetection) {
            base.K.SE("query", query.x());
            base.K.SE("mode", "data,schema");
            base.K.SE("typedetection", typeDetection ? "true" : "false");
		}

		/// <summary>
		/// Builds the output text with builder.O followed by builder.d(). When options.i is false,
		/// build errors are swallowed, output stays null and only queryParameters is captured. IB
		/// always sets i to true.
		/// </summary>
		private void ApplyTranslatedQuery(pah options, hDu builder, ppO visitor)
        {
            hDO statement = options.K;
            // The hOC form is rewritten by ppn.c before building. The rewritten statement is also
            // the one logged as the normalized query.
            if (statement is hOC && options.i)
            {
                statement = ppn.c((hOC)statement);
            }

            visitor.Tl(options.n);
            visitor.TQ(!options.i);
            visitor.Tp(options.dgl);

            string output = null;
            try
            {
                builder.O(statement);
                output = builder.d();
            }
            catch (fD ex)
            {
                // Build failures surface only when options.i is set. Otherwise the method quietly
                // continues with a null output.
                if (options.i)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                if (options.i)
                {
                    // Non-fD failures are wrapped in fD, and the message from Vb.FG is appended to
                    // the text.
                    throw new fD("Couchbase", "Could not build input query: " + Vb.FG(ex), ex);
                }
            }
            finally
            {
                // Runs on both success and failure, so O() still returns the parameters the
                // visitor collected before it failed.
                queryParameters = visitor.x();
            }

            if (options.i)
            {
                if (logger != null)
                {
                    logger.BF(2, "[Couchbase] ", "Finished translating input query into Couchbase syntax.");
                    logger.R(2, "[Couchbase] ", "Normalized input query: [{0}].", new string[] { statement.ToString() });
                    logger.R(2, "[Couchbase] ", "Output query: [{0}].", new string[] { output });
                }

                base.K.SE("query", output);
                base.K.SE("mode", "data,schema");
                base.K.SE("typedetection", options.q ? "true" : "false");
                // dgk comes from MaxColumnNameSize with a default of -1, so the value sent when
                // the setting is absent is "-1".
                base.K.SE("truncatecolumnnames", "" + options.dgk);
                base.K.SE("schemaonly", options.dgj ? "true" : "false");
                // The usejoinindexes key is sent only when vC() is true. Otherwise it is left out
                // entirely rather than sent as "false".
                if (statement.vC())
                {
                    base.K.SE("usejoinindexes", "true");
                }
                // Each column's position is passed as the third argument. For example, the second
                // column sends columnorder and typeoverride with index 1, and it sends tableorder
                // only when its c is non-null.
                hab<pfQ> columns = visitor.O();
                for (int index = 0; index < columns.QX(); index++)
                {
                    pfQ column = columns.SN(index);
                    if (column.c != null)
                    {
                        base.K.JA("tableorder", column.c, index);
                    }

                    base.K.JA("columnorder", column.V, index);
                    base.K.JA("typeoverride", "" + column.A, index);
                }

                // The document attribute is sent only when visitor.y() is not Vb.hA.
                string documentAttribute = visitor.y();
                if (!Vb.hA(documentAttribute))
                {
                    base.K.SE("documentattribute", documentAttribute);
                }
            }
        }

        /// <summary>
        /// Uses the ppM builder with a ppt visitor and copies separators and flags onto the
        /// visitor. It does no insert handling, so insertedKeys and insertedRowCount are left
        /// untouched.
        /// </summary>
        private void BuildAnalyticsQuery(pah options, RRC<string, nM> schemas, ppQ context)
        {
            hDu builder = new ppM();
            ppt visitor = new ppt(builder, schemas, context);
            // The builder must be linked to its visitor before ApplyTranslatedQuery calls
            // builder.O.
            builder.h(visitor);
            visitor.TT(options.t);
            visitor.TX(options.L);
            visitor.q(options.e);
            visitor.Tw(options.dgm);
            visitor.TH(options.dgn);
            visitor.TE(options.F);
            visitor.TD(options.r);
            ApplyTranslatedQuery(options, builder, visitor);
        }

        /// <summary>
        /// Uses the pat builder with a paI visitor. For an insert whose source entity was resolved,
        /// it also builds Kp column type information before translating.
        /// </summary>
        private void BuildN1qlQuery(pah options, RRC<string, nM> schemas, ppQ context, Ka entity)
        {
            hDu builder = new pat();
            paI visitor = new paI(builder, schemas, context);
            builder.h(visitor);
            hXb insert = null;
            if (options.i)
            {
                insert = query.RO() != null ? query.RO() : query.RR();
            }

            if (entity != null && insert != null)
            {
                Kp insertInfo = new Kp(entity, insert.t().Qm(), insert.Qm(), null, null);
                bool useSchemaColumns = false;
                hOX table = insert.QN();
                // The target table's schema is looked up under the table's lower-cased name.
                nM tableSchema = schemas.e(table.M().ToLower());
                // When the insert names no columns, every schema column is appended in order.
                // Types are then taken by position through tableSchema.g(index); for example, a
                // three-column schema gives indexes 0 to 2.
                if (insert.Qm().e() == 0)
                {
                    useSchemaColumns = true;
                    for (int index = 0; index < tableSchema.c(); index++)
                    {
                        insert.Qm().Add(new hXQ(table, tableSchema.P(index)));
                    }
                }

                for (int index = 0; index < insert.Qm().e(); index++)
                {
                    if (useSchemaColumns)
                    {
                        insertInfo.bfd[index] = tableSchema.g(index);
                        continue;
                    }
                    try
                    {
                        // Named columns take their type from the schema by name. If the lookup
                        // throws, ppO.P derives it from the table, the column name and the periods
                        // separator.
                        insertInfo.bfd[index] = tableSchema.u(insert.Qm().u(index).c());
                    }
                    catch (Exception)
                    {
                        insertInfo.bfd[index] = ppO.P(table, insert.Qm().u(index).c(), options.t);
                    }
                }

                visitor.j(entity);
                visitor.V(insertInfo);
            }

            visitor.c(options.V);
            visitor.TT(options.t);
            visitor.TX(options.L);
            visitor.Tw(options.dgm);
            visitor.TH(options.dgn);
            visitor.TE(options.F);
            visitor.TD(options.r);
            visitor.P(options.l);
            ApplyTranslatedQuery(options, builder, visitor);
            // The keys and row count are captured only after ApplyTranslatedQuery, because the
            // visitor collects them while the builder runs.
            if (entity != null && entity.IS() > 0)
            {
                insertedKeys = visitor.e();
                insertedRowCount = visitor.P();
            }
        }

        /// <summary>
        /// Searches depth-first for a table reference by name. It first asks statement.Aw(name),
        /// then, for an hOp, walks the FROM tables and then the joins, recursing into any entry
        /// whose r() is true. It returns the first match, or null if there is none.
        /// </summary>
        private hOX FindTableReference(string name, hDO statement) {
			hOX found = statement.Aw(name);
			if (found != null) {
				return found;
			} else if (statement is hOp)
            {
				hOp select = (hOp)statement;
				hDb<hOX> tables = select.c().L();
				try {
					while (tables.MoveNext()) {
						hOX table = tables.get_Current();
						if (table.r()) {
							found = FindTableReference(name, (hDO)table.q());
							if (found != null) {
								return found;
							}
						} else {
							hOX current = table;
							// Follows the a()/h() chain only as far as the first entry with r()
							// true, searches that entry, and then stops with break.
							while (current.a()) {
								hOX next = current.h();
								if (next.r()) {
									found = FindTableReference(name, (hDO)next.q());
									if (found != null) {
										return found;
									}
									break;
								}
								current = next;
							}
						}
					}
				} finally {
					// The enumerators are disposed in finally, so an early return of a match still
					// releases them.
					if (tables != null) {
						((System.IDisposable)tables).Dispose();
					}
				}

				hDb<hMC> joins = select.vT().L();
				try {
					while (joins.MoveNext()) {
						hMC join = joins.get_Current();
						hOX joinTable = join.h();
						if (joinTable.r()) {
							found = FindTableReference(name, (hDO)joinTable.q());
							if (found != null) {
								return found;
							}
						} else {
							hOX current = joinTable;
							while (current.a()) {
								hOX next = current.h();
								if (next.r()) {
									found = FindTableReference(name, (hDO)next.q());
									if (found != null) {
										return found;
									}
									break;
								}
								current = next;
							}
						}
					}
				} finally {
					if (joins != null) {
						((System.IDisposable)joins).Dispose();
					}
				}
			}

			return null;
		}

        /// <summary>
        /// Collects schemas, builds the translation context, registers the tables that need schema
        /// lookups, resolves the insert's source entity and calls the builder for the chosen
        /// service. It returns true only when an entity was resolved.
        /// </summary>
        internal bool n(pah options) {
            RRC<string, nM> schemas = null;
            ppQ context = null;
            Ka entity = null;
            hXb insert = null;
            bool hasSelect = false;
            hOC select = null;
            if (options.i) {
                insert = query.RO() != null ? query.RO() : query.RR();
                hasSelect = insert != null && insert.t() != null;
                select = hasSelect ? insert.t() : null;
            }

            try
            {
                schemas = options.C.Jv(options.K);
                // For INSERT ... SELECT, each key from the source select's schemas is passed with
                // its schema to schemas.L, unless hOJ.V accepts the source table name.
                if (select != null && select.QN() != null && !hOJ.V(select.QN().M()))
                {
                    RRC<string, nM> selectSchemas = options.C.Jv(select);
                    RKw selectKeys = selectSchemas.t();
                    while (selectKeys.Tv())
                    {
                        string key = (string)selectKeys.TQ();
                        schemas.L(key, selectSchemas.e(key));
                    }
                }

                context = new ppQ(Vb.UN(options.A, "Analytics"), options.T);
                context.e(options.Y);
                context.P(options.L);
                context.x(options.e);
                // W receives whether a Dataverse was configured, and f receives the value itself,
                // which may be null.
                context.W(options.B != null);
                context.f(options.B);

                RKw tableKeys = schemas.t();
                while (tableKeys.Tv())
                {
                    string tableName = (string)tableKeys.TQ();
                    if (hOJ.V(tableName) || hOJ.P(tableName))
                    {
                        continue;
                    }

                    // Names that are not found in the statement are still registered. Names that
                    // are found are skipped when i() is non-null or when they carry one of the
                    // three internal prefixes.
                    hOX table = FindTableReference(tableName, options.K);
                    if (table != null)
                    {
                        if (table.i() != null)
                        {
                            continue;
                        }
                        string upperName = table.M().ToUpper();
                        if (upperName.StartsWith("NESTED_QUERY") || upperName.StartsWith("NESTED_JOIN") || upperName.StartsWith("VALUES_DERIVED_TABLE"))
                        {
                            continue;
                        }
                    }

                    context.V(options.C, tableName);
                }
            }
            catch (Exception ex)
            {
                // Any failure in this block, including registration through context.V, is reported
                // as a single schema retrieval error.
                throw new fD("Couchbase", "Could not retrieve schemas from query: " + Vb.FG(ex), ex);
            }

            if (options.i && select != null)
            {
                KD catalog = options.C.oJ();
                hOX selectTable = select.QN();
                if (!hOJ.V(selectTable.M()))
                {
                    try
                    {
                        // Failures here are ignored, which leaves entity null. IB then treats the
                        // batch result through the generic affected-rows path instead of
                        // WriteInsertResults.
                        entity = catalog.P(selectTable);
                    }
                    catch (Exception) { }
                }
            }

            // The builder is chosen by comparing CouchbaseService with "analytics". Any other
            // value, including an empty one, goes to the N1QL builder.
            if (Vb.UN(options.A, "analytics"))
            {
                BuildAnalyticsQuery(options, schemas, context);
            }
            else
            {
                BuildN1qlQuery(options, schemas, context, entity);
            }

            return !(entity == null);
		}

		/// <summary>
		/// Handles one request from start to finish. It first calls e(request) and then decides
		/// between continuing a cached row set, running a batch statement, and running a
		/// row-returning query.
		/// </summary>
		public void IB(ROO request)
        {
			e(request);
			bool passthrough = Vb.UM(base.K.ET("QueryPassthrough"), false);
			query = (hME)request.EQ("query");
			int behavior = (int)request.EQ("behavior");

			pah options = new pah();
			options.i = true;
			options.q = !Vb.UN(base.K.ET("TypeDetectionScheme"), "none");
			options.C = (II)request.EQ("connection");
			options.K = query.y();
			options.A = base.K.ET("CouchbaseService");
			options.B = ppK.Dx(base.K.ET("Dataverse"));
			options.t = base.K.ET("PeriodsSeparator");
			options.L = base.K.ET("ChildSeparator");
			options.Y = base.K.ET("FlavorSeparator");
			options.e = base.K.ET("DataverseSeparator");
			// These four flags are true only when the setting's text equals "true" exactly,
			// because they are compared with Equals rather than parsed through Vb.UM.
			options.dgm = base.K.ET(ppK.dgf).Equals("true");
			options.dgn = base.K.ET(ppK.m).Equals("true");
			options.F = base.K.ET(ppK.dge).Equals("true");
			options.r = base.K.ET(ppK.I).Equals("true");
            options.V = Vb.UM(base.K.ET(ppK.E), true);
			options.l = Vb.UM(base.K.ET("ExposeTTL"), false);
			options.n = Vb.UM(base.K.ET("FlexibleSchemas"), false);
			options.dgj = Jn.L(behavior);
			options.dgk = Vb.UH(base.K.ET("MaxColumnNameSize"), -1);
			options.dgl = Vb.UM(base.K.ET("NewChildJoinsMode"), false);
			options.T = dft;
			logger = options.C.Jl();
            bool entityFound = false;

            hOy statementType = query.u();
            // Passthrough queries are never batch statements, whatever their type, so they always
            // take the row-returning path.
            bool isBatchStatement = !passthrough && (statementType == hOy.IW || statementType == hOy.IS || statementType == hOy.IG);
			if (!isBatchStatement) {
				g();
                // When dfr already exists, reading resumes: at the "rows@next" position (default
                // 0) if dfr.DZ() is true, otherwise through u(). It returns without rebuilding the
                // query.
                if (dfr != null)
                {
                    int nextRow = Vb.UH(J.EJ("rows@next"), 0);
                    if (dfr.DZ())
                    {
                        x(nextRow);
                    }
                    else
                    {
                        u();
                    }

                    return;
                }
			}

			if (passthrough)
            {
				ApplyPassthroughQuery(options.q);
			}
            else
            {
				entityFound = n(options);
			}

            pfu rowHandler = new pfu();
			if (isBatchStatement)
            {
                RIJ[] results = null;
                fD error = null;
				try {
					// An fD from GK is kept rather than thrown here, so WriteInsertResults can
					// report it per key.
					results = request.GK((nf)rowHandler, base.K);
				} catch (fD ex) {
					error = ex;
				}

                string keyColumn = ppK.f(options.t);
                RRC<string, string> createdKeys = new RRC<string, string>();
                bool hasResults = results != null;
                int affectedRows = 0;
                if (hasResults)
                {
                    // Only rows where both "@isschema" and ppK.h are Vb.hA count as data rows.
                    // affectedRows counts such rows, not distinct keys; for example, rows with
                    // keys a, b, a give 3.
                    foreach (RIJ row in results)
                    {
                        if (!Vb.hA(row.ET("@isschema")))
                        {
                            continue;
                        }

                        if (!Vb.hA(row.ET(ppK.h)))
                        {
                            continue;
                        }

                        string key = row.ET(keyColumn);
                        createdKeys.L(key, key);
                        affectedRows++;
                    }
                }

				if (entityFound) {
					WriteInsertResults(request, options, createdKeys, error);
				} else {
					// Without a resolved entity, an execution error is simply rethrown.
					if (error != null) {
						throw error;
					}

					// The affected row count is passed before the rows. Each data row is then
					// passed through request.DH() and followed by DT().
					request.GX("@affectedrows", "" + affectedRows);
					request.DT();
					foreach (RIJ row in results) {
						if (Vb.hA(row.ET("@isschema")) && Vb.hA(row.ET(ppK.h))) {
                            request.DH().EK(true);
                            request.DH().ER(row);
							request.DT();
						}
					}
				}
			} else {
				// Row-returning queries enable row buffering, attach the rowHandler through P, and
				// start with x(1).
				base.K.SE("userowbuffer", "true");
                P(rowHandler);
                x(1);
			}
		}

        /// <summary>
        /// Writes status rows through options.C.oJ(), each with six values: success flag, code,
        /// message, detail, count and key. The branch is chosen by whether an error occurred and
        /// whether insertedRowCount is -1.
        /// </summary>
        private void WriteInsertResults(ROO request, pah options, RRC<string, string> createdKeys, fD error)
        {
            KD resultWriter = options.C.oJ();
            string errorMessage = error != null ? Vb.FG(error) : null;
            const string DuplicateKeyMessage = "Duplicate primary key";
            if (error == null)
            {
                if (insertedRowCount == -1)
                {
                    request.GX("@isnonquery", "true");
                    int createdCount = 0;
                    // Counts the inserted keys that came back as created. For example,
                    // insertedKeys [k1, k2] with only k1 created gives AffectedRows 1, a CREATED
                    // row for k1 and a duplicate-key row for k2.
                    for (int index = 0; index < insertedKeys.QX(); index++)
                    {
                        if (createdKeys.ContainsKey(insertedKeys.SN(index)))
                        {
                            createdCount++;
                        }
                    }
                    request.GX("AffectedRows", "" + createdCount);
                    request.DT();
                    RJh<string> keys = insertedKeys.b();
                    try
                    {
                        while (keys.MoveNext())
                        {
                            string key = keys.get_Current();
                            RKn row = new RKn();
                            if (createdKeys.ContainsKey(key))
                            {
                                row.Add("true");
                                row.Add("0");
                                row.Add("");
                                row.Add("CREATED");
                                row.Add("1");
                            }
                            else
                            {
                                row.Add("false");
                                row.Add("400");
                                row.Add("Could not insert row");
                                row.Add(DuplicateKeyMessage);
                                row.Add("0");
                            }
                            row.Add(key);

                            try
                            {
                                resultWriter.W(KD.E, row);
                            }
                            catch (Exception ex)
                            {
                                // A failure while writing a status row stops the loop and is
                                // wrapped in fD, with the text from RwK.q appended.
                                throw new fD("Couchbase", "Failed to create results row: " + RwK.q(ex), ex);
                            }
                        }
                    }
                    finally
                    {
                        if (keys != null)
                        {
                            ((System.IDisposable)keys).Dispose();
                        }
                    }
                }
                else
                {
                    // In the single-key mode only the first key is checked. If it was created, the
                    // reported count is insertedRowCount, not 1.
                    if (createdKeys.ContainsKey(insertedKeys.SN(0)))
                    {
                        request.GX("@isnonquery", "true");
                        request.GX("AffectedRows", "" + insertedRowCount);
                        request.DT();
                        RKn row = new RKn();
                        row.Add("true");
                        row.Add("0");
                        row.Add("");
                        row.Add("CREATED");
                        row.Add("" + insertedRowCount);
                        row.Add(insertedKeys.SN(0));
                        try
                        {
                            resultWriter.W(KD.E, row);
                        }
                        catch (Exception ex)
                        {
                            throw new fD("Couchbase", "Failed to create results row: " + RwK.q(ex), ex);
                        }
                    }
                    else
                    {
                        request.GX("@isnonquery", "true");
                        request.GX("AffectedRows", "0");
                        request.DT();
                        RKn row = new RKn();
                        row.Add("false");
                        row.Add("400");
                        row.Add("Could not insert row");
                        row.Add("Primary key does not correspond to any parent document");
                        row.Add("0");
                        row.Add(insertedKeys.SN(0));
                        try
                        {
                            resultWriter.W(KD.E, row);
                        }
                        catch (Exception ex)
                        {
                            throw new fD("Couchbase", "Failed to create results row: " + RwK.q(ex), ex);
                        }
                    }
                }
            }
            else
            {
                // On error, AffectedRows is 0 and every row carries the error text. The per-key
                // mode writes one row per inserted key, and the other mode writes one row for the
                // first key.
                if (insertedRowCount == -1)
                {
                    request.GX("@isnonquery", "true");
                    request.GX("AffectedRows", "0");
                    request.DT();
                    for (int index = 0; index < insertedKeys.QX(); index++)
                    {
                        RKn row = new RKn();
                        row.Add("false");
                        row.Add("400");
                        row.Add("Failed to create row");
                        row.Add(errorMessage);
                        row.Add("0");
                        row.Add(insertedKeys.SN(index));
                        try
                        {
                            resultWriter.W(KD.E, row);
                        }
                        catch (Exception ex)
                        {
                            throw new fD("Couchbase", "Failed to create results row: " + RwK.q(ex), ex);
                        }
                    }
                }
                else
                {
                    request.GX("@isnonquery", "true");
                    request.GX("AffectedRows", "0");
                    request.DT();
                    RKn row = new RKn();
                    row.Add("false");
                    row.Add("400");
                    row.Add("Failed to create child rows");
                    row.Add(errorMessage);
                    row.Add("0");
                    row.Add(insertedKeys.SN(0));
                    try
                    {
                        resultWriter.W(KD.E, row);
                    }
                    catch (Exception ex)
                    {
                        throw new fD("Couchbase", "Failed to create results row: " + RwK.q(ex), ex);
                    }
                }
            }
        }
    }
}
