/*
 * Runs one statement. rs reads connection properties into a dOl settings object, then does one of
 * four things: resumes at a rows@next offset when dcp is set, prepares an untranslated connect
 * query, fans the work out over several contexts through ExecuteParallel, or calls M once. M
 * gathers a table-to-schema map, registers tables with a dOn parser, may open a source row set,
 * and hands off to RunAnalyticsQuery or RunQuery. Both of those build a translator and analyzer
 * pair, configure it from settings and call TranslateQuery, which writes the translated query and
 * its options into dco. The fields query, queryValues, resultColumns and resultColumnCount are
 * filled during these calls and read later by StoreResults and ExecuteParallel, so M has to run
 * before either of them.
 */
using System;
using System.Collections.Generic;

namespace galdavo
{
    // Implements basic query
	internal class dOW : dOu, SP
	{
		/// <summary>
		/// Statement tree taken from the "query" tool value in rs; RunQuery, M and StoreResults
		/// read its P, Y and f parts.
		/// </summary>
		private brl query;
		/// <summary>
		/// Set only by RunQuery on the flat path when rs has rows. Otherwise it keeps its earlier
		/// value, which is null on a fresh instance, and that value is still handed to dOh and to
		/// e.
		/// </summary>
		private bOy<string> resultColumns;
		private int resultColumnCount;
		private bOy<object> queryValues;
		/// <summary>
		/// Comes from settings.F.vs() in rs and may be null; TranslateQuery checks it before
		/// logging.
		/// </summary>
		private FI logger;
		
		/// <summary>
		/// Returns the values gathered by the most recent TranslateQuery, or null before any
		/// translation.
		/// </summary>
		public bOy<object> c()
		{
			bOy<object> result = queryValues;
			return result;
		}

		public string mq()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Connect statements skip translation: the raw query.V() text goes into dco with data and
		/// schema mode, and dcq.Y(dco) is called at once.
		/// </summary>
		private void PrepareConnectQuery(bool typeDetection)
		{
            dco.lr("query", query.V());
            dco.lr("mode", "data,schema");
            dco.lr("typedetection", typeDetection ? "true" : "false");
            dcq.Y(dco);
		}

		/// <summary>
		/// Runs the tree in settings.w through tr, whose analyzer the caller has already attached
		/// with tr.f. Only when settings.N holds does it log and write the output text and
		/// per-column options into dco. When settings.N is false, translation errors are dropped
		/// and only queryValues is refreshed.
		/// </summary>
		private void TranslateQuery(dOl settings, bTK tr, dOI analyzer)
		{
			bTd tree = settings.w;
			string Out;
            // ok is false only for a brV tree with settings.N set. That tree is replaced by
            // dOF.g's result, and the replaced tree is the one later logged and tested with tJ.
            bool ok = !(tree is brV) || !settings.N;
			if (!ok)
			{
				tree = dOF.g((brV)tree);
			}

			// The analyzer options must be set before tr.R runs so that translation sees them.
			analyzer.B(settings.M);
			analyzer.u(!settings.N);
			analyzer.N(settings.l);

            Out = null;
			try
			{
				tr.R(tree);
				Out = tr.S();
			}
            catch (Fm)
            {
                // An Fm from translation is rethrown unchanged when settings.N holds; otherwise it
                // is swallowed and Out stays null.
                ok = !settings.N;
                if (!ok)
                {
                    throw;
                }
            }
			catch (System.Exception e)
			{
                // Any other exception is wrapped in an Fm carrying xF.Pi's text, under the same
                // settings.N rule.
                ok = !settings.N;
                if (!ok)
                {
                    throw new Fm("Couchbase", "Could not build input query: " + xF.Pi(e), e);
                }
            }
            finally
			{
				// Runs in finally, so queryValues is refreshed even when translation throws.
				queryValues = analyzer.u();
			}

            ok = !settings.N;
			if (!ok)
			{
                ok = logger != null;
				if (ok)
				{
					logger.EK(2, "[Couchbase] ", "Finished translating input query into Couchbase syntax.");
					logger.G(2, "[Couchbase] ", "Normalized input query: [{0}].", new string[] { tree.ToString() });

                    // Trees of type bqr or bly log the output text at level 3; all other trees log
                    // it at level 2.
                    ok = (tree is bqr) || (tree is bly);
					if (ok)
					{
						logger.G(3, "[Couchbase] ", "Output query: [{0}].", new string[] { Out });
					}
					else
					{
						logger.G(2, "[Couchbase] ", "Output query: [{0}].", new string[] { Out });
					}
				}

				dco.lr("query", Out);
                dco.lr("mode", "data,schema");
                dco.lr("typedetection", settings.G ? "true" : "false");
                dco.lr("truncatecolumnnames", string.Concat(settings.y));
                dco.lr("schemaonly", settings.O ? "true" : "false");

                // usejoinindexes is added only when the possibly replaced tree reports tJ();
                // otherwise no value is written for it.
                ok = tree.tJ();
				if (ok)
				{
                    dco.lr("usejoinindexes", "true");
				}

				// Entry i of analyzer.e() writes tableorder (only when its M is non-null),
				// columnorder and typeoverride at index i, so the three lists line up by position.
				bOy<dTJ> ray = analyzer.e();
				for (int i = 0; i < ray.ty(); i++)
				{
					dTJ tmp = ray.lG(i);
					ok = tmp.M != null;
					if (ok)
					{
                        dco.vq("tableorder", tmp.M, i);
                    }
                    dco.vq("columnorder", tmp.i, i);
                    dco.vq("typeoverride", string.Concat(tmp.d), i);
                }

                // documentattribute is written only when xF.xu(restore) is false.
                string restore = analyzer.X();
                ok = !xF.xu(restore);
				if (ok)
				{
                    dco.lr("documentattribute", restore);
                }
			}
		}
		
