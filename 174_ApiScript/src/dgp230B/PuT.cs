/*
 * Carries out an UPDATE command along one of three routes chosen by the mode code in base.G. Code
 * 0 hands the command to U(). Otherwise a query is prepared and its rows are either staged into a
 * bulk operation and applied with one UPDATE ... (SELECT ...) text, or turned into one
 * parameterized UPDATE per row keyed on that row's values. MM validates columns against the schema
 * info cached in bnn and assigns base.G. NV yields the codes 0, 1 and 2 and is the only place that
 * sets hasMultipleUpdates, which selects the multiple-update versions of preparation and execution
 * in Ms. AH caches the update column list in updateColumns.
 */
using System;
using System.Data;
using System.Data.Common;

using jQB = dgp230B.PTk<dgp230B.PTG>;
using dgp230B;

namespace dgp230B
{ 
  internal class PuT : PuH
  {
      /// <summary>
      /// Passed to each column's TQ in NV. A column whose TQ result passes Ga.uF with default false
      /// joins the usedColumns list that CanUseBulkUpdate counts. This static string is separate
      /// from the inherited base.G that Ms branches on.
      /// </summary>
      public static String G = "IsValidInWhere";
      /// <summary>
      /// Set to true by NV when a criteria entry's value is a PLX or PLb. Nothing here resets it,
      /// and Ms uses it to pick the multiple-update preparation and executors.
      /// </summary>
      private bool hasMultipleUpdates = false;
      /// <summary>
      /// Filled on the first AH call and reused afterwards; null means not yet resolved.
      /// </summary>
      private jQB updateColumns;

      #region Constructor
      public PuT()
      {
          C = jWG.UPDATE;
      }
      #endregion

      #region ProcessCommand()
      /// <summary>
      /// Code 0 goes to U(). Any other code prepares a query first; its rows go to the bulk
      /// executor when the code is 1 and to the per-row executor for any other value. NT is called
      /// on the prepared eD in finally, so it runs even when execution throws.
      /// </summary>
      protected internal override eD Ms()
      {
          eD result;
          if (base.G == 0)
          {
              result = U();
          }
          else if (hasMultipleUpdates)
          {
              eD iRunnableQuery = null;
              try
              {
                  // Selects the column-reference key values and the wR() columns; its rows feed
                  // both multiple-update executors.
                  iRunnableQuery = PrepareMultipleUpdate();
                  if (base.G == 1)
                  {
                      result = MultipleUpdateBulkExecute(iRunnableQuery);
                  }
                  else
                  {
                      result = ExecuteMultipleUpdateStatements(iRunnableQuery, null);
                  }
              }
              finally
              {
                  if (iRunnableQuery != null)
                  {
                      iRunnableQuery.NT();
                  }
              }
          }
          else
          {
              eD iRunnableQuery = null;
              try
              {
                  // The result columns of this query become the WHERE terms of the per-row
                  // statements, or the staged rows of the bulk path.
                  iRunnableQuery = PrepareUpdate();
                  if (base.G == 1)
                  {
                      result = BulkExecute(iRunnableQuery);
                  }
                  else
                  {
                      result = ExecuteStatements(iRunnableQuery, null);
                  }
              }
              finally
              {
                  if (iRunnableQuery != null)
                  {
                      iRunnableQuery.NT();
                  }
              }
          }

          return result;
      }
      #endregion

