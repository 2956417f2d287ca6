/*
 * Supplies Svt's database operations for the "System.Data.CData.Teradata" driver. Li creates a
 * GLOBAL TEMPORARY copy of an existing table's columns, and LZ reads a temp table's columns and
 * passes them to K, which builds and runs one MERGE into the destination. The nested DtImpl alters
 * a column through a serialized ALTER TABLE. K and DtImpl both run their statement through ch and
 * then LE, and close both results afterwards.
 */
using System;

using System.Resources;


using System.Security;
using System.Runtime.Remoting;
using CDC = System.Data.CData.Common.CDataCommon;
using System.Data.CData.Common;

using System.Web.Caching;


namespace rvp220H{
/// <summary>
/// <p>Database operations for Teradata.</p>
/// </summary>
internal class Sdo : Svt{
	public Sdo(Sgu context) : base(context){

	}

	protected internal override SvZ NN(){
		SvZ p = new SvZ(this, false, true);

		return p;
	}

	/// <summary>
	/// Every part of tpName passes through J, so the returned etK names the table actually created.
	/// A failed drop is only logged through S at Shu.Y, and creation goes on. Any later failure,
	/// including a missing name or an empty column list from LO, is rethrown through SYC.F with the
	/// temp table's name.
	/// </summary>
	public override etK Li(etK name, etK tpName, bool tpExists, Cah @params){
		etK tpTemp = new etK(J(tpName.u()), J(tpName.n()), J(tpName.D()));

		if (tpExists){
			string cmdDrop = ShP.bu("DROP TABLE {0} ALL", tpTemp.H());
			etC cSDNSQLCmd = new etC(cmdDrop, null, 31);

			try{
				q(new CeX(cSDNSQLCmd, 1), null, 0);
			} catch (Exception ex){
				S(Shu.Y, "Unable to drop the temp table[{0}], error: {1}", new string[] {tpTemp.H(), ShP.YR(ex)});
			}
		}

		try{
			if (name == null || ShP.wL(name.D()) || tpTemp == null || ShP.wL(tpTemp.D())){
				throw new Exception("Lack of the original table name or temp table name.");
			}

			CSe[] columnInformations = LO(name.u(), name.n(), name.D());
			if (columnInformations == null || columnInformations.Length < 1){
				throw new Exception("Lack of the column information.");
			}

			// The temp table copies the column list read from the original table, not from tpName.
			Svh.d(this, tpTemp, columnInformations, "GLOBAL TEMPORARY", "PRESERVE", @params);
		} catch (Exception ex){
		    throw SYC.F(Na(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] {(tpTemp == null ? "" : tpTemp.H()), ShP.YR(ex)});
		}

		return tpTemp;
	}