		/// <summary>
		/// Analytics path: a dOb translator with a dOd analyzer, attached through tr.f before any
		/// options are set. It receives no source rows or thread arguments, and when settings.N
		/// holds it always ends with dcq.Y(dco), with no base.c() branch.
		/// </summary>
		private void RunAnalyticsQuery(dOl settings, IOF<string, SV> tables2schema, dOn parser)
		{
            bTK tr = new dOb();
            dOd analyzer = new dOd(tr, tables2schema, parser);
            tr.f(analyzer);
            analyzer.L(settings.X);
            analyzer.T(settings.g);
            analyzer.Q(settings.B);
            analyzer.f(settings.h);
            analyzer.c(settings.Y);
            analyzer.P(settings.a);
            analyzer.Y(settings.j);

            TranslateQuery(settings, tr, analyzer);

            bool ok = settings.N;
            if (ok)
            {
                dcq.Y(dco);
            }
        }

        /// <summary>
        /// Non-analytics path. It uses dcn when the query has any of its P, Y, c or f parts (flat),
        /// and dcx otherwise. For the nested path it gives dcn a Wh over the source rows, then
        /// translates. Finally it records the result columns and finishes either through base.c()'s
        /// object or through dcq.Y.
        /// </summary>
        private void RunQuery(dOl settings, IOF<string, SV> tables2schema, dOn parser, Wg rs, int threadCount, int threadIndex)
		{
			bTK tr = new dcP();

			bool flat = false;
            bool ok = this.query != null;
			if (ok)
			{
				// Example: a query with only f() set is flat, so a dcn analyzer is attached; a
				// query with none of the four parts gets a dcx analyzer.
				flat = (this.query.P() != null) || (this.query.Y() != null) || (this.query.c() != null) || (this.query.f() != null);
			}

            dcx analyzer = null;
			dcn analyzer2 = null;
			ok = flat;
			if (ok)
			{
				analyzer2 = new dcn(tr, tables2schema, parser);
				tr.f(analyzer2);
			}
			else
			{
				analyzer = new dcx(tr, tables2schema, parser);
				tr.f(analyzer);
			}

            bqr nestedLevel = null;
			bqx nestedJoin = null;
			// Nested parts are taken only when settings.N holds and the query is flat; P takes
			// precedence over Y.
			ok = (settings.N && flat);
			if (ok)
			{
                bqr tmp;
				if (this.query.P() != null)
				{
					tmp = this.query.P();
				}
				else
				{
					tmp = this.query.Y();
				}
				nestedLevel = tmp;
				nestedJoin = this.query.f();
			}

			// Source rows are wrapped only when M opened rs and there is a nested level or a
			// nested join.
			ok = ((flat) && (rs != null) && ((nestedLevel != null) || (nestedJoin != null)));
			if (ok)
			{
				Wh nestedRows = null;
				ok = (nestedLevel != null);
				if (ok)
				{
					blK root = nestedLevel.tD();
                    nestedRows = new Wh(rs, nestedLevel.V().tC(), nestedLevel.tC(), (blK)null, (cz)null, true);

                    bool copiedColumns = false;
					SV schema = tables2schema.N(root.A().ToLower());
					bTy<bTq> columns = nestedLevel.tC();
					// When the nested level lists no columns, every column of the root table's
					// schema (looked up by its lower-cased name) is appended, and the types are
					// copied by index. Otherwise each named column's type comes from schema.w,
					// falling back to dOI.A when that lookup throws.
					ok = (columns.M() == 0);
					if (ok)
					{
						copiedColumns = true;
						for (int i = 0; i < schema.c(); i++)
						{
							columns.Add(new bqT(root, schema.L(i)));
						}
					}

					for (int i = 0; i < columns.M(); i++)
					{
						if (copiedColumns)
						{
							nestedRows.O[i] = schema.f(i);
						}
						else
						{
							try
							{
								nestedRows.O[i] = schema.w(columns.V(i).u());
							}
							catch (System.Exception)
							{
								nestedRows.O[i] = dOI.A(root, columns.V(i).u(), settings.X);
							}
						}
					}
				}
				else
				{
                    ok = (nestedJoin != null);
					if (ok)
					{
                        // Join case: both column arguments come from the join's inner tree, and
                        // base.s is passed along with the join's tD().
                        nestedRows = new Wh(rs, nestedJoin.T().tC(), nestedJoin.T().tC(), nestedJoin.tD(), base.s, true);
                    }
                }

				// The thread count and index are the ones M received, so each context that
				// ExecuteParallel starts passes its own index here.
				analyzer2.c(rs, threadCount, threadIndex);
				analyzer2.B(nestedRows);
			}

            ok = flat;
			if (ok)
			{
				analyzer2.w(settings.b);
				analyzer2.P(settings.i);
				analyzer2.L(settings.X);
				analyzer2.T(settings.g);
				analyzer2.Q(settings.B);
				analyzer2.f(settings.h);
				analyzer2.c(settings.Y);
				((dOI)analyzer2).P(settings.a);
				((dOI)analyzer2).Y(settings.j);
				// settings.D is applied last, after the shared options, on both branches.
				analyzer2.Y(settings.D);

                TranslateQuery(settings, tr, analyzer2);
			}
			else
			{
				analyzer.L(settings.X);
				analyzer.T(settings.g);
				analyzer.Q(settings.B);
				analyzer.f(settings.h);
				analyzer.c(settings.Y);
				analyzer.P(settings.a);
				((dOI)analyzer).Y(settings.j);
				analyzer.Y(settings.D);

                TranslateQuery(settings, tr, analyzer);
			}

			// Result columns are read after translation, and only when rs holds rows according to
			// rs.rJ().
			ok = ((flat) && (rs != null) && (rs.rJ() > 0));
			if (ok)
			{
				resultColumns = analyzer2.j();
				resultColumnCount = analyzer2.o();
			}

            ok = settings.N;
			if (ok)
			{
                // When base.c() returns a dcq, it receives dck and dco through w; otherwise
                // dcq.Y(dco) is called directly.
                dcq stats = base.c();
                ok = stats != null;
				if (ok)
				{
                    stats.w(dck, dco);
                }
				else
				{
                    dcq.Y(dco);
                }
            }
		}

