/*
 * Executes a DELETE by one of three routes: raw statement text when d is true, a regenerated
 * statement with its parameters, or, for a statement with a source query (e() non-null), a merge
 * delete allowed only by the mergedelete setting. The merge route creates a temporary table from
 * the query's columns, fills it from the query, deletes target rows whose key columns match, drops
 * the table and reports the count through J. Result rows come back through pv, which builds
 * columnOrdinals and forwards other rows to P.
 */
using System;
using System.Data.Common;

namespace owo230N {
	internal class DeleteExecutor : hAC, pp, ggr {

		private rVp<string, lV> tableKeys;

		public String pY() {
			return null;
		}

		/// <summary>
		/// IT errors pass through unchanged; any other exception is wrapped in an IT carrying
		/// OK.pz's text.
		/// </summary>
		public void nC(rlK p0) {
			R(p0);

			try {
				ExecuteDelete();
			}
			catch (IT) {
				throw;
			}
			catch (Exception p2) {
				throw new IT("CoreException", OK.pz(p2), p2);
			}
		}

		public void pv(heX p0) {

			// Rows passing this test register column names; every other row goes to P with the
			// ordinals gathered so far, under the label "number of rows deleted".
			if (p0.gE() != null && !OK.ip(p0.kL("@isschema"))) {
				String c = p0.kL("ColumnName");

				if (this.columnOrdinals == null) {
					this.columnOrdinals = new hhN();
				}

				// Names are lowercased before lookup, so "Id" and "ID" share one ordinal, taken
				// from V() when the name is first seen.
				if (!(this.columnOrdinals.ContainsKey(c.ToLower()))) {
					this.columnOrdinals.l(c.ToLower(), (object) (this.columnOrdinals.V()));
				}
			}
			else {

				hrp c = (hrp) p0.gw();
				P("number of rows deleted", c, this.columnOrdinals);
			}

		}

		private void ExecuteDelete() {

			if (this.d == true) {
				this.ExecuteDirectDelete();

			} else {
				try {
					this.tableKeys = djz.LY(djs.Ij());
				}
				catch (Exception e) {
					throw new IT("CoreException", OK.pz(e), e);
				}

				gfl statement = djs.Iz();
				if (statement.e() != null) {

					if (OK.At(djz.Ln("mergedelete"), false)) {
						this.ExecuteMergeDelete();

					}
					else {
						throw new IT("CoreException", OK.pW("The operation '{0}' is not supported as a batch operation.", new string[] { "DELETE" }));
					}
				}
				else {
					this.ExecuteSingleDelete();
				}
			}
		}