      #region validateState
      /// <summary>
      /// Checks if the statement is in a valid state for processing the query.
      /// </summary>
      protected internal override void Mx()
      {
          base.Mx();

          // Throws only when s is true, bni.bK(Zy.j) is false and C.fX() is not null; if any of
          // these fails, the check passes.
          if (s == true && !bni.bK(Zy.j) && ((RZ)this).C.fX() != null)
          {
              throw Zc.q("UpdateStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "UPDATE" });
          }
      }
      #endregion
      #region precompute
      protected internal override void MM()
      {
          string[] isWritable;
          bool nullableCheckEnabled;

          // All of the preparation below is skipped when bni.ix() is true.
          if (!bni.ix())
          {
              ((RZ)this).y();
              // M is replaced with U()'s result only when MA allows it; NV and the statement
              // builders read M later.
              if (MA())
              {
                  this.M = ((RZ)this).U();
              }

              // Schema info is fetched once into bnn and reused later by ValidateKeyColumns in NV.
              if (null == bnn)
              {
                  bnn = bni.Nd(((RZ)this).C.X());
              }

              // Column validation runs only when uZ returns a non-empty array of constraint names
              // for ALTER.
              isWritable = bni.uZ(jWG.ALTER, new string[] { "ReadOnly" });
              if (isWritable != null && isWritable.Length > 0)
              {
                  ValidateColumns(bni, ((RZ)this).C.fX(), bnn, isWritable);
              }

              if (bnq)
              {
                  o();
              }

              // When the USAGE capability holds and u has no entries, PuH.f receives the fX()
              // query and the CT columns of q().
              if (bni.we(jWG.USAGE, false))
              {
                  jPW parameters = this.u;
                  if (parameters != null && parameters.m() == 0)
                  {
                      PuH.f((PHR)((RZ)this).C.fX(), CT(q()));
                  }
              }

              // With AllowNonKeyColumnInWhereClause at its default of true, base.G gets X()'s
              // result. When the option is false, base.G is not assigned here, and m(C) runs only
              // if the cT check built from bnn and U() accepts C.
              nullableCheckEnabled = bni.uQ("AllowNonKeyColumnInWhereClause", true);
              if (!nullableCheckEnabled) {
                  if (bnn == null)
                  {
                      bnn = bni.Nd(((RZ)this).C.X());
                  }

                  if (new cT(bnn, ((RZ)this).U(), true).wZ(((RZ)this).C))
                  {
                      m(((RZ)this).C);
                  }
              } else {
                  base.G = X();
              }
          }
      }

      public override bool MA()
      {
          // Adds nothing to the base result.
          bool result = base.MA();
          return result;
      }
      public override void Cx(Pcu s)
      {
          base.Cx(s);
      }

      protected internal override bool AK()
      {
          // True only when C, its fX() query and that query's f() are all present; Au tests the
          // same chain.
          return ((RZ)this).C != null && ((RZ)this).C.fX() != null && ((RZ)this).C.fX().f() != null;
      }

      /// <summary>
      /// Returns AY() of the f() entry, or null when any link of the chain is missing, so callers
      /// must handle null.
      /// </summary>
      protected internal override PcF Au()
      {
          if (((RZ)this).C != null && ((RZ)this).C.fX() != null && ((RZ)this).C.fX().f() != null)
          {
              PcH row = ((RZ)this).C.fX().f();
              return row.AY();
          }
          else
          {
              return null;
          }
      }

      protected internal override bool Aw()
      {
          // True when Ga.uQ("General", bP(TRANSACTION)) holds, or when Ga.ul finds "BULK_UPDATE"
          // in the bQ value for C.X().
          return Ga.uQ("General", bni.bP(jWG.TRANSACTION)) || Ga.ul(bni.bQ(((RZ)this).C.X()), "BULK_UPDATE");
      }

      /// <summary>
      /// Builds the set-based text run after rows were staged. The column list starts with z's text
      /// for fwColumnData, then adds ", [name]" for each column, taking a() when Ga.UG(sO()) holds
      /// and sO() otherwise. The same list is used for both the UPDATE target and the SELECT.
      /// </summary>
      protected internal override String NQ(jQB fwColumnData, jWj[] allColumns)
      {
          PHF oDataHelper = PHF.E();
          String columnNameString = oDataHelper.z(fwColumnData);
          vkk dataSourceQuery = new vkk(columnNameString);

          foreach (jWj column in allColumns)
          {
              dataSourceQuery.PV(", [").PV(Ga.UG(column.sO()) ? column.a() : column.sO()).PV("]");
          }
          // The list is captured before the builder is reused via D(0) for the full statement.
          columnNameString = dataSourceQuery.ToString();
          dataSourceQuery.D(0);

          // Example: if z yields "[id]" and allColumns are name and age, the text reads UPDATE
          // <YL(M)> ([id], [name], [age]) (SELECT [id], [name], [age] FROM <YL(PNy.p(M))>).
          String sSubtableWithHash = oDataHelper.YL(this.M);
          dataSourceQuery.PV("UPDATE ").PV(sSubtableWithHash).PV(" (").PV(columnNameString).PV(") ")
                .PV("(SELECT ").PV(columnNameString).PV(" FROM ")
                .PV(oDataHelper.YL(PNy.p(this.M))).PV(")");

          return dataSourceQuery.ToString();
      }

      /// <summary>
      /// Returns 0, 1 or 2, the codes Ms distinguishes. The tests below run in order and the first
      /// return wins.
      /// </summary>
      protected internal override int NV(FR iProvider, PHR statementStructure)
      {
          // A null M, or an M whose D() satisfies Ga.UG, gives 0.
          if (this.M == null || Ga.UG(this.M.D())) { return 0; }

          // With the SUBQUERY capability, 0 is returned when bS("in") holds or the WHERE tree of
          // statementStructure has no IN comparison, so only an IN-bearing WHERE goes on.
          if (bni.we(jWG.SUBQUERY, false))
          {
              if (bni.bS("in") || !ContainsInOperator(statementStructure.AQ()))
              {
                  return 0;
              }
          }

          Pku mode = bni.HK().jN(new jPb(((RZ)this).C, ((RZ)this).E, null, null));
          // A NONE result from HK().jN for C and E also gives 0.
          if (jPP.NONE == mode.xA())
          {
              return 0;
          }

          PNk query = ((RZ)this).C.fX();
          if (query != null)
          {
              jQB criteria = query.Al();
              if (criteria != null)
              {
                  // The scan runs in criteria order. The first PLX or PLb value sets
                  // hasMultipleUpdates and ends the scan. A Pca value met before any of those
                  // returns 0; a Pca after the first column reference is never seen.
                  for (int index = 0; index < criteria.m(); index++)
                  {
                      PTG column = criteria.f(index);
                      PTX expression = column.sN();
                      if (expression is PLX || expression is PLb)
                      {
                          hasMultipleUpdates = true;
                          break;
                      }
                      else if (expression is Pca)
                      {
                          return 0;
                      }
                  }
              }
          }

          jQB set = AH();
          jQB usedColumns = new jQB();

          // Columns of CT(iProvider) whose TQ(G) passes Ga.uF are collected as self-named PLX
          // entries; they act as keyColumns in CanUseBulkUpdate.
          jWj[] allColumns = CT(iProvider);
          foreach (jWj column in allColumns)
          {
              string columnName = column.a();
              if (Ga.uF(column.TQ(G), false))
              {
                  usedColumns.Add(new PLX(columnName, columnName));
              }
          }

          PTM keys = statementStructure.AQ();
          // The bulk check is skipped once hasMultipleUpdates is set. When the check passes,
          // ValidateKeyColumns can still throw Nv.X(405) before 0 is returned.
          if (!hasMultipleUpdates && CanUseBulkUpdate(keys, set, usedColumns))
          {
              if (bnn == null)
              {
                  bnn = bni.Nd(((RZ)this).C.X());
              }
              ValidateKeyColumns(((RZ)this).C.fX(), bnn);
              return 0;
          }

          // Aw repeats this same test first, so at the Aw call only its BULK_UPDATE test can still
          // yield 1; otherwise the result is 2.
          if (Ga.uQ("General", bni.bP(jWG.TRANSACTION)))
          {
              return 2;
          }
          else if (Aw())
          {
              return 1;
          }
          return 2;
      }

      protected internal override int AN()
      {
          // PbX.W(bni, 2) is cached in m. A result of 0 is not treated as cached, so W is called
          // again on the next call.
          if (m == 0)
          {
              m = PbX.W(bni, 2);
          }
          return m;
      }
      #endregion

      #region GETTERS
      /// <summary>
      /// On the first call, resolves a PkO through x.Ns and takes NT(q(), this). Later calls return
      /// the cached list, so later changes to q() are not picked up.
      /// </summary>
      protected internal virtual jQB AH()
      {
          if (updateColumns == null)
          {
              PkO Oc = (PkO)x.Ns(typeof(PkO));
              updateColumns = Oc.NT(q(), this);
          }
          return updateColumns;
      }

      /// <summary>
      /// Renders the L().fX() query together with keyColumns through a single PHF helper (J, p,
      /// X(null), then J()). ExecuteStatements appends " WHERE " and the per-row terms to this
      /// text.
      /// </summary>
      protected internal virtual string xA(jQB keyColumns)
      {
          PNk queryToProcess = this.L().fX();

          PHF oDataHelper = PHF.E();
          oDataHelper.J(queryToProcess);
          oDataHelper.p(keyColumns);
          oDataHelper.X(null);

          return oDataHelper.J();
      }

      /// <summary>
      /// An empty key list throws before any building. Otherwise the Pcc receives keyColumns via
      /// TC, then either the S() list of C.fX() via t when that list has entries or M via TT, then
      /// L().X().AQ() via TM when it is not null. The result is rendered with PHF.
      /// </summary>
      protected internal virtual string xs(jQB keyColumns)
      {
          if (keyColumns.m() == 0) throw new Exception("This update, delete or upsert operation requires a primary key.");

          PTM keyStructure = this.L().X().AQ();
          Pcc rootStatement = new Pcc(null); 
          rootStatement.TC(keyColumns);

          PNk query = ((RZ)this).C.fX();

          if (query != null && query.S() != null && query.S().m() > 0)
          {
              rootStatement.t(query.S());
          }
          else
          {
              rootStatement.TT(this.M);
          }

          if (keyStructure != null)
          {
              rootStatement.TM(keyStructure);
          }

          PHF oDataHelper = PHF.E();
          oDataHelper.q(rootStatement);
          return oDataHelper.J();
      }

      private bool ContainsInOperator(PTX node)
      {
          // Follows PTH nodes through both k() and c() and returns true at the first PTL whose
          // operator is PMa.IN. The operand of a PTL is not searched, and any other node,
          // including null, gives false.
          if (node is PTH)
          {
              PTH binary = (PTH)node;
              if (ContainsInOperator(binary.k()) || ContainsInOperator(binary.c()))
              {
                  return true;
              }
          }
          else if (node is PTL)
          {
              PTL unary = (PTL)node;
              if (unary.a() == PMa.IN)
              {
                  return true;
              }
          }
          return false;
      }

      #endregion

      #region PROCESS_COMMANDS
      private eD PrepareUpdate()
      {
          // The statement and parameters chosen by BuildUpdateStatement are passed to X; the eD
          // returned belongs to Ms, which calls NT on it.
          StatementWithParameters updateStatementToExecute = BuildUpdateStatement();
          eD Ot = X(updateStatementToExecute.Statement(), updateStatementToExecute.Parameters());

          return Ot;
      }

      private eD PrepareMultipleUpdate()
      {
          // Every PLX or PLb criteria value of C.X() is kept in criteria order; then each CT(q())
          // column with wR() set is added as a PLX bound to the table found for it.
          jQB keyColumns = new jQB();
          jQB criteria = ((RZ)this).C.X().Al();
          for (int i = 0; i < criteria.m(); i++)
          {
              PTX exp = criteria.f(i).sN();
              if (exp is PLX)
              {
                  keyColumns.Add((PLX)exp);
              }
              else if (exp is PLb)
              {
                  keyColumns.Add((PLb)exp);
              }
          }

          // updateColumns holds the columns to be set in the update query
          jWj[] updateColumns = CT(q());

          foreach (jWj updateColumn in updateColumns)
          {

              string columnName = updateColumn.a();
              if (updateColumn.wR())
              {
                  // A wR() column whose table cannot be found stops the command with the "does not
                  // exist" error, which names updateColumn.L().
                  PcF table = FindTable(updateColumn);

                  if (table == null)
                  {
                      String sFunction = "Update";
                      String sMsg = "The table [{0}] does not exist.";
                      Object[] arrayToFormatException = new Object[1];
                      arrayToFormatException[0] = updateColumn.L();
                      throw Zc.q(sFunction, sMsg, arrayToFormatException);
                  }

                  keyColumns.Add(new PLX(table, columnName, columnName));
              }
          }


          // xs throws if keyColumns is still empty here, that is, when there are no
          // column-reference criteria and no wR() columns.
          String s = xs(keyColumns);                                  


          eD Ot = X(Pcu.L(s), this.u);
          return Ot;
      }

      // traverse RFromQuery to find the table object
      private PcF FindTable(jWj incomingColumn)
      {
          // When S() has tables, each one is searched in order and the first hit is returned; null
          // comes back if none matches. With a null or empty list, only M is searched.
          PTk<PcF> fromQuerytables = ((RZ)this).C.fX().S();
          if (fromQuerytables != null && fromQuerytables.m() > 0)
          {
              for (int iterator = 0; iterator < fromQuerytables.m(); iterator++)
              {
                  PcF table = FindTableInSource(fromQuerytables.f(iterator), incomingColumn);
                  if (table != null)
                  {
                      return table;
                  }
              }
          }
          else
          {
              return FindTableInSource(this.M, incomingColumn);
          }
          return null;
      }

      private PcF FindTableInSource(PcF r, jWj column)
      {
          // Depth-first search. r matches when Ga.uQ holds for r.D() and column.L(); otherwise the
          // R() side of its h() join is searched, then r.i(). A null r ends that branch.
          if (r == null)
              return null;
          if (Ga.uQ(r.D(), column.L()))
              return r;

          PLM join = r.h();
          if (join != null && join.R() != null)
          {
              PcF table = FindTableInSource(join.R(), column);
              if (table != null)
                  return table;
          }

          if (r.i() != null)
          {
              PcF table = FindTableInSource(r.i(), column);
              if (table != null)
                  return table;
          }

          return null;
      }

      private StatementWithParameters BuildUpdateStatement()
      {
          // Takes a special route when AQ() is a single PTL with an IN operator over a PLX column
          // and the only update column has the same U(), compared with case-sensitive Equals. A
          // PLI operand goes to BuildValuesUpdate and a Pca operand to BuildSubqueryUpdate. Every
          // other shape, including an IN with another operand type, falls back to xs over all
          // update columns with parameters u.
          jQB myColumns = AH();
          PTM updatePlace = ((RZ)this).C.X().AQ();
          if (updatePlace != null && updatePlace is PTL && ((PTL)updatePlace).G() is PLX && ((PTL)updatePlace).a() == PMa.IN)
          {
              PTL unary = (PTL)updatePlace;
              PLX column = (PLX)unary.G();
              if (myColumns.m() == 1 && column.U().Equals(myColumns.f(0).U()))
              {
                  String sColumn = myColumns.f(0).U();
                  PTX operand = unary.m();
                  if (operand is PLI)
                  {
                      return BuildValuesUpdate((PLI)operand, sColumn);
                  }
                  else if (operand is Pca)
                  {
                      return BuildSubqueryUpdate((Pca)operand, sColumn);
                  }
              }
          }

          String s = xs(myColumns);
          return new StatementWithParameters(Pcu.L(s), this.u);
      }

      private StatementWithParameters BuildValuesUpdate(PLI subquery, String s)
      {
          // Every S() value of the PLI goes into a derived table named VALUES_DERIVED_TABLE that
          // selects s, built from M's k(), c() and o(). That table becomes the source and s the
          // only criteria column. Parameters u are passed on unchanged.
          Pcc rootStatement = new Pcc(null);

          PTk<PTX> derivedColumns = new PTk<PTX>();
          foreach (PTX value in subquery.S())
          {
              derivedColumns.Add(value);
          }

          PTk<PTX> derivedSelection = new PTk<PTX>();
          derivedSelection.Add(new PLX(s));
          PNW derivedDML = new PNW("VALUES_DERIVED_TABLE", this.M.o(), derivedColumns, derivedSelection);

          PcF derivedTable = new PcF(this.M.k(), this.M.c(), "VALUES_DERIVED_TABLE", this.M.o(), null, null, null, derivedDML);

          jQB criteriaCollection = new jQB();
          criteriaCollection.Add(new PLX(derivedTable, s));
          rootStatement.TT(derivedTable);
          rootStatement.TC(criteriaCollection);
          PHF oDataHelper = PHF.E();
          oDataHelper.q(rootStatement);
          return new StatementWithParameters(Pcu.L(oDataHelper.J()), this.u);
      }

      private StatementWithParameters BuildSubqueryUpdate(Pca subquery, String s)
      {
          // The subquery becomes a NESTED_QUERY table built with M.D(), and the criteria entry is
          // a PLX of the first selected column's X() and s. Only the parameters the subquery
          // references are passed on, whereas the other builders pass u whole.
          PcH rootStatement = subquery.G();
          jQB selectableColumns = subquery.G().Al();

          // An empty select list throws, because the first column is needed for the criteria.
          if (selectableColumns == null || selectableColumns.m() == 0)
          {
              throw Zc.q("Core", "There should be at least one column for the IN criteria.", new object[0]);
          }

          Pcc newRootStatement = new Pcc(null);

          jQB criteria = new jQB();
          criteria.Add(new PLX(selectableColumns.f(0).X(), s));
          newRootStatement.TC(criteria);

          PcF table = new PcF(rootStatement, "NESTED_QUERY", this.M.D());
          newRootStatement.TT(table);

          jPW subSelectionParameters = new jPW();
          PTk<PNe> cols = rootStatement.h();
          if (cols != null)
          {
              // Each PNe with c() set is looked up by D() in u via RW.k. A miss throws unless the
              // AllowUserVariables option is true; in that case the name is simply left out of the
              // parameter list.
              foreach (PNe expression in cols)
              {
                  if (expression.c())
                  {
                      jWZ parameter = RW.k(this.u, expression.D());
                      if (parameter == null)
                      {
                          if (!x.uQ("AllowUserVariables", false))
                          {
                              String sClass = "EvdeFenStatement";
                              String sMsg = "Unable to bind the parameter: {0}.";
                              Object[] sArgs = new Object[1];
                              sArgs[0] = expression.D();
                              throw new yR(sClass, Zc.X(sMsg, sArgs));
                          }
                      }
                      else
                      {
                          subSelectionParameters.Add(parameter);
                      }
                  }
              }
          }

          PHF oDataHelper = PHF.E();
          // Rendered with YF rather than the q/J pair that the other builders use.
          return new StatementWithParameters(Pcu.L(oDataHelper.YF(newRootStatement)), subSelectionParameters);
      }

      private static void ValidateKeyColumns(PHR eL, jsG<string, FH> schemaMap)
      {
          // Returns without checks on null input, when eL is a PNk with f() or a PLP with o(), or
          // when eL is neither type. Otherwise it takes the FH for eL.G() lowercased and throws
          // Nv.X(405) in three cases: AQ() is null, no index passes cP.MG, or a passing index's
          // c() name fails cP.h. Example: MG true at indexes 0 and 2 passes only if both of their
          // names satisfy h.
          if (eL == null || schemaMap == null) { return; }
          FH cP;
          bool bJ = (eL is PNk) && ((PNk)eL).f() != null;
          bool isSetStatement = (eL is PLP) && ((PLP)eL).o() != null;
          if (!bJ && !isSetStatement)
          {
              if (eL is PNk || eL is PLP)
              {
                  cP = schemaMap.X(eL.G().ToLower());
                  if (eL.AQ() != null)
                  {
                      int et = 0;
                      bool cp = true;
                      for (int ux = 0; ux < cP.G(); ux++)
                      {
                          if (cP.MG(ux))
                          {
                              et++;
                              string vI = cP.c(ux);
                              if (!cP.h(vI))
                              {
                                  cp = false;
                                  break;
                              }
                          }
                      }
                      if (et == 0 || !cp)
                      {
                          throw Nv.X(405);
                      }
                  }
                  else
                  {
                      throw Nv.X(405);
                  }
              }
          }
      }

      private static void ValidateColumns(cc t, PNk query, jsG<string, FH> schemaMap, string[] constraints)
      {
          // Nothing is checked when query.f() is set. Otherwise each query.Al() entry is tested in
          // order against the FH for query.G() lowercased, using only the constraint names
          // present; the first failing test throws. A missing FH skips every test.
          if (query == null || schemaMap == null) { return; }
          bool rfq = query.f() != null;
          if (rfq)
          {
              // Skip checking. The database can validate it.
          }
          else
          {
              FH cP = schemaMap.X(query.G().ToLower());
              if (cP != null)
              {
                  // A flag is on when Ga.we gives an index above -1 for that name in constraints.
                  bool readOnly = Ga.we(constraints, "ReadOnly") > -1;
                  bool nullable = Ga.we(constraints, "Nullable") > -1;
                  bool notExists = Ga.we(constraints, "NotExists") > -1;

                  foreach (PTG column in query.Al())
                  {
                      bool exists = cP.h(column.U());
                      // A read-only hit is ignored when the allowreadonlycolumnsinupdate option is
                      // true.
                      rfq = (readOnly && exists && cP.MH(column.U())) && !t.uQ("allowreadonlycolumnsinupdate", false);
                      if (rfq)
                      {
                          throw Zc.q("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { column.U() });
                      }
                      // Fails when the column exists, cP.MM is false for it, and its value's su()
                      // equals PNu.W().
                      rfq = (nullable && exists && !cP.MM(column.U()) && column.sN().su() == PNu.W());
                      if (rfq)
                      {
                          throw Zc.q("NullableException", "Column [{0}] could not be updated. This column can`t be null.", new object[] { column.U() });
                      }
                      // Fails for any column that cP.h does not find, regardless of the other
                      // flags.
                      rfq = notExists && !exists;
                      if (rfq)
                      {
                          throw Zc.q("NotExistsException", "Column [{0}] could not be updated. This column doesn't exist.", new object[] { column.U() });
                      }
                  }
              }
          }
      }

      private static bool HasOnlyOperator(PTX node, PLN supported)
      {
          // True when every PTH reachable through k() and c() has D() equal to supported; any
          // non-PTH node, including null, passes without further checks. For a AND b AND c with
          // PLN.AND it returns true, and a single PTH with another operator anywhere makes it
          // false.
          if (node is PTH)
          {
              PTH binary = (PTH)node;
              if (binary.D() != supported)
              {
                  return false;
              }
              else if (!HasOnlyOperator(binary.k(), supported) || !HasOnlyOperator(binary.c(), supported))
              {
                  return false;
              }
          }
          return true;
      }

      private static bool HasOnlyComparison(PTX node, PMa supported)
      {
          // Descends PTH nodes and requires every PTL leaf to carry the supported operator; other
          // node types pass. A PTH node's own operator is not checked here, which is why
          // CanUseBulkUpdate also calls HasOnlyOperator.
          if (node is PTH)
          {
              PTH binary = (PTH)node;
              if (!HasOnlyComparison(binary.k(), supported) || !HasOnlyComparison(binary.c(), supported))
              {
                  return false;
              }
          }
          else if (node is PTL)
          {
              PTL unary = ((PTL)node);
              if (unary.a() != supported)
              {
                  return false;
              }
          }
          return true;
      }

      private bool CanUseBulkUpdate(PTM keys, jQB columns, jQB keyColumns)
      {
          // Requires a WHERE built only from AND-joined EQUALS comparisons; with no update
          // columns, that alone is enough.
          if (!HasOnlyOperator(keys, PLN.AND))
          {
              return false;
          }

          if (!HasOnlyComparison(keys, PMa.EQUALS))
          {
              return false;
          }

          if (columns.m() == 0)
          {
              return true;
          }

          // The PTG list from Pey.y(keys) is mapped by lowercase U(). Every update column must be
          // in the map, and the update columns plus the keyColumns found in the map must add up to
          // columnsMap.G(). Example: with id and code in the map and G() = 2, columns [code] with
          // keyColumns [id] gives 1 + 1 = 2, true; with no keyColumns, 1 ≠ 2 gives false.
          Psk<PTG> rv = Pey.y(keys);

          // A null or empty list from Pey.y refuses bulk.
          if (rv == null || rv.Ar() == 0)
          {
              return false;
          }

          jsG<string, PTG> columnsMap = new jsG<string, PTG>();

          foreach (PTG pr in rv)
          {
              string tc = pr.U();
              columnsMap.J(tc.ToLower(), pr);
          }

          foreach (PTG pr in columns)
          {
              if (!columnsMap.ContainsKey(pr.U().ToLower()))
              {
                  return false;
              }
          }

          int extra = 0;
          foreach (PTG pr in keyColumns)
          {
              if (columnsMap.ContainsKey(pr.U().ToLower()))
              {
                  extra++;
              }
          }

          return columns.m() + extra == columnsMap.G();
      }

      private jWj[] GetBulkColumns(jQB keyColumns, jWj[] allColumns)
      {
          // wR() columns are kept as data columns. Of the rest, only columns whose a() matches
          // some key's U() via vkW.U are kept, so with keyColumns null no non-wR column survives.
          // Key matches go into rv, and the data columns are passed to rv.f before the jWj array
          // is produced.
          Psk<jWj> rv = new Psk<jWj>();
          Psk<jWj> dataColumns = new Psk<jWj>();

          foreach (jWj column in allColumns)
          {
              if (column.wR())
              {
                  dataColumns.Add(column);
                  continue;
              }

              if (keyColumns == null)
              {
                  continue;
              }
              foreach (PTG pr in keyColumns)
              {
                  string tc = pr.U();
                  if (!vkW.U(tc, column.a()))
                  {
                      continue;
                  }
                  rv.Add(column);
                  break;
              }
          }
          rv.f(dataColumns);
          return rv.a(typeof(jWj));
      }

      private void FillBulkData(jQB keyColumns, jWj[] allColumns, vvT dataCountMap, vvG dataRow)
      {
          // Builds the shared prefix of every staged row and the name-to-position map. Each key
          // gets the next position under its lowercase U(), plus a dataRow entry: PbX.m(null,
          // AN()) for a NULL-kind PNu, dic.WG of its b() otherwise, or the text NULL with no PNu.
          // Each result column then takes the following positions. Example: key id=5 and columns
          // name, age give id:0, name:1, age:2.
          int index = 0;
          if (keyColumns != null)
          {
              ZN dic = bni.He();
              foreach (PTG pr in keyColumns)
              {
                  PTX nd = pr.sN();
                  // A subquery as a key value throws here.
                  if (nd is Pca)
                  {
                      throw Zc.q("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                  }

                  PNu pm = pr.b();
                  if (pm != null)
                  {
                      if (PNO.NULL == pm.o())
                      {
                          dataRow.Add(PbX.m(null, AN()));
                      }
                      else
                      {
                          dataRow.Add(dic.WG(pm.b()));
                      }
                  }
                  else
                  {
                      dataRow.Add("NULL");
                  }
                  dataCountMap.c(pr.U().ToLower(), index++);
              }
          }


          if (allColumns != null)
          {
              foreach (jWj column in allColumns)
              {
                  // Key names are lowercased, but result column names are stored as sO() or a()
                  // without lowercasing.
                  dataCountMap.c(Ga.UG(column.sO()) ? column.a() : column.sO(), index++);
              }
          }
      }

      private void FillMultipleUpdateData(jQB keyColumns, jWj[] allColumns, vvT dataCountMap, vvG dataRow)
      {
          // Like FillBulkData, except that the caller has already sized dataRow and only keys
          // whose value is not a PLX or PLb get a literal, placed at their own index via S.
          // Column-reference keys leave their slot for MultipleUpdateBulkExecute to fill from each
          // row. Data columns are mapped by a() only.
          int index = 0;
          if (keyColumns != null)
          {
              ZN dic = bni.He();
              for (int columnIterator = 0; columnIterator < keyColumns.m(); columnIterator++)
              {
                  PTG pr = keyColumns.f(columnIterator);
                  dataCountMap.c(pr.U().ToLower(), index++);

                  if (!(pr.sN() is PLX) && !(pr.sN() is PLb))
                  {
                      if (pr.sN() is Pca)
                      {
                          throw Zc.q("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                      }
                      PNu pm = pr.b();
                      if (pm != null)
                      {
                          if (PNO.NULL == pm.o())
                          {
                              dataRow.S(columnIterator, PbX.m(null, AN()));
                          }
                          else
                          {
                              dataRow.S(columnIterator, dic.WG(pm.b()));
                          }
                      }
                      else
                      {
                          dataRow.S(columnIterator, "NULL");
                      }
                  }
              }
          }

          if (allColumns != null)
          {
              foreach (jWj column in allColumns)
              {
                  dataCountMap.c(column.a(), index++);
              }
          }
      }

      private jQB RemoveUpdatedKeyColumns(jQB keyColumns, jWj[] allColumns)
      {
          // Drops each key whose U() matches, by vkW.U, the sO() of some wR() column in
          // allColumns. Returns null when keyColumns is null or no key is left, and the callers
          // refuse an SQLT_CLASS source in that case.
          if (keyColumns != null)
          {
              jQB rv = new jQB();
              foreach (PTG pr in keyColumns)
              {
                  string cr = pr.U();
                  bool crI = false;
                  foreach (jWj column in allColumns)
                  {
                      crI = column.wR() && vkW.U(cr, column.sO());
                      if (crI)
                          break;
                  }
                  if (crI)
                  {
                      continue;
                  }
                  rv.Add(pr);
              }
              return rv.m() == 0 ? null : rv;
          }

          return null;
      }

      private eD BulkExecute(eD e)
      {
          // Rows of e are staged into the RT from bni.HA() for M. The GetBulkColumns result is
          // passed to E, then each row is passed to U as a clone of the FillBulkData prefix plus
          // the WG text of its values. The finally block always calls G(M) and h(), even after the
          // single-row path has already called G(M).
          RT bulkOperation = bni.HA();
          try
          {
              jWj[] columns = e.NA();

              jQB keyColumns;

              // Without USE_KEYS, every criteria column is a key. With USE_KEYS, keys that match
              // wR() result columns are removed, and an SQLT_CLASS source with no key left is
              // refused.
              if (!bni.we(jWG.USE_KEYS, false))
              {
                  keyColumns = this.L().X().Al();
              }
              else
              {
                  keyColumns = this.RemoveUpdatedKeyColumns(this.L().X().Al(), columns);
                  if (this.L().h() == PNH.SQLT_CLASS && keyColumns == null)
                  {
                      throw Zc.q("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                  }
              }

              jWj[] allColumns = this.GetBulkColumns(keyColumns, bni.uC(this.M.k(), this.M.c(), this.M.D()));
              bulkOperation.E(this.M, allColumns);

              ZN dic = bni.He();

              vvT dataCountMap = new vvT();
              vvG dataRow = new vvG();
              this.FillBulkData(keyColumns, columns, dataCountMap, dataRow);

              Psk<object> dataCollection = new Psk<object>();

              int rowCount = 0;
              while (e.Nx())
              {
                  // Cleared for each row, so after the loop it holds only the last row's NK
                  // values, which in the one-row case is the only row.
                  dataCollection.Clear();
                  vPy cs = POM.f();
                  cs.PT(true);
                  // Cloning keeps the shared key prefix unchanged from row to row.
                  vvG dr = (vvG)dataRow.Clone();
                  for (int i = 0; i < e.Ns(); i++)
                  {
                      object r = e.NK(i);
                      dataCollection.Add(r);
                      String s = dic.WG(r);
                      dr.Add(s);
                  }
                  cs.PA(dataCountMap);
                  cs.Ps(dr);
                  bulkOperation.U(this.M, cs);
                  rowCount++;
              }

              // No rows gives a Pes built with 0. One row, when bP(C) is not BULK, is run through
              // ExecuteStatements. Otherwise the NQ text is passed to k.
              if (rowCount == 0)
              {
                  return new Pes(bni, null).m(0).L();
              }
              else if (!Ga.uQ(bni.bP(C), "BULK") && rowCount == 1)
              {
                  bulkOperation.G(this.M);
                  // The loop read e until Nx returned false, so the buffered row is handed over as
                  // keyCollection.
                  return ExecuteStatements(e, dataCollection);
              }

              return k(Pcu.L(NQ(keyColumns, columns)), null);
          }
          finally
          {
              bulkOperation.G(this.M);
              bulkOperation.h();
          }
      }

      private eD MultipleUpdateBulkExecute(eD e)
      {
          // Bulk version of the multiple-update path. Data columns are the wR() columns of uC for
          // M rather than e's columns, and dataRow is sized to keys plus data columns. The one-row
          // fallback to ExecuteMultipleUpdateStatements applies without checking for the BULK
          // setting.
          RT bulkOperation = bni.HA();
          try
          {
              jWj[] allColumns = bni.uC(this.M.k(), this.M.c(), this.M.D());
              jWj[] dataColumns = this.GetDataColumns(allColumns);

              jQB keyColumns;
              if (!bni.we(jWG.USE_KEYS, false))
              {
                  keyColumns = this.L().X().Al();
              }
              else
              {
                  keyColumns = this.RemoveUpdatedKeyColumns(this.L().X().Al(), dataColumns);
                  if (this.L().h() == PNH.SQLT_CLASS && keyColumns == null)
                  {
                      throw Zc.q("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                  }
              }

              allColumns = this.GetBulkColumns(keyColumns, allColumns);
              bulkOperation.E(this.M, allColumns);

              ZN dic = bni.He();

              vvT dataCountMap = new vvT();
              vvG dataRow = new vvG();
              dataRow.b((keyColumns == null ? 0 : keyColumns.m()) + dataColumns.Length);
              FillMultipleUpdateData(keyColumns, dataColumns, dataCountMap, dataRow);

              Psk<object> dataCollection = new Psk<object>();

              int rowCount = 0;
              while (e.Nx())
              {
                  dataCollection.Clear();
                  vPy cs = POM.f();
                  cs.PT(true);
                  vvG dr = (vvG)dataRow.Clone();
                  int iterator = 0;
                  for (int i = 0; i < e.Ns(); i++)
                  {
                      object r = e.NK(i);
                      dataCollection.Add(r);

                      String s = dic.WG(r);
                      // Each value goes to the next position where dr.v gives null, which skips
                      // the key slots that FillMultipleUpdateData filled. Example: keys [a as a
                      // column reference, b=5] and data [x] give [null, "5", null], and a row (r0,
                      // r1) fills positions 0 and 2.
                      while (null != dr.v(iterator))
                      {
                          iterator++;
                      }
                      dr.S(iterator, PbX.m(s, AN()));

                      iterator++;
                  }

                  cs.PA(dataCountMap);
                  cs.Ps(dr);
                  bulkOperation.U(this.M, cs);
                  rowCount++;
              }

              if (rowCount == 0)
              {
                  return new Pes(bni, null).m(0).L();
              }
              else if (rowCount == 1)
              {
                  bulkOperation.G(this.M);
                  return ExecuteMultipleUpdateStatements(e, dataCollection);
              }

              return k(Pcu.L(this.NQ(keyColumns, dataColumns)), null);
          }
          finally
          {
              bulkOperation.G(this.M);
              bulkOperation.h();
          }
      }

      private jWj[] GetDataColumns(jWj[] allColumns)
      {
          // Collects the allColumns entries with wR() set into an FH and returns its c() array.
          FH Ye = new FH();
          for (int iterator = 0; iterator < allColumns.Length; iterator++)
          {
              jWj c_ = allColumns[iterator];
              if (c_.wR())
              {
                  Ye.i(c_);
              }
          }
          return Ye.c();
      }

      private eD ExecuteStatements(eD ee, Psk<object> keyCollection)
      {
          // Runs one UPDATE per row, using xA(keyColumns) as the prefix and one WHERE term for
          // each index below ee.Ns(). keyCollection, when given, is processed first as a row,
          // followed by the remaining rows of ee. The Nd() values are summed into the Pes that is
          // returned.
          jWj[] columns = ee.NA();

          jQB keyColumns;

          if (!bni.we(jWG.USE_KEYS, false))
          {
              keyColumns = ((RZ)this).C.X().Al();
          }
          else
          {
              keyColumns = this.RemoveUpdatedKeyColumns(this.L().X().Al(), columns);
              if (this.L().h() == PNH.SQLT_CLASS && keyColumns == null)
              {
                  throw Zc.q("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
              }
          }

          string selectByKeyRootStatement = xA(keyColumns);
          int rows = 0;
          jPW relatedParameters = this.u;
          Psk<object[]> dataObjects = new Psk<object[]>();
          if (keyCollection != null && keyCollection.Ar() > 0)
          {
              dataObjects.Add(keyCollection.o());
          }
          while (ee.Nx())
          {
              object[] tmp = new object[ee.NA().Length];
              for (int i = 0; i < ee.NA().Length; i++)
              {
                  tmp[i] = ee.NK(i);
              }
              dataObjects.Add(tmp);
          }

          for (int iterator = 0; iterator < dataObjects.Ar(); iterator++)
          {
              vkk iUpdateQueryString = new vkk(selectByKeyRootStatement).PV(" WHERE ");
              jPW subQueryParameters = new jPW();
              // New parameters are numbered after the entries of u, restarting for each row.
              // Example: with two entries in u, a row (5, null) over columns id and name yields
              // WHERE [id]=@3 AND [name] IS NULL, with one new parameter named 3 holding 5.
              int count = relatedParameters.m() + 1;

              foreach (jWZ pm in relatedParameters)
              {
                  subQueryParameters.Add(pm);
              }

              object[] rowData = dataObjects.xg(iterator);
              for (int i = 0; i < ee.Ns(); i++)
              {
                  object iData = rowData[i];
                  if (i > 0) { iUpdateQueryString.PV(" AND "); }
                  // The qualifier is sP() when Ga.UG(sP()) is false, else L() when Ga.UG(L()) is
                  // false. Each part is bracketed and passed through PRI.q with "[" and "]".
                  if (!Ga.UG(columns[i].sP()))
                  {
                      iUpdateQueryString.PV("[").PV(PRI.q(columns[i].sP(), "[", "]")).PV("].");
                  }
                  else if (!Ga.UG(columns[i].L()))
                  {
                      iUpdateQueryString.PV("[").PV(PRI.q(columns[i].L(), "[", "]")).PV("].");
                  }
                  iUpdateQueryString.PV("[").PV(PRI.q(Ga.UG(columns[i].sO()) ? columns[i].a() : columns[i].sO(), "[", "]")).PV("]");
                  // A null value becomes IS NULL, since in SQL an equality test against NULL
                  // matches no row.
                  if (iData == null)
                  {
                      iUpdateQueryString.PV(" IS NULL");
                  }
                  else
                  {
                      string parameterName = (count++).ToString();
                      jWZ subQueryParameter = new jWZ(parameterName, columns[i].R(), iData);
                      subQueryParameters.Add(subQueryParameter);
                      iUpdateQueryString.PV("=").PV("@" + parameterName);
                  }
              }

              string iQueryString = iUpdateQueryString.ToString();
              eD ostC = null;

              // NT is called on each statement's eD before the next one runs, even when execution
              // throws.
              try
              {
                  ostC = X(Pcu.L(iQueryString), subQueryParameters);
                  rows += ostC.Nd();
              }
              finally
              {
                  if (ostC != null)
                  {
                      ostC.NT();
                  }
              }
          }

          eD retrunValue = new Pes(bni, null).m(rows).L();
          return retrunValue;
      }

      private eD ExecuteMultipleUpdateStatements(eD ee, Psk<object> keyCollectionForBulkExec)
      {
          // Per-row path for multiple updates. Each PLX or PLb key value is replaced by a numbered
          // placeholder, and a single UPDATE text is rendered with YF from M and those keys. For
          // each row, the first keyParameterCount values bind the placeholders and the remaining
          // values become WHERE terms over the data columns.
          jWj[] allColumns = bni.uC(this.M.k(), this.M.c(), this.M.D());
          jWj[] dataColumns = this.GetDataColumns(allColumns);

          jQB keyColumns;
          if (!bni.we(jWG.USE_KEYS, false))
          {
              keyColumns = ((RZ)this).C.X().Al();
          }
          else
          {
              keyColumns = this.RemoveUpdatedKeyColumns(this.L().X().Al(), dataColumns);
              if (this.L().h() == PNH.SQLT_CLASS && keyColumns == null)
              {
                  throw Zc.q("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
              }
          }

          FH tmpKeyCollData = new FH(allColumns);
          FH useThisAllColumns = new FH();

          jPW relatedParameters = this.u;
          int parameterCount = relatedParameters.m() + 1;

          jQB modifiedKeyColumns = new jQB();
          // Placeholders are numbered after the entries of u. Each placeholder's column is found
          // in allColumns through tmpKeyCollData.D by U() and added to useThisAllColumns, so its
          // R() is available when binding; a missing column throws.
          for (int index = 0; keyColumns != null && index < keyColumns.m(); index++)
          {
              PTG baseKeyColumn = keyColumns.f(index);
              if (baseKeyColumn.sN() is PLX || baseKeyColumn.sN() is PLb)
              {
                  PNe valueNode = new PNe("@" + parameterCount, null);
                  parameterCount++;
                  PTG modifiedColumnValue = new PLX(baseKeyColumn.sw(), baseKeyColumn.U(), baseKeyColumn.X(), valueNode, baseKeyColumn.sj());
                  modifiedKeyColumns.Add(modifiedColumnValue);
                  int colIndex = tmpKeyCollData.D(baseKeyColumn.U(), baseKeyColumn.U());
                  if (colIndex == -1)
                  {
                      throw Zc.q("The column [{0}] does not exist.", baseKeyColumn.U(), new object[0]);
                  }
                  else
                  {
                      useThisAllColumns.i(tmpKeyCollData.U(colIndex));
                  }
              }
              else
              {
                  modifiedKeyColumns.Add(baseKeyColumn);
              }
          }


          PHF oDataHelper = PHF.E();
          PNk updateQuery = new PNk(null);
          updateQuery.TT(this.M);
          updateQuery.TC(modifiedKeyColumns);

          string updateStatementRootStatement = oDataHelper.YF(updateQuery);
          // useThisAllColumns now holds the placeholder columns followed by the data columns, and
          // row values are read by index in that order.
          for (int index = 0; index < dataColumns.Length; index++)
          {
              useThisAllColumns.i(dataColumns[index]);
          }

          int rows = 0;
          Psk<object[]> dataObjects = new Psk<object[]>();
          if (keyCollectionForBulkExec != null && keyCollectionForBulkExec.Ar() > 0)
          {
              dataObjects.Add(keyCollectionForBulkExec.o());
          }
          while (ee.Nx())
          {
              object[] tmp = new object[ee.NA().Length];
              for (int i = 0; i < ee.NA().Length; i++)
              {
                  tmp[i] = ee.NK(i);
              }
              dataObjects.Add(tmp);
          }

          for (int iterator = 0; iterator < dataObjects.Ar(); iterator++)
          {

              vkk iUpdateQueryString = new vkk(updateStatementRootStatement).PV(" WHERE ");
              jPW subQueryParameters = new jPW();
              int count = relatedParameters.m() + 1;
              // Example: with two entries in u and two column-reference keys, the placeholders are
              // @3 and @4, parameterCount ends at 5, and keyParameterCount is 5 - 2 - 1 = 2. Row
              // values 0 and 1 bind parameters 3 and 4, and later non-null values take 5, 6 and so
              // on.
              int keyParameterCount = parameterCount - relatedParameters.m() - 1;

              foreach (jWZ pm in relatedParameters)
              {
                  subQueryParameters.Add(pm);
              }

              object[] valueParameters = dataObjects.xg(iterator);
              int index = 0;
              for (; index < keyParameterCount; index++)
              {
                  object iData = valueParameters[index];
                  String parameterName = (count++).ToString();
                  jWZ subQueryParameter = new jWZ(parameterName, useThisAllColumns.U(index).R(), iData);
                  subQueryParameters.Add(subQueryParameter);
              }
              for (; index < ee.Ns(); index++)
              {
                  object iData = valueParameters[index];
                  // No AND is added before the first WHERE term, which sits at index
                  // keyParameterCount.
                  if (index > keyParameterCount) { iUpdateQueryString.PV(" AND "); }
                  if (!Ga.UG(useThisAllColumns.U(index).L()))
                  {
                      iUpdateQueryString.PV("[").PV(PRI.q(useThisAllColumns.U(index).L(), "[", "]")).PV("].");
                  }
                  iUpdateQueryString.PV("[").PV(PRI.q(useThisAllColumns.U(index).a(), "[", "]")).PV("]");
                  if (iData == null)
                  {
                      iUpdateQueryString.PV(" IS NULL");
                  }
                  else
                  {
                      String parameterName = (count++).ToString();
                      jWZ subQueryParameter = new jWZ(parameterName, useThisAllColumns.U(index).R(), iData);
                      subQueryParameters.Add(subQueryParameter);
                      iUpdateQueryString.PV("=").PV("@" + parameterName);
                  }
              }

              string iQueryString = iUpdateQueryString.ToString();
              eD ostC = null;
              try
              {
                  ostC = X(Pcu.L(iQueryString), subQueryParameters);
                  rows += ostC.Nd();
              }
              finally
              {
                  if (ostC != null)
                  {
                      ostC.NT();
                  }
              }
          }

          eD retrunValue = new Pes(bni, null).m(rows).L();
          return retrunValue;
      }
      #endregion

      /// <summary>
      /// Pairs a Pcu with its jPW so the builders can return both at once; both are set only in the
      /// constructor.
      /// </summary>
      internal sealed class StatementWithParameters
      {
          private Pcu statement;
          private jPW parameters;
          public StatementWithParameters(Pcu query, jPW queryParameters)
          {
              statement = query;
              parameters = queryParameters;
          }
          public Pcu Statement() { return statement; }
          public jPW Parameters() { return parameters; }
      }

  }
}