        /// <summary>
        /// Resolves alias through tree.GK first. If that fails and tree is a blb, it recurses into
        /// the R() sub-tree of each table for which ii() holds. It searches X()'s tables and their
        /// P() join chains first, then the first table of each Oh() entry and its chain. It returns
        /// the first match in that order, or null.
        /// </summary>
        private blK FindTable(string alias, bTd tree)
        {
            blK n = tree.GK(alias);
            bool ok = (n != null);
            if (ok)
            {
                return n;
            }
            else
            {
                ok = (tree is blb);
                if (ok)
                {
                    blb mtb = (blb)tree;
                    using (bTc<blK> e1 = mtb.X().g())
                    {
                        while (e1.MoveNext())
                        {
                            blK t1 = e1.Current;
                            ok = t1.ii();
                            if (ok)
                            {
                                n = FindTable(alias, t1.R());
                                ok = (n != null);
                                if (ok)
                                {
                                    return n;
                                }
                            }

                            blK inner1 = t1;
                            // Follows P() links while iD() holds. The first link for which ii()
                            // holds ends the walk, whether or not it matched.
                            while (inner1.iD())
                            {
                                blK join = inner1.P();
                                ok = join.ii();
                                if (ok)
                                {
                                    n = FindTable(alias, join.R());
                                    ok = (n != null);
                                    if (ok)
                                    {
                                        return n;
                                    }
                                    break;
                                }

                                inner1 = join;
                            }
                        }
                    }

                    using (bTc<bqS> e2 = mtb.Oh().g())
                    {
                        while (e2.MoveNext())
                        {
                            bqS nj = e2.Current;

                            blK t1 = nj.c();
                            ok = t1.ii();
                            if (ok)
                            {
                                n = FindTable(alias, t1.R());
                                ok = (n != null);
                                if (ok)
                                {
                                    return n;
                                }
                                // In this loop, a nested first table with no match skips its own
                                // join chain and moves to the next entry.
                                continue;
                            }

                            blK inner2 = t1;
                            while (inner2.iD())
                            {
                                blK join = inner2.P();
                                ok = join.ii();
                                if (ok)
                                {
                                    n = FindTable(alias, join.R());
                                    ok = (n != null);
                                    if (ok)
                                    {
                                        return n;
                                    }
                                    break;
                                }

                                inner2 = join;
                            }
                        }
                    }
                }
            }

            return null;
        }
		