	public override void LZ(etK source, etK dest, Cah @params){
		if (source == null || ShP.wL(source.D()) || dest == null || ShP.wL(dest.D())){
			throw SYC.F(Na(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {"UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required."});
		}

		CSe[] columns = null;
		Exception lastEx = null;
		etK tableInfo = new etK(J(dest.u()), J(dest.n()), J(dest.D()));

		// If LO throws, the catch keeps the error and the finally block rethrows it wrapped. If LO
		// returns null or no columns, the same throw carries the fixed detail message instead, so
		// K only runs with at least one column.
		try{
			columns = LO(source.u(), source.n(), source.D());

		} catch (Exception ex){
			lastEx = ex;
		} finally{
			if (columns == null || columns.Length == 0){
				string detailsMessage = "Failed to retrieve the source table schema";
				throw SYC.F(Na(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {source.H(), hN(tableInfo), lastEx != null ? ShP.YR(lastEx) : detailsMessage});
			}
		}

		try{
			// K's tableInfo parameter receives the source and its srcTableInfo parameter the
			// J-processed destination. Inside K these become the USING table aliased S and the
			// MERGE INTO table aliased D.
			this.K(this, source, columns, tableInfo, @params);
		} catch (Exception ex){
			throw SYC.F(Na(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] {source.H(), hN(tableInfo), ShP.YR(ex)});
		}
	}

	/// <summary>
	/// When C() yields a connection proxy, the call is delegated to it. Otherwise pn is wrapped in
	/// etC, passed to dug when that is set, and serialized by an eYQ built from a new Cjb.
	/// </summary>
	public override string hk(eYK pn){
		Shu connectionProxy = C();
		if (connectionProxy != null){
			return connectionProxy.hk(pn);
		}

		etC ps = new etC(pn);
		if (dug != null){
			dug.hB(ps);
		}

		eYQ cSDNSQLSerializer = eYQ.Gd(new Cjb());
		return cSDNSQLSerializer.BX(ps.D());
	}

	/// <summary>
	/// A name that ShP.wL flags is rejected before ShP.yK compares it with
	/// "System.Data.CData.Teradata".
	/// </summary>
	public static bool H(string driverClassName){
		return (!ShP.wL(driverClassName) && ShP.yK(driverClassName, "System.Data.CData.Teradata"));
	}

	protected internal override ShW LR(string driverName, string url, Cdl<string, string> properties){
		return ShW.T("System.Data.CData.Teradata");
	}


	protected internal override ShQ NY(){
		return new DtImpl(this, dud.hN());
	}

	protected internal override ICl NX(){
		ICl types = new ICl();

		// VARCHAR is added twice, here and as the last entry, with different Q and T values; only
		// this first entry has the H list.
		types.Add(new SYS { u = "VARCHAR", Q = 16, T = 2000, N = "VARCHAR", s = "length", c = "VARCHAR", l = false, S = true, E = null, A = null, H = new string[] {"uuid"} });
		types.Add(new SYS { u = "BYTEINT", Q = 3, T = 1, N = "BYTEINT", s = null, c = "BYTEINT", l = true, S = true, E = null, A = null });
		types.Add(new SYS { u = "VARBYTE", Q = 1, T = 64000, N = "VARBYTE", s = "length", c = "VARBYTE", l = false, S = true, E = null, A = null });
	    types.Add(new SYS { u = "BIGINT", Q = 12, T = 19, N = "BIGINT", s = null, c = "BIGINT", l = true, S = true, E = null, A = null });
	    types.Add(new SYS { u = "INTEGER", Q = 11, T = 0, N = "INTEGER", s = null, c = "INTEGER", l = true, S = true, E = null, A = null });
	    types.Add(new SYS { u = "SMALLINT", Q = 10, T = 5, N = "SMALLINT", s = null, c = "SMALLINT", l = true, S = true, E = null, A = null });
	    types.Add(new SYS { u = "FLOAT", Q = 15, T = 24, N = "FLOAT", s = null, c = "FLOAT", l = true, S = true, E = null, A = null, H = new string[] {"float", "double", "real"} });
	    // DECIMAL is the only entry whose N carries {0} and {1} placeholders and whose E and A are
	    // set.
	    types.Add(new SYS { u = "DECIMAL", Q = 7, T = 38, N = "DECIMAL({0},{1})", s = "precision, scale", c = "DECIMAL", l = true, S = false, E = "38", A = "0" });
	    types.Add(new SYS { u = "DATE", Q = 5, T = 3, N = "DATE", s = null, c = "DATE", l = true, S = true, E = null, A = null });
	    types.Add(new SYS { u = "TIME", Q = 17, T = 5, N = "TIME", s = null, c = "TIME", l = true, S = true, E = null, A = null });
	    types.Add(new SYS { u = "TIMESTAMP", Q = 6, T = 8, N = "TIMESTAMP", s = null, c = "TIMESTAMP", l = true, S = true, E = null, A = null });
	    types.Add(new SYS { u = "VARCHAR", Q = 9, T = 16, N = "VARCHAR", s = "length", c = "VARCHAR", l = false, S = true, E = null, A = null });

	    return types;

	}

    /// <summary>
    /// One pass over the columns sorts each into key or non-key buffers, which are then joined into
    /// one MERGE. For columns id (a key per Svh.q) and name, the result is MERGE INTO dest AS D
    /// USING src AS S ON (D.id=S.id) WHEN MATCHED THEN UPDATE SET name=S.name WHEN NOT MATCHED THEN
    /// INSERT (id, name) VALUES (S.id, S.name);
    /// </summary>
    private void K(Shu owner, etK tableInfo, CSe[] columns, etK srcTableInfo, Cah parameters){
		string must_be_srcTablebut_other = owner.hN(tableInfo);
		const string ALIAS_OF_MERGE_SRC = "S";
		string must_be_destTable = owner.hN(srcTableInfo);
		const string ALIAS_OF_MERGE_DEST = "D";


		ICu cdt_match_term = new ICu();
		ICu match_term = new ICu();
		ICu update_items = new ICu();
		ICu insert_names = new ICu();
		ICu insert_values = new ICu();

		foreach (CSe cSDNDataItemInfo in columns){
			string columnNameInSrcTable = owner.V(cSDNDataItemInfo.x());
			// Both sides of each term use the same name from owner.V, so the destination needs
			// columns named as in the source.
			string columnNameInDestTable = columnNameInSrcTable;

			//primary key column
			if (Svh.q(cSDNDataItemInfo, parameters)){
				if (cdt_match_term.A() > 0){
					cdt_match_term.sw(" AND ");
				}
				cdt_match_term.sw(ALIAS_OF_MERGE_DEST).sw(".").sw(columnNameInDestTable);
				cdt_match_term.sw("=");
				cdt_match_term.sw(ALIAS_OF_MERGE_SRC).sw(".").sw(columnNameInSrcTable);
			} else{
				// Non-key columns fill match_term, which the ON clause falls back to when there is
				// no key term, and update_items for the WHEN MATCHED branch.
				if (match_term.A() > 0){
					match_term.sw(" AND ");
				}
				match_term.sw(ALIAS_OF_MERGE_DEST).sw(".").sw(columnNameInDestTable);
				match_term.sw("=");
				match_term.sw(ALIAS_OF_MERGE_SRC).sw(".").sw(columnNameInSrcTable);

				if (update_items.A() > 0){
					update_items.sw(", ");
				}
				update_items.sw(columnNameInDestTable);
				update_items.sw("=");
				update_items.sw(ALIAS_OF_MERGE_SRC).sw(".").sw(columnNameInSrcTable);
			}

			if (insert_names.A() > 0){
				insert_names.sw(", ");
			}
			insert_names.sw(columnNameInDestTable);

			if (insert_values.A() > 0){
				insert_values.sw(", ");
			}
			insert_values.sw(ALIAS_OF_MERGE_SRC).sw(".").sw(columnNameInSrcTable);
		}


		// When owner.i.d is set and parameters.M is present, the key terms are discarded and
		// rebuilt only from the M entries whose uB(i) is true. If none is true, the ON clause
		// falls back to match_term.
		if (owner.i.d && parameters.M != null){
			cdt_match_term = new ICu();
			eld columns_for_matching = parameters.M;
			int columnCountForMatching = columns_for_matching.H();
			for (int i = 0; i < columnCountForMatching; i++){
				string columnNameInSrcTable = owner.V(columns_for_matching.W(i));
				string columnNameInDestTable = columnNameInSrcTable;

				if (columns_for_matching.uB(i)){
					if (cdt_match_term.A() > 0){
						cdt_match_term.sw(" AND ");
					}
					cdt_match_term.sw(ALIAS_OF_MERGE_DEST).sw(".").sw(columnNameInDestTable);
					cdt_match_term.sw("=");
					cdt_match_term.sw(ALIAS_OF_MERGE_SRC).sw(".").sw(columnNameInSrcTable);
				}
			}
		}


		ICu mergeCommand = new ICu();
		mergeCommand.sw("MERGE INTO ").sw(must_be_destTable).sw(" AS ")
		.sw(ALIAS_OF_MERGE_DEST)
		.sw(" USING ")
		.sw(" ").sw(must_be_srcTablebut_other).sw(" AS ").sw(ALIAS_OF_MERGE_SRC)
		.sw(" ON (").sw(cdt_match_term.A() > 0 ? cdt_match_term : match_term).sw(")")
		.sw(update_items.A() > 0 ? " WHEN MATCHED THEN" : "")
		.sw(update_items.A() > 0 ? " UPDATE SET " : "").sw(update_items)
		.sw(" WHEN NOT MATCHED THEN")
		.sw(" INSERT (").sw(insert_names).sw(")")
		.sw(" VALUES (").sw(insert_values).sw(");");

		// The results are closed newest first, each in its own try, so a cleanup error cannot
		// replace an exception thrown by ch or LE.
		CeX actualStmt = new CeX(etC.o(mergeCommand.ToString()), 1);
		SYn retQueryResult = null;
		SdX retRXSResult = null;
		try{
			retQueryResult = owner.ch(actualStmt);
			retRXSResult = owner.LE(retQueryResult, new Cel(), 0);
		} finally{
			if (retRXSResult != null){
				try{
					retRXSResult.cs();
				} catch (Exception exception_at_fina){
					//prevent to disturb previous exception
				}
			}

			if (retQueryResult != null){
				try{
					retQueryResult.ww();
				} catch (Exception exception_at_finally){
					//prevent to disturb previous exception
				}
			}
		}
	}

	//-----------------------------------INNER CLASSSES-----------------------
	private sealed class DtImpl : Svl{
		public DtImpl(Shu owner, eSd xe) : base(owner, xe, 1){

		}

		/// <summary>
		/// Builds an eQP from the new definition but gives it the old column's name, serializes it
		/// as ALTER TABLE on tn, and runs it through the owning Y.
		/// </summary>
		protected internal override void Lt(etK tn, CSe oldColumnDef, CSe newColumnDef, int i8CharSet){
			if (tn == null || oldColumnDef == null || newColumnDef == null){
			    throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
			}

			eYZ<eQP> modifyColumns = new eYZ<eQP>();

			eQP cDataSDNTableColumnDef = Cad.P(newColumnDef);
			cDataSDNTableColumnDef.e = oldColumnDef.x();
			// When o() is 16, f is the new W() multiplied by i8CharSet; for example, W()=50 with
			// i8CharSet=2 gives "100".
			if (newColumnDef.o() == 16){
				cDataSDNTableColumnDef.f = (newColumnDef.W() * i8CharSet).ToString();
			} else if (newColumnDef.o() == 7){
				if (oldColumnDef.u() > newColumnDef.u()){
					cDataSDNTableColumnDef.f = oldColumnDef.u().ToString();
				}
				if (oldColumnDef.b() > newColumnDef.b()){
					cDataSDNTableColumnDef.G = oldColumnDef.b().ToString();
				}
			}
			modifyColumns.Add(cDataSDNTableColumnDef);

			egF cDataSDNAlterTableChangeColumn = new egF(modifyColumns, false, false);
			eYg cDataSDNAlterTableStmt = new eYg(false, cDataSDNAlterTableChangeColumn);
			cDataSDNAlterTableStmt.GM(tn);

			eYQ cDataSDNSQLSerializer = eYQ.I();
			cDataSDNSQLSerializer.GQ(cDataSDNAlterTableStmt);
			string sql = cDataSDNSQLSerializer.P();

			CeX actualQueryStmt = new CeX(etC.o(sql), 1);
			LN(c, 4, actualQueryStmt.o(), null);

			SYn retQueryResult = null;
			SdX retRXSResult = null;
			try{
				retQueryResult = Y.ch(actualQueryStmt);
				retRXSResult = Y.LE(retQueryResult, new Cel(), 0);
			} finally{
				if (retRXSResult != null){
					try{
						retRXSResult.cs();
					} catch (Exception exception_at_fina){
						//prevent to disturb previous exception
					}
				}

				if (retQueryResult != null){
					try{
						retQueryResult.ww();
					} catch (Exception exception_at_finally){
						//prevent to disturb previous exception
					}
				}
			}
		}
	}
}

}
