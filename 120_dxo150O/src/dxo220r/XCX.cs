/*
 * Runs a query operation against another data source. XCX.k picks the query to push from the shape
 * of the DPf: pivot or unpivot, join, table-valued function or sub-query. It hands view-like
 * queries to J and everything else to composePhysical. composePhysical may answer with an empty
 * schema-only result, a vertically sliced result, a single pushed query, or an XCS when the
 * operation explodes into several slices. XCS packs the slice queries into a chain of ResultLinks,
 * fetches each link's slices on demand (one after another or one thread per slice), and serves
 * their buffered rows link by link to XCX's row methods.
 */
namespace dxo220r
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	internal class XCX : XTz<TG>
	{
		/// <summary>
		/// SchemaOnlyBehavior is the code that k and composePhysical switch to when only metadata
		/// is needed; DefaultBehavior is used for the direct push in J.
		/// </summary>
		private const int DefaultBehavior = 0;
		private const int SchemaOnlyBehavior = 2;

		private iO otherDataSource;
		private XCv otherDataSourceReader;
		/// <summary>
		/// True when the operation is DuO.MAX. It is passed to every Pt explosion, and single
		/// pushed queries then run on the reader's mj() source instead of otherDataSource.
		/// </summary>
		private bool useMaxSource;
		/// <summary>
		/// Read once from the reader's options (default false) and passed into every XnA that lI
		/// builds, so all rows of this instance hash the same way.
		/// </summary>
		private bool alternativeRowHashing;
		/// <summary>
		/// Set by tj and tI when a read starts and cleared by lI once the result runs out, so later
		/// lI calls return null without calling Pr again.
		/// </summary>
		private bool isReading = false;


		internal XCX(iO otherDataSource, XCv otherDataSourceReader, DPf global, DuO op, XiT xiT)
			: base(global, op, xiT)
		{
			this.otherDataSource = otherDataSource;
			this.otherDataSourceReader = otherDataSourceReader;
			this.useMaxSource = op == DuO.MAX;
			this.alternativeRowHashing = otherDataSourceReader.mB().ul(DAu.ENABLE_ALTERNATIVE_ROW_HASHING, false);
		}

		protected override DAO[] lq(TG rslt, XiJ queryOp)
		{
			DAO[] columns = rslt.PB();
			return columns;
		}

		protected override void tB(TG rslt)
		{
			if (rslt != null)
			{
				rslt.PA();
			}
		}

		/// <summary>
		/// Chooses the query and behavior from four cases, checked in order: pivot/unpivot (Di
		/// set), join (L set), table-valued function (DL true) and plain sub-query (W). A DPM, DPL
		/// or XMu query goes to J as a view; a null query or any other type goes to
		/// composePhysical, which explodes the operation itself. XCE.M logs the debug text before
		/// running. XCE.K always receives the outcome, including any exception, which is then
		/// rethrown unchanged.
		/// </summary>
		protected override TG k(XiJ op, DPf global, DAO[] columns, XiS additionalFilters, int behavior)
		{
			string dbgMsg = XCE.bxh ? "Composing query to push into '" + this.otherDataSource + "'" : "";
			bool isMock = false;
			DPY localQuery = null;

			if (global.Di() != null)
			{
				// Only the first exploded query is used. Its columns are narrowed to the inner
				// schema and op.Pe rebuilds it; op.Pe receives null when narrowColumns found no
				// star to expand.
				localQuery = op.Pt(this.useMaxSource, global, this.otherDataSourceReader.mB())[0].Q();
				string[] allNarrowedColumnsInvolved = this.narrowColumns(localQuery.Cj(), global, op, columns, additionalFilters);
				localQuery = op.Pe(localQuery, global, allNarrowedColumnsInvolved);
				if (localQuery != null && XCE.bxh)
				{
					dbgMsg = "*** Construct and execute internal " + ((global.Di().X() == DuC.PIVOT) ? "pivot" : "unpivot") + " query ***\n\t" + localQuery;
				}
			}
			else if (global.L() != null)
			{
				string filter = global.i();
				// A filter starting with this fixed prefix marks a mocked join. localQuery then
				// stays null, so k takes the composePhysical route.
				if (!XPr.a(filter) && filter.StartsWith("mj1234567890"))
				{
					isMock = true;
				}
				else
				{
					localQuery = op.Pt(this.useMaxSource, global, this.otherDataSourceReader.mB())[0].Q();
				}

				if (XCE.bxh)
				{
					dbgMsg = isMock ? "*** Pushing join ***" : "*** Executing nested join ***";
				}
			}
			else if (global.DL())
			{
				if (XCE.bxh)
				{
					dbgMsg = "*** Executing TVF-query ***";
				}
			}
			else
			{
				// Otherwise the sub-query stored on the DPf is used as is; a null value also means
				// the physical route.
				localQuery = global.W();
				if (localQuery != null)
				{
					if (XCE.bxh)
					{
						dbgMsg = "*** Executing sub-query ***\n\t" + localQuery;
					}

					// An already schema-only request is left alone. Otherwise op.tx runs first and
					// op.tf then decides whether an empty result is expected, in which case only
					// the schema is fetched.
					if (behavior != SchemaOnlyBehavior)
					{
						op.tx(global);
						if (op.tf(global))
						{
							behavior = SchemaOnlyBehavior;
							if (XCE.bxh)
							{
								dbgMsg = "*** Executing sub-query (schema-only detected) ***\n\t" + localQuery;
							}
						}
					}
				}
			}

			TG lTable = null;
			Exception rootCause = null;
			try
			{
				XCE.M(dbgMsg);
				lTable = (localQuery != null && (localQuery is DPM || localQuery is DPL || localQuery is XMu)) 
					? this.J(localQuery, additionalFilters, behavior, op) // virtual object (view) case
					: this.composePhysical(global, op, behavior); //physical object case
			}
			catch (Exception ex)
			{
				// Captured only so the finally block can hand it to XCE.K; the bare throw keeps
				// the original stack trace.
				rootCause = ex;
				throw;
			}
			finally
			{
				XCE.K(rootCause, lTable);
			}

			return lTable;
		}

		/// <summary>
		/// Returns the inner column names that a star or a pivot needs, or null when neither
		/// applies, so no schema lookup happens. Here op is the DPf and queryOp the operation, the
		/// reverse of k's naming. The inner schema comes from the reader's metadata when op.DW()
		/// holds, otherwise from a schema-only run of k.
		/// </summary>
		private string[] narrowColumns(DkX<Dkn> columns, DPf op, XiJ queryOp, DAO[] columnSchemaInfo, XiS additionalFilters)
		{
			// A pivot always needs the full inner schema, so the column scan is skipped.
			bool foundStars = op.Di().X() == DuC.PIVOT;
			if (!foundStars)
			{
				DkO<Dkn> columnEnumerator = columns.b();
				try
				{
					while (columnEnumerator.MoveNext())
					{
						Dkn selectedColumn = columnEnumerator.Current;
						// Any DLT column, or a column whose name XPr.J matches "*", counts as a
						// star; the first one found stops the scan.
						if (selectedColumn is DLT || XPr.J(selectedColumn.d(), "*"))
						{
							foundStars = true;
							break;
						}
					}
				}
				finally
				{
					if (columnEnumerator != null)
					{
						((IDisposable)columnEnumerator).Dispose();
					}
				}
			}

			DAO[] lInnerSchema = null;
			if (foundStars)
			{
				if (op.DW())
				{
					lInnerSchema = ((uB)this.otherDataSourceReader.mB()).fZ(op.h(), op.X(), op.i());
				}
				else
				{
					// Copies op's table fields into a new DPf with the final DPi argument null,
					// and fetches only its schema through a nested k call.
					DPf mock = new DPf(op.h(), op.X(), op.i(), op.T(), op.M(), op.L(), op.W(), op.J(), op.DX(), (DPi)null);
					TG tResults = this.k(queryOp, mock, columnSchemaInfo, additionalFilters, SchemaOnlyBehavior);
					lInnerSchema = tResults.PB();
				}
			}

			int i = 0;
			string[] lInnerColumns;
			if (lInnerSchema == null)
			{
				lInnerColumns = null;
			}
			else
			{
				lInnerColumns = new string[lInnerSchema.Length];
				HashSet<string> narrowedColumns = new HashSet<string>();
				foreach (DAO field in lInnerSchema)
				{
					string narrowedName = XPr.a(field.tr()) ? field.tI() : field.tr();
					// Duplicates are found case-insensitively: "Amount" and "AMOUNT" both become
					// "amount". The second one is passed to XMi.U together with a DPf built from
					// op.Di().h().
					string lowercasedName = narrowedName.ToLower();
					if (narrowedColumns.Contains(lowercasedName))
					{
						XMi.U(narrowedName, new DPf(op.Di().h()));
					}
					narrowedColumns.Add(lowercasedName);

					// Each name is tr(), or tI() when XPr.a holds for tr(). Names keep their case
					// and schema order.
					lInnerColumns[i++] = narrowedName;
				}
			}

			return lInnerColumns;
		}

		/// <summary>
		/// Tries sources in a fixed order. XCr and XPC get the first chance to answer for the DPf
		/// without any push. After that the operation is exploded with Pt, and the result is the
		/// empty-result shortcut, a sliced XCS, a vertically sliced result or one pushed query, in
		/// that order.
		/// </summary>
		private TG composePhysical(DPf global, XiJ op, int behavior)
		{
			un kObjectDefinitionReader;
			DPr[] lExplodedQueries;
			TG lResult;

			if (XCr.F(global))
			{
				lResult = XCr.o();
			}
			else if (XPC.a(global))
			{
				lResult = XPC.p(global.J());
			}
			else
			{
				kObjectDefinitionReader = this.otherDataSourceReader.mB();
				lExplodedQueries = op.Pt(this.useMaxSource, global, kObjectDefinitionReader);

				// When op.tf expects an empty result and global.DW() holds, no query runs: the
				// reader's metadata supplies the columns for an empty ThrowlessResolutionJAO.
				// Otherwise the push still runs, but only for the schema.
				if (op.tf(global))
				{
					if (global.DW())
					{
						if (XCE.bxh)
						{
							string smg = lExplodedQueries.Length > 1 ? "!!! Sliced pushed query suppressed because the empty resultset is expected. Metadata request only !!!" : "!!! Pushed query suppressed because the empty resultset is expected. Metadata request only !!! -> \n\t" + lExplodedQueries[0].Q();
							XCE.N(smg);
						}
						DAO[] kColumns = ((uB)kObjectDefinitionReader).fZ(global.h(), global.X(), global.i());
						lResult = this.emptyResult((DAO[])DAW.d(kColumns));
						return lResult;
					}

					behavior = SchemaOnlyBehavior;
					if (XCE.bxh)
					{
						string smg = "!!! Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because the empty resultset is expected !!! -> \n\t" + lExplodedQueries[0].Q();
						XCE.N(smg);
					}
				}

				// Both values are computed once and shared by every slice below. asyncSuppressed
				// sends fetches through the reader's fP instead of otherDataSource or the reader's
				// fq.
				DqS lAdditionalFilters = op.Cj(global);
				bool asyncSuppressed = op.tP(global);
				// More than one exploded query means a sliced push. Each slice's Q() is added, in
				// order, to one XMk statement, and the batch is returned as an XCS that runs the
				// slices itself.
				if (lExplodedQueries.Length > 1)
				{
					XMu lMultiStatement = new XMk();

					if (XCE.bxh)
					{
						XCE.N("*** Sliced! Composing united resultset with ");
					}

					int i = 0, lExplodedQueriesLength = lExplodedQueries.Length;
					while (i < lExplodedQueriesLength)
					{
						DPr lInnerQuery = lExplodedQueries[i];
						if (XCE.bxh)
						{
							System.Console.Out.WriteLine("\t\tslice (" + i + ") >>> " + lInnerQuery.U());
						}
						lMultiStatement.F(lInnerQuery.Q());
						i++;
					}

					lResult = this.composeSliced(lMultiStatement, lAdditionalFilters, behavior, op, asyncSuppressed);
				}
				else
				{
					// Vertical slicing is only tried for full fetches. It needs the spec from
					// op.Or().nm().L to be an XMC whose J() is true, and XMM is created from that
					// spec's X().
					if (behavior != SchemaOnlyBehavior)
					{
						object spec = op.Or().nm().L(global);
						if ((spec is XMC) && ((XMC)spec).J())
						{
							XMu lMultiStatement = new XMM(((XMC)spec).X());
							lMultiStatement.F(lExplodedQueries[0].Q());
							if (XCE.bxh)
							{
								XCE.N("*** Slicing the pushed query vertically *** -> \n\t" + lExplodedQueries[0].Q());
							}

							// A null result means vertical slicing did not work. The warning below
							// is written even when XCE.bxh is off, and the single pushed query
							// runs instead.
							TG lVerticallySlicedResult = this.composeVertically(lMultiStatement, lAdditionalFilters, behavior, op, asyncSuppressed);
							if (lVerticallySlicedResult != null)
							{
								return lVerticallySlicedResult;
							}

							XCE.N("*** (Warning!) Slicing the pushed query vertically did not succeed *** -> \n\t" + lExplodedQueries[0].Q());
						}
					}

					// The resolved query is passed to the reader's eH before it is fetched on any
					// of the routes below.
					XYh lResolvedQuery = this.otherDataSourceReader.PY(op.Or().nC(), lExplodedQueries[0], op.Or().nn());
					if (XCE.bxh)
					{
						DPY d = lExplodedQueries[0].Q();
						string t = (d == null) ? lExplodedQueries[0].N() : d.ToString();
						XCE.N("*** Pushed query " + ((behavior == SchemaOnlyBehavior) ? "(schema only) " : "") + "*** -> \n\t" + t);
					}
					this.otherDataSourceReader.eH(lResolvedQuery);

					if (asyncSuppressed)
					{
						lResult = this.otherDataSourceReader.fP(lResolvedQuery, lAdditionalFilters, behavior);
					}
					else
					{
						// With MAX the reader's mj() source runs the query; otherwise the
						// otherDataSource given to the constructor does.
						iO controlledDataSource = this.useMaxSource ? this.otherDataSourceReader.mj() : this.otherDataSource;

						// For table-valued functions, a query accepted by XMi.s is marked through
						// DP(true) and runs normally. Otherwise, when the reader's uf check is
						// false, it runs on a DCu built from the reader and returns from here.
						if (global.DL())
						{
							if (XMi.s(global))
							{
								lResolvedQuery.DP(true);
							}
							else if (!kObjectDefinitionReader.uf("", false))
							{
								iO lSystemDataSource = new DCu(kObjectDefinitionReader, kObjectDefinitionReader.DS());
								lResult = lSystemDataSource.fP(lResolvedQuery, lAdditionalFilters, behavior);
								return lResult;
							}
						}

						lResult = controlledDataSource.fP(lResolvedQuery, lAdditionalFilters, behavior);
					}
				}
			}
			return lResult;
		}


		/// <summary>
		/// The result has a schema but no rows.
		/// </summary>
		private TG emptyResult(DAO[] global)
		{
			TG tResults = new ThrowlessResolutionJAO(global);
			return tResults;
		}

		/// <summary>
		/// Builds the XCS from lQueryDef's statements and calls E() at once, so the root link's
		/// slices are fetched before returning; later links are fetched as the reader reaches them.
		/// </summary>
		private TG composeSliced(XMu lQueryDef, DqS lAdditionalFilters, int behavior, XiJ op, bool asyncSuppressed)
		{
			XCS lAsyncResult = new XCS(lQueryDef.U(), this.otherDataSource, this.otherDataSourceReader, lAdditionalFilters, behavior, op, asyncSuppressed);
			lAsyncResult.E();
			return lAsyncResult;
		}

		/// <summary>
		/// Wraps the whole multi-statement as one DPr and resolves it without the nn() argument
		/// that the single push uses. op.Or().nm().i builds the result; composePhysical treats a
		/// null return as failure.
		/// </summary>
		private TG composeVertically(XMu lQueryDef, DqS lAdditionalFilters, int behavior, XiJ op, bool asyncSuppressed)
		{
			XYh lResolvedQuery = this.otherDataSourceReader.PY(op.Or().nC(), new DPr((Duf)lQueryDef), null);
			TG lResult = op.Or().nm().i((uA)lResolvedQuery, lAdditionalFilters, behavior, this.otherDataSourceReader, this.otherDataSourceReader.mB());
			return lResult;
		}

		/// <summary>
		/// Both helpers fetch the distinct key op.tu offers for the definition; this one calls
		/// c(op) on it, processDistinctLocally calls i(constraints). Both return null when op.tu
		/// has no key.
		/// </summary>
		private Xiz prepareDistinctLocally(DPY def, XiJ op)
		{
			Xiz lDistinctKey = op.tu(def);
			if (lDistinctKey != null)
			{
				lDistinctKey.c(op);
			}
			return lDistinctKey;
		}

		private Xiz processDistinctLocally(DPY preservation, XiJ op, XiS constraints)
		{
			Xiz lDistinctKey = op.tu(preservation);
			if (lDistinctKey != null)
			{
				lDistinctKey.i(constraints);
			}
			return lDistinctKey;
		}

		protected bool i()
		{
			bool retVal = this.alternativeRowHashing;
			return retVal;
		}

		/// <summary>
		/// Runs a view-like definition. Its object-level conditions (tP) become DqX filters used
		/// for every fetch in place of constraints. If ON() holds, a distinct key is attached and
		/// the reader is told the push handles the operation. An XMY whose kt() is false goes
		/// straight to otherDataSource with DefaultBehavior; one with kt() true is marked as
		/// handled. The other cases go to the reader's fq with the caller's behavior.
		/// </summary>
		protected TG J(DPY preservation, XiS constraints, int behavior, XiJ op)
		{
			DqS lObjectLevelConditions = new DqS();
			DkO<DLn> conditionEnumerator = preservation.tP().b();
			try
			{
				while (conditionEnumerator.MoveNext())
				{
					DLn olc = conditionEnumerator.Current;
					DqX condition = new DqX(olc.E(), olc.K(), olc.y());
					lObjectLevelConditions.Add(condition);
				}
			}
			finally
			{
				if (conditionEnumerator != null)
				{
					((IDisposable)conditionEnumerator).Dispose();
				}
			}

			XYh query = this.otherDataSourceReader.PY(op.Or().nC(), new DPr((Duf)preservation), null);

			bool pushHandledOperation = false;
			if (this.ON())
			{
				Xiz lKey = (constraints == null) ? this.prepareDistinctLocally(preservation, op) : this.processDistinctLocally(preservation, op, constraints);
				if (lKey != null)
				{
					query.eC(lKey);
				}
				pushHandledOperation = true;
			}
			else if (preservation is XMY)
			{
				if (!((XMY)preservation).kt())
				{
					if (XCE.bxh)
					{
						XCE.N("*** Part of the mocked query pushed directly to provider  -> \n\t" + preservation);
					}
					TG lResultTable = this.otherDataSource.fP(query, lObjectLevelConditions, DefaultBehavior);
					return lResultTable;
				}
				else
				{
					pushHandledOperation = true;
				}
			}

			TG result = this.otherDataSourceReader.fq(query, lObjectLevelConditions, behavior, pushHandledOperation);
			return result;
		}

		/// <summary>
		/// Starts a read: the result gets the Xkz.byq hint through PS, and lI is allowed to pull
		/// rows.
		/// </summary>
		protected override void tj(TG obj)
		{
			obj.PS(Xkz.byq);
			this.isReading = true;
		}

		/// <summary>
		/// Fills row with one XnA per schema column for the row Pr just advanced to, and returns
		/// that same row object. It returns null, and stops further reads, when there is no result,
		/// no read in progress or no next row.
		/// </summary>
		protected override XiS lI(TG resultTable, XiS row)
		{
			DAO[] columns;
			int i;
			XiS lAdditionalFilters;
			if ((resultTable == null) || (!this.isReading) || !resultTable.Pr())
			{
				this.isReading = false;
				lAdditionalFilters = null;
			}
			else
			{
				columns = resultTable.PB();
				i = 0;
				while (i < columns.Length)
				{
					row.Ce(new XnA(resultTable.PG(i), columns[i].tZ(), this.alternativeRowHashing));
					i++;
				}
				lAdditionalFilters = row;
			}

			return lAdditionalFilters;
		}

		/// <summary>
		/// Vt(-1) must succeed before Sk() gives the absolute row index; otherwise -1 is returned.
		/// The TG must be a qL or the cast throws.
		/// </summary>
		protected override int tq(TG lRecordset)
		{
			int lCurrentAbsoluteRowIndex;
			if (((qL)lRecordset).Vt(-1))
			{
				lCurrentAbsoluteRowIndex = ((qL)lRecordset).Sk();
			}
			else
			{
				lCurrentAbsoluteRowIndex = -1;
			}
			return lCurrentAbsoluteRowIndex;
		}

		/// <summary>
		/// Works like tq, but also requires Sr() first. Only on success does it mark a read in
		/// progress, so lI resumes pulling rows.
		/// </summary>
		protected override int tI(TG lRecordset)
		{
			int lCurrentAbsoluteRowIndex;
			if (((qL)lRecordset).Sr() && ((qL)lRecordset).Vt(-1))
			{
				this.isReading = true;
				lCurrentAbsoluteRowIndex = ((qL)lRecordset).Sk();
			}
			else
			{
				lCurrentAbsoluteRowIndex = -1;
			}
			return lCurrentAbsoluteRowIndex;
		}

		protected override void lZ(TG results, qh rootTObjectFormatter)
		{
			results.PH(rootTObjectFormatter);
		}

		/// <summary>
		/// A row-less result that only carries a schema: row reads report no rows, cells are null,
		/// Pq is 0 and Pj is the column count. The constructor drops columns whose IsPseudoColumn
		/// property XPr.J matches "true", so five columns with one such column leave four. It keeps
		/// the given array when none is dropped and uses an empty array for null.
		/// </summary>
		private sealed class ThrowlessResolutionJAO : TG
		{
			private DAO[] lResultSchema;

			public ThrowlessResolutionJAO(DAO[] tResults)
			{
				this.lResultSchema = tResults;
				if (tResults == null)
				{
					this.lResultSchema = new DAO[0];
				}
				else
				{
					DCO<DAO> lDaoList = new DCO<DAO>();
					foreach (DAO dao in tResults)
					{
						if (XPr.J(dao.Hn("IsPseudoColumn"), "true"))
						{
							continue;
						}
						lDaoList.Add(dao);
					}
					if (lDaoList.Ck() < this.lResultSchema.Length)
					{
						this.lResultSchema = lDaoList.U(typeof(DAO));
					}
				}
			}
			public bool PY()
			{
				bool isNotEmpty = false;
				return isNotEmpty;
			}
			public bool Pr()
			{
				bool lHasMore = false;
				return lHasMore;
			}
			public bool PS(int hint)
			{
				bool lSuccess = false;
				return lSuccess;
			}
			public void PA()
			{
			}
			public DAO[] PB()
			{
				DAO[] recordset = this.lResultSchema;
				return recordset;
			}
			public object PG(int CI)
			{
				object lNonOptionalCellValue = null;
				return lNonOptionalCellValue;
			}
			public object fq(int CI, int rowOffset)
			{
				object lCellValue = null;
				return lCellValue;
			}
			public int Pj()
			{
				int lCount = this.lResultSchema.Length;
				return lCount;
			}
			public int Pq()
			{
				int lResultSetSize = 0;
				return lResultSetSize;
			}
			public void PH(qh valueBlender)
			{
			}
		}
	}

	/// <summary>
	/// Result that unites several slice queries. The constructor packs definitions into a chain of
	/// ResultLinks, at most maxDefinitions per link, and only the root link may detect key columns.
	/// E() fetches the root, and Pr walks each link's rows before N() frees them and fetches the
	/// next link. For example, 25 definitions with a limit of 10 give links of 10, 10 and 5.
	/// </summary>
	internal sealed class XCS : TG
	{
		/// <summary>
		/// Static and shared by all instances: when set, slices that are not async-suppressed go
		/// through the reader's fq instead of the data source.
		/// </summary>
		public static bool S = false;
		/// <summary>
		/// Milliseconds per unit of SliceQueue's wait timeout; with take()'s unit of 1, the default
		/// waits at most 1000 ms before checking again.
		/// </summary>
		public static int bwx = 1000;

		/// <summary>
		/// lRoot is the first link. lTarget is the link being read; it is null before E() and after
		/// the last link.
		/// </summary>
		private ResultLink lRoot, lTarget;
		/// <summary>
		/// One formatter shared by all links turns source rows into stored rows; PA clears it.
		/// </summary>
		private XYf rootTObjectFormatter;
		public XCS(DCO<DPY> batch, iO otherDataSource, XCv otherDataSourceReader, DqS lAdditionalFilters, int behavior, XiJ op, bool asyncSuppressed)
		{
			this.currentRsIndex = 1;
			this.rootTObjectFormatter = new XYf(op.Or());
			lRoot = new ResultLink(otherDataSource, otherDataSourceReader, lAdditionalFilters, behavior, op, asyncSuppressed, true);

			ResultLink chain = lRoot;
			XvM<DPY> definitionEnumerator = batch.N();
			try
			{
				while (definitionEnumerator.MoveNext())
				{
					DPY def = definitionEnumerator.Current;
					// A full link refuses the definition, so a new link is appended and takes it.
					// With maxDefinitions of zero or less, a link never refuses.
					if (!chain.addResultDefinition(def))
					{
						chain = chain.addResultLink(new ResultLink(otherDataSource, otherDataSourceReader, lAdditionalFilters, behavior, op, asyncSuppressed, false));
						chain.addResultDefinition(def);
					}
				}
			}
			finally
			{
				if (definitionEnumerator != null)
				{
					((IDisposable)definitionEnumerator).Dispose();
				}
			}
		}

		private int currentRsIndex;
		public bool PY()
		{
			bool lIsNotEmpty = false;
			return lIsNotEmpty;
		}
		public bool Pr()
		{
			// Rows of the current link come first. When they run out, N() moves on, so links that
			// fetched nothing are passed over until a row is found or the chain ends.
			while (lTarget != null)
			{
				if (lTarget.moveNextRow()) //drain current result first
				{
					return true;
				}
				if (!this.N())
				{
					return false;
				}
			}
			return false;
		}
		public bool PS(int hint)
		{
			// Only hint -1 is honored, and it rewinds to the root link; any other hint returns
			// false.
			if (hint == -1)
			{
				return this.E();
			}
			return false;
		}
		public void PA()
		{
			this.rootTObjectFormatter.Clear();
			ResultLink iter = lRoot;
			while (iter != null)
			{
				iter.close();
				iter = iter.getNext();
			}
		}
		private DAO[] lResultSchema = null;
		/// <summary>
		/// The schema is the root link's, set when its first slice result is collected. A null
		/// schema, as when no root slice was collected, is looked up again on the next call.
		/// </summary>
		public DAO[] PB()
		{
			DAO[] repository;
			if (lResultSchema != null)
			{
				repository = lResultSchema;
			}
			else
			{
				lResultSchema = lRoot.getSchema();
				repository = lResultSchema;
			}
			return repository;
		}

		/// <summary>
		/// Reads the current row of lTarget; valid only after Pr has returned true.
		/// </summary>
		public object PG(int CI)
		{
			object lCellValue = lTarget.getColumnData(CI);
			return lCellValue;
		}
		public object fq(int CI, int rowOffset)
		{
			object result = lTarget.getColumnData(CI, rowOffset);
			return result;
		}
		/// <summary>
		/// Reports 0 until PB has found a schema.
		/// </summary>
		public int Pj()
		{
			int lResultSchemaSize = this.lResultSchema == null ? 0 : this.lResultSchema.Length;
			return lResultSchemaSize;
		}
		public int Pq()
		{
			int followingSize = 0;
			ResultLink firstChainLink = lRoot;
			while (firstChainLink != null)
			{
				followingSize = firstChainLink.getRowCount();
				firstChainLink = firstChainLink.getNext();
			}
			int totalSize = followingSize;
			return totalSize;
		}
		public void PH(qh foresighted)
		{
			for (ResultLink scrap = lRoot; scrap != null; scrap = scrap.getNext())
			{
				scrap.accept(foresighted);
			}
		}
		/// <summary>
		/// Restarts at the root link and fetches it again if its rows were cleared. It returns
		/// false only when there is no root.
		/// </summary>
		public bool E()
		{
			lTarget = lRoot;

			bool lSuccess = ((lRoot != null) && lRoot.readTabularLayout(this.rootTObjectFormatter));
			return lSuccess;
		}

		/// <summary>
		/// Drops the finished link's rows before moving on, so only the link being read keeps rows.
		/// nextLink also passes the root's key mask along.
		/// </summary>
		public bool N()
		{
			lTarget.clearRows();
			lTarget = lTarget.nextLink();

			bool lSuccess = ((lTarget != null) && lTarget.readTabularLayout(this.rootTObjectFormatter));
			return lSuccess;
		}
		/// <summary>
		/// One link of the chain. It holds up to maxDefinitions slice definitions, fetches them all
		/// the first time it is read, and buffers their formatted rows until cleared.
		/// </summary>
		private sealed class ResultLink
		{
			private XCv reader;
			private iO source;
			private DqS filters;
			private int behavior;
			private XiJ op;
			private DAO[] schema;

			private ResultLink next;
			private bool asyncSuppressed;
			/// <summary>
			/// When false, a BL that nG.BW matches to DXD makes fetchSlice return null instead of
			/// failing.
			/// </summary>
			private bool throwsKeyNotFound;
			/// <summary>
			/// Taken from the reader's dynamic options when present; when true, each slice gets its
			/// own thread instead of a sequential loop.
			/// </summary>
			private bool sliceAsynchronously;
			private DCO<DPY> definitions = new DCO<DPY>();

			private DCO<XiS> rows = new DCO<XiS>();
			private bool exhausted = false;
			/// <summary>
			/// Marks the schema columns passed to formatter.N for rows from different slices; null
			/// means every row goes through formatter.L. Computed on the root and copied to later
			/// links by nextLink.
			/// </summary>
			private int[] keyMask = null;
			/// <summary>
			/// Only the root link is created with this set, and detectKeyColumns clears it after
			/// its single run.
			/// </summary>
			private bool addKeyColumns = false;
			private int rowIndex = -1;
			/// <summary>
			/// Defaults to 10 definitions per link and is replaced by the dynamic options' F();
			/// zero or less removes the limit.
			/// </summary>
			private int maxDefinitions = 10;


			public ResultLink(iO otherDataSource, XCv otherDataSourceReader, DqS lAdditionalFilters, int behavior, XiJ op, bool asyncSuppressed, bool addKeyColumns)
			{
				this.reader = otherDataSourceReader;
				this.source = otherDataSource;

				this.filters = lAdditionalFilters;
				this.behavior = behavior;
				this.op = op;

				this.asyncSuppressed = asyncSuppressed;
				this.addKeyColumns = addKeyColumns;
				XYX lDynamicOptions = this.reader.mq();
				if (lDynamicOptions != null)
				{
					this.sliceAsynchronously = lDynamicOptions.Q();
					this.maxDefinitions = lDynamicOptions.F();
				}
				this.throwsKeyNotFound = this.reader.mB().uf("ThrowsKeyNotFound", false);
				this.next = null;
			}

			/// <summary>
			/// Keeps the key mask only when the result's key column count equals the source table's
			/// declared key count. Starting at def.CB(), each table where Dv() holds is passed over
			/// to M().W(), and the first other table's key columns are counted from the reader's
			/// metadata. Two key columns over a table declaring two keep the mask. A table
			/// declaring three, or a schema with none, drops it.
			/// </summary>
			private void detectKeyColumns(DPY def)
			{
				if (!this.addKeyColumns)
				{
					return;
				}
				this.keyMask = new int[this.schema.Length];
				int keyCount = 0;
				for (int j = 0; j < this.schema.Length; j++)
				{
					if (this.schema[j].eC())
					{
						this.keyMask[j] = 1;
						keyCount++;
					}
				}
				if (keyCount > 0)
				{
					int sourceKeyCount = 0;
					DPf table = def.CB();
					un kOptions = this.reader.mB();
					while (table != null)
					{
						if (!table.Dv())
						{
							DAO[] tableColumns = ((uB)kOptions).fZ(table.h(), table.X(), table.i());
							foreach (DAO column in tableColumns)
							{
								if (column.eC())
								{
									sourceKeyCount++;
								}
							}
						}
						table = table.Dv() ? table.M().W() : null;
					}
					if (keyCount != sourceKeyCount)
					{
						this.keyMask = null;
					}
				}
				else
				{
					this.keyMask = null;
				}
				this.addKeyColumns = false;
			}

			/// <summary>
			/// Runs one slice through one of three routes: the reader's fP when async is
			/// suppressed, the reader's fq when XCS.S is set, otherwise the data source via
			/// pushSlice. A BL that nG.BW matches to DXD yields null, which fetchSync skips, unless
			/// ThrowsKeyNotFound is on. Any other BL is thrown again. In async mode this runs on
			/// worker threads.
			/// </summary>
			private TG fetchSlice(DPY def, int sliceIndex)
			{
				XYh lResolvedQuery = this.reader.PY(this.op.Or().nC(), new DPr((Duf)def), this.op.Or().nn());
				TG lResults;
				try
				{
					if (this.asyncSuppressed)
					{
						lResults = this.reader.fP(lResolvedQuery, this.filters, this.behavior);
					}
					else if (XCS.S)
					{
						lResults = this.reader.fq(lResolvedQuery, this.filters, this.behavior, false);
					}
					else
					{
						lResults = this.pushSlice(lResolvedQuery, sliceIndex);
					}
				}
				catch (BL ex)
				{
					bool isExpected = nG.BW(ex, typeof(DXD));
					if (isExpected && !this.throwsKeyNotFound)
					{
						return null;
					}
					throw ex;
				}
				return lResults;
			}

			/// <summary>
			/// The first result collected fixes the link's schema and, on the root, its key mask;
			/// later slices are not checked against it. With a mask, formatter.N receives the
			/// result and the mask, and a null return adds no row. The slice result is always
			/// closed, even when formatting throws.
			/// </summary>
			private void collectRows(DPY def, TG d, XYf formatter)
			{
				try
				{
					if (this.schema == null)
					{
						this.schema = d.PB();
						detectKeyColumns(def);
						if (XCE.bxh)
						{
							if (this.keyMask != null)
							{
								Xvz key = new Xvz();
								for (int B = 0; B < this.schema.Length; B++)
								{
									if (this.schema[B].eC())
									{
										if (key.U() > 0)
										{
											key.nZ("|");
										}
										key.nZ(this.schema[B].tI());
									}
								}
								System.Console.Out.WriteLine("*** Sliced result set will be grouped by key value: " + key + " ***");
							}
							else
							{
								System.Console.Out.WriteLine("*** Sliced result set will be fully united [unknown key value to group by] ***");
							}
						}
					}
					while (d.Pr())
					{
						XiS lResultRow;
						if (this.keyMask != null)
						{
							lResultRow = formatter.N(d, this.keyMask);
							if (lResultRow == null)
							{
								continue;
							}
						}
						else
						{
							lResultRow = formatter.L(d);
						}
						this.rows.Add(lResultRow);
					}
				}
				finally
				{
					d.PA();
				}
			}

			/// <summary>
			/// Fetches and collects slices in definition order on the calling thread. A null slice
			/// is skipped, and the first exception stops the loop.
			/// </summary>
			private void fetchSync(XYf formatter)
			{
				int i = 0;
				while (i < this.definitions.Ck())
				{
					DPY def = this.definitions.Ge(i);
					TG d = this.fetchSlice(def, i);
					if (d != null)
					{
						this.collectRows(def, d, formatter);
					}
					i++;
				}
			}

			/// <summary>
			/// Starts one thread per definition, then collects each slice on this thread in
			/// completion order. Row order therefore follows which slice finished first, and the
			/// shared formatter is used by one thread only. Fetch or collect failures are gathered
			/// while the remaining slices are still collected. At the end they are raised as one
			/// Exception listing each message, or ToString when there is none, on its own line.
			/// </summary>
			private void fetchAsync(XYf formatter)
			{
				SliceQueue kState = new SliceQueue();
				int i = 0;
				while (i < this.definitions.Ck())
				{
					kState.start(new SliceTask(i, this.definitions.Ge(i), this));
					i++;
				}
				DCO<Exception> errors = null;
				while (true)
				{
					SliceTask stateContext = kState.take();
					if (stateContext == null)
					{
						break;
					}
					try
					{
						if (stateContext.getException() != null)
						{
							throw stateContext.getException();
						}
						this.collectRows(stateContext.getDefn(), stateContext.getTResult(), formatter);
					}
					catch (Exception ex)
					{
						if (errors == null)
						{
							errors = new DCO<Exception>();
						}
						errors.Add(ex);
					}
				}
				if (errors != null)
				{
					Xvz msg = new Xvz();
					XvM<Exception> exceptionEnumerator = errors.N();
					try
					{
						while (exceptionEnumerator.MoveNext())
						{
							Exception error = exceptionEnumerator.Current;
							string lMessage = error.Message;
							msg.nZ(lMessage == null ? error.ToString() : lMessage).nZ("\n");
						}
					}
					finally
					{
						if (exceptionEnumerator != null)
						{
							((IDisposable)exceptionEnumerator).Dispose();
						}
					}
					throw new Exception(msg.ToString());
				}
			}

			/// <summary>
			/// Fetches only when the link holds no rows and has not come back empty before. A fetch
			/// that yields no rows sets exhausted so it is never repeated, while links whose rows
			/// were cleared fetch again.
			/// </summary>
			private void ensureFetched(XYf formatter)
			{
				if (this.rows.Ck() > 0 || this.exhausted)
				{
					return;
				}
				if (XCE.bxh)
				{
					XCE.N("*** Slicing " + (this.sliceAsynchronously ? "asynchronously" : "synchronously") + " ***");
				}
				if (this.sliceAsynchronously)
				{
					this.fetchAsync(formatter);
				}
				else
				{
					this.fetchSync(formatter);
				}
				this.exhausted = this.rows.Ck() == 0;
			}

			private TG pushSlice(uA lResolvedQuery, int sliceIndex)
			{
				if (XCE.bxh)
				{
					XCE.N("*** Pushed query slice (" + sliceIndex + ") *** " + lResolvedQuery.lV().p().U());
				}
				TG lResult = this.source.fP(lResolvedQuery, this.filters, this.behavior);
				return lResult;
			}

			public void clearRows()
			{
				this.rows.Clear();
			}
			public ResultLink addResultLink(ResultLink lNext)
			{
				this.next = lNext;
				ResultLink lAdditionalFilters = this.next;
				return lAdditionalFilters;
			}
			public ResultLink getNext()
			{
				ResultLink lResult = this.next;
				return lResult;
			}
			public bool addResultDefinition(DPY def)
			{
				bool lSuccess;
				if (this.maxDefinitions <= 0 || (this.definitions.Ck() < this.maxDefinitions))
				{
					this.definitions.Add(def);
					lSuccess = true;
				}
				else
				{
					lSuccess = false;
				}
				return lSuccess;
			}
			/// <summary>
			/// Resets rowIndex to -1 so the first moveNextRow lands on row 0. It always returns
			/// true, even for an empty link.
			/// </summary>
			public bool readTabularLayout(XYf formatter)
			{
				this.ensureFetched(formatter);
				this.rowIndex = -1;

				bool lSuccessfullyIterated = true;
				return lSuccessfullyIterated;
			}
			public bool moveNextRow()
			{
				int lProjectedIndex = this.rowIndex + 1;
				bool lSuccess;
				if (lProjectedIndex < this.rows.Ck())
				{
					this.rowIndex++;
					lSuccess = true;
				}
				else
				{
					lSuccess = false;
				}
				return lSuccess;
			}
			public void close()
			{
				this.clearRows();
			}
			public DAO[] getSchema()
			{
				DAO[] lColumns = this.schema;
				return lColumns;
			}
			public void accept(qh committer)
			{
			}
			public object getColumnData(int CI)
			{
				object lCellEntry;
				if (this.rowIndex < this.rows.Ck())
				{
					lCellEntry = this.rows.Ge(this.rowIndex).Ge(CI).eD();
				}
				else
				{
					lCellEntry = null;
				}
				return lCellEntry;
			}
			public object getColumnData(int CI, int rowOffset)
			{
				object columnData = getColumnData(CI);
				return columnData;
			}
			public int getRowCount()
			{
				int result = this.rows.Ck();
				return result;
			}
			/// <summary>
			/// Hands this link's key mask to the next link before that link reads, since only the
			/// root computes one.
			/// </summary>
			public ResultLink nextLink()
			{
				ResultLink cloned;
				if (this.next != null)
				{
					this.next.keyMask = this.keyMask;
				}
				cloned = this.next;
				return cloned;
			}
			/// <summary>
			/// Carries one slice's definition, result and exception between its worker thread and
			/// the collecting thread. attach must set the queue before run starts.
			/// </summary>
			private sealed class SliceTask
			{
				private int sliceIndex;
				private DPY definition;
				private ResultLink owner;
				private SliceQueue queue;

				private TG result = null;
				private Exception error = null;
				public SliceTask(int lSliceIndex, DPY def, ResultLink peer)
				{
					this.sliceIndex = lSliceIndex;
					this.definition = def;
					owner = peer;
				}

				/// <summary>
				/// Any exception is stored instead of thrown, so complete always runs and take()
				/// never waits on a task that died.
				/// </summary>
				public void run()
				{
					try
					{
						result = owner.fetchSlice(definition, sliceIndex);
					}
					catch (Exception ex)
					{
						error = ex;
					}
					queue.complete(this);
				}

				public Exception getException()
				{
					Exception lError = error;
					return lError;
				}
				public DPY getDefn()
				{
					DPY def = definition;
					return def;
				}
				public TG getTResult()
				{
					TG match = result;
					return match;
				}
				public void attach(SliceQueue provider)
				{
					queue = provider;
				}
			}

			/// <summary>
			/// Counts started tasks and hands back finished ones. start raises pending under the
			/// lock before the thread starts, so take() cannot return null while a task is still
			/// running. take() lowers pending once per task returned and returns null after every
			/// started task has been taken.
			/// </summary>
			private sealed class SliceQueue
			{
				private static void waitOn(object z, int timeout)
				{
					// Monitor.Wait takes milliseconds, so a timeout of 1 with the default bwx of
					// 1000 waits up to one second.
					int totalTime = timeout * XCS.bwx;
					System.Threading.Monitor.Wait(z, totalTime);
				}

				private static void signal(object z)
				{
					System.Threading.Monitor.Pulse(z);
				}
				public void start(SliceTask s)
				{
					s.attach(this);
					System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(s.run));
					lock (this.sync)
					{
						this.pending++;
					}
					t.Start();
				}

				public SliceTask take()
				{
					SliceTask R;
					lock (this.sync)
					{
						if (this.pending > 0)
						{
							try
							{
								while (this.completed.Count == 0)
								{
									// Wait releases sync while blocked, letting complete enqueue
									// and pulse from a worker thread. The loop checks the queue
									// again after each pulse or timeout.
									waitOn(this.sync, 1);
								}
								R = this.completed.Dequeue();
							}
							finally
							{
								this.pending--;
							}
						}
						else
						{
							R = null;
						}
					}
					return R;
				}

				/// <summary>
				/// Enqueues and pulses under the lock that take() waits on, so a completion cannot
				/// slip between take()'s check and its wait.
				/// </summary>
				public void complete(SliceTask S)
				{
					lock (this.sync)
					{
						this.completed.Enqueue(S);
						signal(this.sync);
					}
				}

				private object sync = new object();
				private int pending = 0;
				private System.Collections.Generic.Queue<SliceTask> completed = new System.Collections.Generic.Queue<SliceTask>();
			}
		}
	}
}