		/// <summary>
		/// Builds the schema map and parser, opens source rows for the nested path, and dispatches
		/// to the analytics or regular translator. It returns true when settings.N holds and the
		/// query has a nested level or join with an inner tree; rs uses that result to choose
		/// StoreResults.
		/// </summary>
		internal bool M(dOl settings, int threadCount, int threadIndex)
		{
            IOF<string, SV> t2s = null;
            dOn parser = null;
		    Wg rs = null;

            bqr nestedLevel = null;
			bqx nestedJoin = null; 

            brV flatTree = null;
			brV flatTree2 = null;
			
			bool nLDone = false;
			bool nJDone = false;

			bool ok = settings.N;
			if (ok)
			{
                bqr tmp;
				if (this.query.P() != null)
				{
					tmp = this.query.P();
				}
				else
				{
					tmp = this.query.Y();
				}
                nestedLevel = tmp;
				// nLDone and nJDone require both the part and its inner tree, and flatTree and
				// flatTree2 are set only in that case.
				nLDone = ((nestedLevel != null) && (nestedLevel.V() != null));
				flatTree = (nLDone ? nestedLevel.V() : null);
				nestedJoin = this.query.f();
				nJDone = ((nestedJoin != null) && (nestedJoin.T() != null));
				flatTree2 = (nJDone ? nestedJoin.T() : null);
			}

            try
			{
                // The outer tree's schemas come first. For a nested level whose first table fails
                // blE.c, the inner tree's schemas are merged in key by key through t2s.d.
                t2s = settings.F.vh(settings.w);

				ok = ((flatTree != null) && (flatTree.tD() != null) && (blE.c(flatTree.tD().A()) == false));
				if (ok)
				{
					IOF<string, SV> t2s2 = settings.F.vh(flatTree);
					dIa iter21 = t2s2.k();
					while (iter21.bO())
					{
						string key = (string)iter21.bt();
						t2s.d(key, t2s2.N(key));
					}
				}

				// The parser receives xF.No(settings.c, "Analytics") as its first argument, then
				// the separators, and whether deg is non-null together with deg itself.
				parser = new dOn(xF.No(settings.c, "Analytics"), logger);
				parser.V(settings.S);
				parser.d(settings.g);
				parser.o(settings.B);
				parser.g(!(settings.deg == null));
				parser.H(settings.deg);

				dIa iter = t2s.k();
				while (iter.bO())
				{
					string key = (string)iter.bt();

					// Keys passing blE.c or blE.X are skipped. So are keys whose table node has
					// H() set, or whose upper-cased name starts with NESTED_QUERY, NESTED_JOIN or
					// VALUES_DERIVED_TABLE. Every other key, including one FindTable cannot
					// locate, is registered with parser.L.
					ok = ((blE.c(key) == true) || (blE.X(key) == true));
					if (ok)
					{
						continue;
					}

                    blK node = FindTable(key, settings.w);
					ok = (node != null);
					if (ok)
                    {
                        ok = (node.H() != null);
                        if (ok)
                        {
                            continue;
                        }
                        else
                        {
                            string expression = node.A().ToUpper();
                            ok = (expression.StartsWith("NESTED_QUERY") || expression.StartsWith("NESTED_JOIN") || expression.StartsWith("VALUES_DERIVED_TABLE"));
                            if (ok)
                            {
                                continue;
                            }
                        }
                    }

					parser.L((cz)settings.F, key);
				}
			}
			catch (System.Exception e)
			{
				// Any failure while gathering schemas or setting up the parser surfaces as a
				// single Fm.
				throw new Fm("Couchbase", "Could not retrieve schemas from query: " + xF.Pi(e), e);
			}

			// Source rows are opened only on the nested path, and the nested level's table is
			// preferred over the nested join's.
			ok = ((settings.N) && ((flatTree != null) || (flatTree2 != null)));
			if (ok)
			{
				Wz storage = settings.F.nt();

				blK table = null;
                ok = (flatTree != null);
				if (ok)
				{
					table = flatTree.tD();
				}
				else
				{
					ok = (flatTree2 != null);
					if (ok)
					{
						table = flatTree2.tD();
					}
				}

				// Only a table that passes blE.c is read up front; a read failure is reported as an
				// Fm error.
				ok = table != null && blE.c(table.A());
				if (ok)
				{
					try
					{
						rs = storage.M(table);
					}
					catch (System.Exception e)
					{
						throw new Fm("Couchbase", "Could not open source table: " + xF.Pi(e), e);
					}
				}
			}

			// The analytics branch gets no source rows or thread arguments; RunQuery receives
			// both.
			ok = xF.No(settings.c, "analytics");
			if (ok)
			{
				RunAnalyticsQuery(settings, t2s, parser);
			}
			else
			{
				RunQuery(settings, t2s, parser, rs, threadCount, threadIndex);
			}

            // The flags come from the setup above and not from translation.
            bool ret = (nLDone || nJDone);
			return ret;
		}
		