		private void ExecuteMergeDelete() {

			// b stays 0 unless the target delete runs; h keeps the failure instead of throwing, so
			// the finally block can still drop the temporary table and J still gets the count and
			// message.
			int b = 0;
			gAX e = null;

			Exception h = null;
			Boolean j = false;
			bool retVal = false;

			//get source table
			gYb k = djs.Ij();

			heX n = gVq.K();
			OK.Of(djq, n, false);

			try {

				retVal = this.G(k, this.tableKeys);

				//check target table
				if (!retVal) {
					throw new IT("CoreException", "The primary was required for Merge statement.");
				}

				//check temporary name with target table's name
				e = this.Q(k.MF());

				// A null from Q is treated as a name clash; the error is only recorded in h, so no
				// table is created and J reports 0 rows.
				if (e == null) {
					h = new IT("CoreException", OK.pW("The temporarily table for table '{0}' already exists.", new string[] { k.m() }));

				}
				else {

					// create temporary table
					retVal = this.W(n, this.BuildTempTable(e, k));

					if (retVal) {

						// temporary table created
						j = true;

						// fill temporary table
						retVal = this.FillTempTable(e, (gfl)k);

						if (retVal) {

							// delete matching rows
							b = DeleteFromTarget(n, e, k);
						}
					}
				}

			} catch (Exception e3) {
				h = e3;

			} finally {

				// drop temporary table
				if (e != null
				&& j == true) {
					// Dropping only when j is set avoids removing a table this call never created,
					// such as after a name clash.
					this.K(n, e);
				}

			}

			try {

				if (h != null)
					this.J(b, OK.pz(h));
				else
					this.J(b, (string)null);
			}
			catch (Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}

		private void ExecuteSingleDelete() {

			try {

				gYX a = new hbV();
				a.KO(hbO.R);
				djq.qr("sqltext", OK.iM(a.KE(djs.Ij()), false));

				//if it is batch, add parameters
				gfg<gmO> c = djs.Ij().K();

				if (c != null
				&& c.m() > 0) {
					this.c(djq, c, this.tableKeys);
				}

			} catch (IT) {
				throw;
			} catch (Exception p2) {
				throw new IT("CoreException", OK.pz(p2), p2);
			}
			// Execution sits outside the try, so its exceptions are not rewrapped here; result
			// rows return through this object's pv.
			djr.LY((pp) new hXb(), djq, (ggr) this);

		}

		private void ExecuteDirectDelete() {

			try {

				djq.qr("sqltext", OK.iM(djs.It(), false));

				gYb c = djs.Ij();

				if (c != null) {
					gfg<gmO> d = c.K();

					//if it is batch, add parameters
					D(djq, d);

				}

				djr.LY((pp) new hXb(), djq, (ggr) this);

			} catch (Exception p2) {
				throw new IT("CoreException", OK.pz(p2), p2);
			}
		}

		/* Create temporary table named a temporary name but have a same schema with target table */
		private gYb BuildTempTable(gAX _tempEntity, gYb _srcEntity) {

			lV src = null;
			String NUM = _srcEntity.m();

			if (this.tableKeys.ContainsKey(NUM.ToLower())) {
				src = this.tableKeys.V(NUM.ToLower());
			}

			gfX NUM3 = new gfX((Yq)new hbS());
			NUM3.ra(_tempEntity);

			// generate create table statement
			gAV NUM2 = ((gfl)_srcEntity).e();
			gfg<gfJ> NUM5 = NUM2.ME();

			gfg<gfI> NUM6 = new gfg<gfI>();
			for (int NUM2b = 0; NUM2b < NUM5.m(); NUM2b++) {

				gfJ NUM7 = NUM5.D(NUM2b);
				// Columns that src.W cannot resolve are skipped, so the temporary table can hold
				// fewer columns than the query selects.
				gZS NUM8 = src.W(NUM7.c(), NUM7.i());

				//When the column name is incorrect, skip it
				if (NUM8 == null) {
					continue;
				}

				gfI NUM9 = new gfI();
				NUM9.A = NUM8.MB();
				NUM9.X = string.Concat(NUM8.qB());
				NUM9.p = NUM7.c();
				NUM9.caw = string.Concat(NUM8.qi());
				NUM9.O = gTT.u(NUM8.S());
				NUM9.L = OK.AH(NUM8.MR());
				NUM6.Add(NUM9);
			}

			NUM3.c(NUM6);


			return NUM3;
		}

		/* Insert into temporary table from source table by providing query */
		private Boolean FillTempTable(gAX _tempEntity, gfl _srcEntity) {

			// The statement targets the temporary table, lists a fresh column reference for each
			// column of the source query, and takes its rows from that query through i(NUM2).
			gbT NUM = new gbT((Yq)new hbS());
			NUM.ra(_tempEntity);

			gAV NUM2 = _srcEntity.e();
			gfg<gfJ> NUM4 = new gfg<gfJ>();
			gfg<gfJ> NUM5 = NUM2.ME();

			for (int NUM2b = 0; NUM2b < NUM5.m(); NUM2b++) {

				gfJ NUM6 = NUM5.D(NUM2b);
				gfJ NUM7 = new gbN(NUM6.c());
				NUM4.Add(NUM7);
			}
			NUM.rL(NUM4);

			NUM.i(NUM2);

			int NUM4b = 0;
			Boolean NUM9 = false;

			try {

				heX NUM10 = djr.gt();

				OK.Of(djq, NUM10, false);

				gAT NUM11 = new gAT((gYb)NUM);
				djr.ag("query", NUM11);

				djr.aY((pp) new hAm(), NUM10);

				// if successful insert, return true
				XC NUM12 = djz.XM();
				heX[] NUM13 = NUM12.J("LastResultInfo");

				// Only the first LastResultInfo entry is examined: success returns true, failure
				// throws with its ErrorMessage, and an empty array leaves the result false, which
				// stops the merge before any target row is deleted.
				for (int NUM3b = 0; NUM3b < NUM13.Length; NUM3b++) {

					if (OK.At(NUM13[NUM3b].kL("Success"), false)) {
						NUM9 = true;
						NUM4b = OK.Ax(NUM13[NUM3b].kL("AffectedRows"), 0);
						break;

					} else {
						String NUM5b = NUM13[NUM3b].kL("ErrorMessage");

						throw new IT("CoreException", OK.pW("Insert into temporarily table '{0}' failed. Error: {1}.", new string[] { _tempEntity.B(), NUM5b }));
					}
				}

			} catch (Exception p2) {
				throw new IT("CoreException", OK.pz(p2), p2);
			}

			return NUM9;
		}

		/* Delete the target rows that match the temporary table */
		private int DeleteFromTarget(heX p0, gAX p1, gYb _srcEntity) {

			int NUM = 0;

			try {

				gbp NUM2 = this.BuildDeleteStatement(p1, (gfl)_srcEntity);
				gYX NUM3 = new hbV();

				p0.qr("sqltext", OK.iM(NUM3.KE(NUM2), false));

				hmg hmg = new hmg();
				djr.LY((pp) new hXb(), p0, (ggr)hmg);

				gCg<heX> e = hmg.e();
				for (int i = 0; i < e.Ms(); i++)
				{
					heX r = e.qk(i);

					// Rows flagged @isschema are skipped; the count comes from the last other row,
					// with 0 given to Ax as the fallback.
					if (OK.At(r.kL("@isschema"), false) != false)
					{
						continue;
					}
					NUM = OK.Ax(r.kL("number of rows deleted"), 0);

				}

			} catch (Exception p2) {
				throw new IT("CoreException", OK.pz(p2), p2);
			}

			return NUM;
		}

		/* Create and generate delete statement */
		private gbp BuildDeleteStatement(gAX p0, gfl p1) {

			gbp NUM = null;

			String NUM3 = p1.MF().B().ToLower();

			if (this.tableKeys.ContainsKey(NUM3)) {

				gfg<gfJ> NUM5 = new gfg<gfJ>();
				lV NUM6 = this.tableKeys.V(NUM3);

				gAV NUM8 = p1.e();
				gfg<gfJ> NUM9 = NUM8.ME();
				int NUM7 = NUM9.m();

				for (int NUM2b = 0; NUM2b < NUM7; NUM2b++) {

					// Only query columns that Xc reports as keys become join columns; with none,
					// or with no tableKeys entry for the table, null is returned.
					if (NUM6.Xc(NUM9.D(NUM2b).c())) {

						NUM5.Add(NUM9.D(NUM2b));

					}
				}

				if (NUM5.m() == 0) {
					return null;
				}

				gAX src = p1.MF();
				gAX NUM14 = new gAX(src.G(), src.O(), src.B(), "Target");

				gAX NUM15 = new gAX(p0.G(), p0.O(), p0.B(), "Source");

				int NUM16 = 1;
				gbN NUM17 = (gbN) NUM5.D(0);
				// For keys id and region the condition becomes Target.id = Source.id AND
				// Target.region = Source.region, where Target is the real table and Source the
				// temporary one.
				gfq NUM18 = new gfS((gfN)new gbN(NUM14, NUM17.c()), gSm.Equal, (gfN)new gbN(NUM15, NUM17.c()));

				for (int NUM2b = NUM16; NUM2b < NUM5.m(); NUM2b++) {

					gbN NUM19 = (gbN) NUM5.D(NUM2b);
					NUM18 = new gfV(NUM18, gbf.And, new gfS((gfN)new gbN(NUM14, NUM19.c()), gSm.Equal, (gfN)new gbN(NUM15, NUM19.c())));
				}

				gfg<gbA> NUM17x = new gfg<gbA>();
				NUM17x.Add(new gbm());

				NUM = new gbp((Yq)new hbS());
				NUM.R(NUM15);
				NUM.f(NUM18);
				NUM.H(NUM17x);
				NUM.ra(NUM14);
			}

			return NUM;
		}

		/// <summary>
		/// Maps lowercased column names to ordinals; null until pv registers its first column.
		/// </summary>
		private hhN columnOrdinals = null;
	}

}