		/// <summary>
		/// Entry point. It fills settings from dco properties and the tool values. Then it either
		/// resumes through this.A(offset) or this.Y(), runs a connect query, runs in parallel, or
		/// calls M once. After a single M call it either pre-executes and emits rows or turns on
		/// row buffering.
		/// </summary>
		public void rs(ISW tools)
		{
			X(tools);

            bool isConnect = ((EO)tools.Wa("statement")).ns();

            this.query = (brl)tools.Wa("query");
            int behavior = (int)tools.Wa("behavior");
		    dOl settings = new dOl();
            // settings.N is set true here, so TranslateQuery writes into dco and translation
            // errors propagate.
            settings.N = true;
            settings.G = !xF.No(dco.WG("TypeDetectionScheme"), "none");
            settings.F = (lI)tools.Wa("connection");
            settings.w = this.query.T();
            settings.c = dco.WG("CouchbaseService");
            settings.deg = dOu.mR(dco.WG("Dataverse"));
            settings.X = dco.WG("PeriodsSeparator");
            settings.g = dco.WG("ChildSeparator");
            settings.S = dco.WG("FlavorSeparator");
            settings.B = dco.WG("DataverseSeparator");
            settings.h = dco.WG(dOu.G).Equals("true");
            settings.Y = dco.WG(dOu.a).Equals("true");
            settings.a = dco.WG(dOu.K).Equals("true");
            settings.j = dco.WG(dOu.ddp).Equals("true");
            // For b, i, D, M and l, the second argument of xF.NV is the default given for an unset
            // property.
            settings.b = xF.NV(dco.WG(dOu.Z), true);
            settings.i = xF.NV(dco.WG(dOu.YV), true);
            settings.D = xF.NV(dco.WG("ExposeTTL"), false);
            settings.M = xF.NV(dco.WG("FlexibleSchemas"), false);
            settings.O = gT.w(behavior);
            settings.y = xF.NG(dco.WG("MaxColumnNameSize"), -1);
            settings.l = xF.NV(dco.WG("NewChildJoinsMode"), false);
            settings.r = this.q;

            logger = settings.F.vs();

            bool done = false;
            blV stmtType = this.query.k();
            // Only non-connect statements of kinds blV.n, blV.S, blV.G or blV.s may pre-execute.
            // All other statements first try to resume when dcp is set.
            bool mayPreexecute = (isConnect == false) && ((stmtType == blV.n) || (stmtType == blV.S) || (stmtType == blV.G) || (stmtType == blV.s));
            bool ok = mayPreexecute;
			if (!ok)
			{
				this.V();
				ok = (dcp != null);
				if (ok)
				{
					int offset;
					// The offset comes from dck's rows@next value, with 0 passed to xF.NG as the
					// default.
					offset = xF.NG(dck.yU("rows@next"), 0);
					ok = dcp.bE();
					if (ok)
					{
						this.A(offset);
					}
					else
					{
						this.Y();
					}

					return;
				}
			}

			ok = (isConnect == true);
			if (ok)
			{
				PrepareConnectQuery(settings.G);
			}
			else
			{
				// dOh.T gives a candidate source table, and dOh.d turns it into a context count,
				// or -1 for no parallel run. Example: MaxThreads 5 and a table with 8 rows gives 5
				// contexts; with 3 rows it gives -1 and M runs once.
				blK tmpTable = dOh.T(this.query);
				int concurrency = -1;
				ok = (tmpTable != null);
				if (ok)
				{
					concurrency = dOh.d((lI)base.s, tmpTable);
				}

				ok = (concurrency != -1);
				if (ok)
				{
					ExecuteParallel(settings, concurrency);
					return;
				}

				// Single run as thread 0 of 1; done becomes true only for a nested level or join.
				done = M(settings, 1, 0);
			}

			dEW res = new dEW();

			ok = (mayPreexecute);
			if (ok)
			{
				Fm badness = null;
				dJu[] r = null;
				try
				{
					// An Fm from tools.xp is kept in badness so that, on the nested path,
					// StoreResults can record it with the keys collected so far.
					r = tools.xp((SP)res, dco);
				}
				catch (Fm e)
				{
					badness = e;
				}
				
				// restore is the key column name built from PeriodsSeparator. Each row for which S
				// holds adds its key value to h2f and adds one to affectedRows.
				string restore = dOu.R(settings.X);
				IOF<string, string> h2f = new IOF<string, string>();
				
				bool handled = (r != null);
				int affectedRows = 0;
				
				ok = (handled);
				if (ok)
				{
                	for (int i = 0; i < r.Length; i++)
					{
						dJu t = r[i];
						bool updatable = S(t);
						ok = (updatable == false);
						if (ok)
						{
							continue;
						}

                        string key = t.WG(restore);
                        h2f.d(key, key);
                        affectedRows++;
                    }
                }

                // On the nested path, keys and any error go to StoreResults. Otherwise an error is
                // rethrown, then @affectedrows is emitted, followed by one output row for each row
                // for which S holds.
                ok = (done);
                if (ok)
                {
                    StoreResults(tools, settings, h2f, badness);
                }
                else
                {
                    ok = (badness != null);
                    if (ok)
                    {
                        throw badness;
                    }

                    tools.xl("@affectedrows", "" + affectedRows);
                    tools.ss();

                    for (int i = 0; i < r.Length; i++)
                    {
                        dJu t = r[i];
                        bool updatable = S(t);
                        ok = (updatable == false);
                        if (ok)
                        {
                            continue;
                        }

                        tools.sq().Wq(true);
                        tools.sq().Wh(t);
                        tools.ss();
                    }
                }
            }
            else
            {
                // Statements that cannot pre-execute run through H(res) with the userowbuffer
                // option on, followed by this.A(1).
                dco.lr("userowbuffer", "true");

                H(res);
                this.A(1);
            }
		}

        /// <summary>
        /// Opens one context per thread, each with its own copy of the statement context in dco and
        /// its own M run for index i. It then polls the contexts in turn, taking up to
        /// rowTransferSize rows from each per pass, until every one reports br(). The rows are
        /// written to settings.F.nt() in the order gathered. The finally block closes every context
        /// still held with bv, even after an error.
        /// </summary>
        private void ExecuteParallel(dOl settings, int concurrency)
        {
            string restore = dOu.R(settings.X);
            bOy<bzJ> columns = settings.F.nt().u();
            dJF[] contexts = new dJF[concurrency];

            int connectTimeout = xF.NG(dco.WG("Timeout"), 60);
            int rowTransferSize = 1000;
            bool ok;

            try
            {
                // The original context is kept in stmtCtx because dco is replaced by a fresh
                // dck.sW() copy for each thread. After the loop, dco refers to the last thread's
                // copy.
                dJu stmtCtx = dco;

                int i = 0;
                while (i < contexts.Length)
                {
                    dco = dck.sW();
                    xF.jB(stmtCtx, dco, false);
                    M(settings, concurrency, i);

                    // Each dOh receives the resultColumns and resultColumnCount that the M call
                    // just before it left behind.
                    dOh analyzer = new dOh(restore, resultColumns, resultColumnCount, columns);
                    contexts[i] = dck.xq((SP)analyzer, dco);

                    contexts[i].WU(1);
                    contexts[i].WC(rowTransferSize);
                    contexts[i].WJ(connectTimeout);
					contexts[i].Wb(0);

					i++;
				}

				bOy<System.Collections.ArrayList> rows = new bOy<System.Collections.ArrayList>();

				// notDone counts live contexts; a finished context is set to null so later passes
				// skip it.
				int notDone = contexts.Length;
                while (notDone > 0)
                {
                    bool amRows = false;
                    for (int j = 0; j < contexts.Length; j++)
                    {
                        dJF handle = contexts[j];
						
						ok = (handle == null);
                        if (ok)
                        {
                            continue;
                        }

						ok = (handle.br());
						if (ok)
						{
							contexts[j] = null;
							notDone--;
							continue;
						}

                        int gotten = 0;
						while ((handle.Wb(0)) && (gotten < rowTransferSize))
						{
							dJu row = handle.bF();
							rows.Add(row.bK());
							gotten++;
							amRows = true;
						}
					}
					
					// When a pass gathers no rows and contexts remain, xF.V(this, 250) runs before
					// the next pass.
					ok = ((notDone > 0) && (amRows == false));
					if (ok)
					{
						xF.V(this, 250);
					}
				}
				
				Wz result = settings.F.nt();
				
				using (dIq<System.Collections.ArrayList> iter = rows.w())
				{
					while (iter.MoveNext())
					{
						System.Collections.ArrayList rit = iter.Current;

						try
						{
							// A failing row insert is wrapped as an Fm with ddS.N's text, which
							// ends collection.
							result.u(Wz.W, new dIF((System.Collections.ICollection)rit));
						}
						catch (System.Exception e)
						{
							throw new Fm("Couchbase", "Failed to create results row: " + ddS.N(e), e);
						}
					}
				}
			}
            finally
            {
                foreach (dJF handle in contexts)
				{
					ok = (handle != null);
                    if (ok)
                    {
                        handle.bv();
                    }
				}
			}
		}

        /// <summary>
        /// Builds rows through e from the collected keys and the error text (null when there was no
        /// error), then writes each row to settings.F.nt(). outputCols is true only when query has
        /// a P part. A failing write is wrapped as an Fm.
        /// </summary>
        private void StoreResults(ISW tools, dOl settings, IOF<string, string> h2f, Fm badness)
        {
            Wz storage = settings.F.nt();
            bool outputCols = (query.P() != null);
            string detail = (badness == null ? null : xF.Pi(badness));
            bOy<dIF> rows = e(outputCols, resultColumns, resultColumnCount, h2f, detail);

            using (dIq<dIF> iter = rows.w())
            {
                while (iter.MoveNext())
                {
                    dIF rit = iter.Current;
                    try
                    {
                        storage.u(Wz.W, rit);
                    }
                    catch (System.Exception ex)
                    {
                        throw new Fm("Couchbase", "Failed to create results row: " + ddS.N(ex), ex);
                    }
                }
            }
        }
		
		public dOW()
		{
		}
	}
}
