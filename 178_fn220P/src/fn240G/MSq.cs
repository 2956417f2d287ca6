/*
 * Evaluates a function over rows that one argument (ar() set) can split into partitions and
 * another (af() set) can key for ordering. yk finds those two arguments. jG is then called once
 * per row to gather rows, and XT finishes the pass. Without an order argument, XT hands the first
 * row of the whole set, or of each partition, to yz. With one, it walks the keyed rows in
 * RankRows, giving each row a value and setting the group state that x(), F(), N(), PB and Ph
 * read. The six names in RankingFunctions get dedicated evaluators from Cy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace fn240G
{
    internal sealed class MSq : MKu, Mcv, MKP, MKT
	{
		/// <summary>
		/// Maps each partition key to that partition's first row, whose Xu() counter holds the
		/// partition's row count.
		/// </summary>
		private MLc partitions;

		private MKP partitionBy;

		/// <summary>
		/// Rows filed under their order key by jG; RankRows walks its Qh() keys and QL() rows in
		/// step.
		/// </summary>
		private MLJ<MKX, MKF> orderedRows;

		private MKP orderBy;

		/// <summary>
		/// Set only when there is neither clause: the first row seen, whose value every later row
		/// copies.
		/// </summary>
		private MKF firstRow;

		private MKF currentRow;

		private int valueIndex;

		/// <summary>
		/// Result of comparing the current row's key with the previous distinct key: 0 means equal,
		/// non-zero means a new key.
		/// </summary>
		private int comparison;

		private bool isNewGroup;

		private iTH<MKF> groupRows;

		private int groupOffset;

		private int groupSize;

        private MFw<string, object> options = null;

        /// <summary>
        /// Upper-cased names checked by dr(); they are the same six names Cy maps to dedicated
        /// evaluators.
        /// </summary>
        private static HashSet<string> RankingFunctions;

		static MSq()
		{
			MSq.RankingFunctions = new HashSet<string>();
			MSq.RankingFunctions.Add(MyR.Y.ToUpper());
			MSq.RankingFunctions.Add(MyR.c.ToUpper());
			MSq.RankingFunctions.Add(MyR.D.ToUpper());
			MSq.RankingFunctions.Add(MyR.x.ToUpper());
			MSq.RankingFunctions.Add(MyR.k.ToUpper());
			MSq.RankingFunctions.Add(MyR.W.ToUpper());
			return;
		}

		public MSq(iDE ide, MKP mkp)
			: base(ide, mkp)
		{
			// When ide has no N() values, base.Cj receives an MLT built with an empty string.
			if (ide.N() == null || ide.N().A() == 0)
			{
				base.Cj(null, new MLT(MNS.x(), this, ""));
            }
            // Only an iDT whose V() is true turns on the "ignore_nulls" option; otherwise g()
            // returns null.
            if (ide is iDT && ((iDT)ide).V() == true)
            {
                options = new MFw<string, object>();
                options.K("ignore_nulls", true);
            }
			return;
		}

		/// <summary>
		/// RemoveAt followed by Insert at the same index replaces one value and leaves every other
		/// slot where it was.
		/// </summary>
		private static void ReplaceValue(MKF mklf, int i, MKN mkgVar)
		{
			mklf.RemoveAt(i);
			mklf.Insert(i, mkgVar);
			return;
		}

		/// <summary>
		/// Loads mklf1's slot aS() through ru, records the fields that F(), x() and N() read, and
		/// only then calls yW(null).
		/// </summary>
		private void SetGroupState(MKF mklf, MKF mklf1, int i, bool flag, iTH<MKF> ith, int j, int k)
		{
			this.ru(mklf1, this.aS(), false);
			this.currentRow = mklf;
			this.comparison = i;
			this.isNewGroup = flag;
			this.groupRows = ith;
			this.groupOffset = j;
			this.groupSize = k;
			this.yW(null);
			return;
		}

		/// <summary>
		/// Puts this at the front of ith, creating ith when it is null. The arguments that are
		/// neither clause follow in order, ahead of any entries ith already had. Example: ith [p]
		/// with arguments [a, order, b] gives [this, a, b, p].
		/// </summary>
		public iTH<MKP> Xj(iTH<MKP> ith)
		{
			iTH<MKP> ith1;
			if (ith == null)
			{
				ith = new iTH<MKP>();
			}
			ith.Insert(0, this);
			int i = 1;
			gEP<MKv> _current = this.GW().g();
			try
			{
				while (_current.MoveNext())
				{
					MKv current = _current.get_Current();
					if (current.af() || current.ar())
					{
						continue;
					}
					int num = i;
					int num1 = num;
					i = num + 1;
					ith.Insert(num1, current);
				}
			}
			finally
			{
				if (_current != null)
				{
					_current.Dispose();
				}
			}
			ith1 = ith;
			return ith1;
		}

		public MKN rG(MKF mklf, MKF mklf1, int i)
		{
			this.yE(i);
			this.ru(mklf1, i, true);
			MKN mKN = this.yW(mklf);
			return mKN;
		}

		/// <summary>
		/// Chooses an evaluator by GO(), checking D, x, c, Y, k and W in that order. D and x share
		/// gNO and differ only in its last flag. Any other name uses the base evaluator.
		/// </summary>
		protected override MKJ Cy(MKv mKv, Mcb mcb)
		{
			MMq mMq = mKv.CT(-1, 0);
			MKJ msQ;
			if (MXz.U(this.GO(), MyR.D))
			{
				msQ = new gNO(this, mMq, mcb, false);
			}
			else if (MXz.U(this.GO(), MyR.x))
			{
				msQ = new gNO(this, mMq, mcb, true);
			}
			else if (MXz.U(this.GO(), MyR.c))
			{
				msQ = new gNA(this, mMq, mcb);
			}
			else if (MXz.U(this.GO(), MyR.Y))
			{
				msQ = new gNg(this, mMq, mcb);
			}
			else if (MXz.U(this.GO(), MyR.k))
			{
				msQ = new gNR(this, mMq, mcb);
			}
			else if (!MXz.U(this.GO(), MyR.W))
			{
				msQ = base.Cy(mKv, mcb);
			}
			else
			{
				msQ = new Mzz(this, mMq, mcb);
			}
			return msQ;
		}

		/// <summary>
		/// Without either clause, each row shares the first row's value. With a partition clause,
		/// the first row of each partition is stored with a counter, and every row of that
		/// partition, the first included, adds one to it, so three rows leave 3. Without an order
		/// clause, later rows copy the stored row's value. With an order clause, the row is then
		/// filed under its key for RankRows.
		/// </summary>
		public void jG(MKF mklf, int i)
		{
			if (this.partitionBy == null && this.orderBy == null)
			{
				base.g();
				if (this.firstRow == null)
				{
					this.firstRow = mklf;
				}
				this.SetGroupState(mklf, this.firstRow, 0, false, null, 0, i);
				MSq.ReplaceValue(mklf, this.aS(), this.firstRow.IX(this.aS()));
				return;
			}
			if (this.partitionBy != null)
			{
				bool flag = this.orderBy == null;
				base.g();
				MFR mFR = (MFR)this.partitionBy.yz(mklf);
				mFR.PS(true);
				MKF mKF = this.partitions.ad(mFR);
				if (mKF == null)
				{
					mklf.PI(0);
					this.partitions.jP(mFR, (MLD)mklf);
					if (flag)
					{
						this.SetGroupState(mklf, mklf, 0, true, null, 0, i);
					}
					mKF = mklf;
				}
				else if (flag)
				{
					this.SetGroupState(mklf, mKF, 0, false, null, 0, i);
					MSq.ReplaceValue(mklf, this.aS(), mKF.IX(this.aS()));
				}
				mKF.PI(mKF.Xu() + 1);
			}
			if (this.orderBy != null)
			{
                MKX key = (MKX)this.orderBy.yz(mklf);
				key.PS(false);
				this.orderedRows.jL(key, mklf);
			}
			return;
		}

		/// <summary>
		/// Walks rows and keys in step and stops when either runs out. The first key gives 1, an
		/// equal key gives 0, and a different key gives a non-zero result and becomes the new
		/// reference. With ith1 given these results are recorded; with no keys they are read back
		/// from ith1. With flag false, rows are buffered per partition and each buffer is run again
		/// with flag true, no keys and its slice of ith1. With flag true, each row gets its value
		/// from mklf1 and SetGroupState. Rows are also added to ith unless ith is collection1
		/// itself.
		/// </summary>
		private iTH<MKF> RankRows(bool flag, System.Collections.Generic.ICollection<MKX> collection, System.Collections.Generic.ICollection<MKF> collection1, iTH<MKF> ith, int i, int j, iTH<int> ith1, MKP mkp, Mcb mcb)
		{
			MKF mklf = null;
			MKF mklf1 = null;
			MKX mkx = null;
			int num = j;
			int i1 = i;
			iTH<MKF> mklf2 = (!flag ? new iTH<MKF>() : null);
			IEnumerator<MKX> _current = (collection != null ? collection.GetEnumerator() : null);
			int num1 = 0;
			bool flag1 = true;
			IEnumerator<MKF> enumerator = collection1.GetEnumerator();
			while (enumerator.MoveNext() && (_current == null || _current.MoveNext()))
			{
				MKF current = enumerator.Current;
				if (mklf1 == null)
				{
					mklf1 = current;
				}
				if (ith != collection1)
				{
					ith.Add(current);
				}
				int num2 = -1;
				if (_current != null)
				{
					MKX mKX = _current.Current;
					if (mkx == null)
					{
						mkx = mKX;
						num2 = 1;
					}
					else
					{
						mKX.PS(true);
						try
						{
							num2 = mKX.Cn(mkx, mcb);
							if (num2 != 0)
							{
								mkx = mKX;
							}
						}
						finally
						{
							mKX.PS(false);
						}
					}
					if (ith1 != null)
					{
						ith1.Add(num2);
					}
				}
				else
				{
					num2 = ith1.IX(num1);
				}
				// A partition change is checked only on rows whose key differs from the previous
				// key.
				if (num2 != 0)
				{
					if (mkp != null)
					{
						MFR mFR = (MFR)mkp.yz(current);
						mFR.PS(true);
						MKF mKF = this.partitions.ad(mFR);
						if (mKF != mklf)
						{
							// Flushes the previous partition's buffer; i1 then advances by that
							// partition's size num, which holds j until the first partition is
							// seen.
							if (!flag && mklf2.SC() > 0)
							{
								// At row index 3 with three buffered rows, the slice covers
								// recorded results 0 to 2.
								this.RankRows(true, null, mklf2, mklf2, 0, mklf2.SC(), MSq.SliceRanks(ith1, num1 - mklf2.SC(), mklf2.SC()), null, mcb);
								mklf2.Clear();
								i1 = i1 + num;
							}
							flag1 = true;
							mklf = mKF;
							num = mKF.Xu();
						}
					}
					if (flag)
					{
						mklf1 = mklf1.az();
						MKg mKg = ((MKg)mklf1.IX(this.aS())).o();
						if (this.D())
						{
							this.yz(mklf1);
						}
						// The first row after a partition change starts a new group, and its
						// comparison result is forced to 1.
						if (flag1)
						{
							mKg.w();
							num2 = 1;
						}
						MSq.ReplaceValue(mklf1, this.aS(), mKg);
					}
				}
				if (!flag)
				{
					mklf2.Add(current);
				}
				else
				{
					this.SetGroupState(current, mklf1, num2, flag1, ith, i1, num);
					flag1 = false;
					MKg mKg1 = (MKg)mklf1.IX(this.aS());
					// Unless D() is set, each row gets the o() result of the shared value rather
					// than the value itself.
					if (!this.D())
					{
						mKg1 = mKg1.o();
					}
					MSq.ReplaceValue(current, this.aS(), mKg1);
				}
				num1++;
			}
			// After the last row, a direct pass hands mklf1 to yz and a buffered pass flushes the
			// final partition; with no rows, nothing runs.
			if (mklf1 != null)
			{
				if (flag)
				{
					this.yz(mklf1);
				}
				else
				{
					this.RankRows(true, null, mklf2, mklf2, 0, mklf2.SC(), MSq.SliceRanks(ith1, num1 - mklf2.SC(), mklf2.SC()), null, mcb);
				}
			}
			return ith;
		}

		/// <summary>
		/// Copies the recorded comparison results of one partition, starting at the given index.
		/// </summary>
		private static iTH<int> SliceRanks(iTH<int> ith1, int start, int count)
		{
			iTH<int> slice = new iTH<int>();
			for (int i = 0; i < count; i++)
			{
				slice.Add(ith1.IX(start + i));
			}
			return slice;
		}

		/// <summary>
		/// Finishes a pass after all jG calls. With an order clause, q() chooses the buffered
		/// per-partition pass and the recording of comparison results, then the keyed rows are
		/// cleared and the walked rows are returned. Otherwise the stored first rows go to yz, and
		/// the return is null.
		/// </summary>
		public iTH<MKF> XT(Mcb mcb)
		{
			base.g();
			if (this.orderBy == null)
			{
				if (this.partitionBy == null)
				{
					this.yz(this.firstRow);
				}
				else
				{
					foreach (MLD mLD in this.partitions.QL())
					{
						this.yz(mLD);
					}
					this.partitions.Clear();
				}
			}
			else
			{
				iTH<MKF> mklf = this.RankRows(!this.q(), this.orderedRows.Qh(), this.orderedRows.QL(), new iTH<MKF>(), 0, this.orderedRows.Qh().Count, (!this.q() ? null : new iTH<int>()), this.partitionBy, mcb);
				this.orderedRows.Clear();
				return mklf;
			}
			return null;
		}

		/// <summary>
		/// Both sides are upper-cased, so a name that differs only in letter case still counts.
		/// </summary>
		public bool dr()
		{
			bool flag = MSq.RankingFunctions.Contains(this.GO().ToUpper());
			return flag;
		}

		public override iTH<MKv> GW()
		{
			iTH<MKv> ith = base.GW();
			return ith;
		}

		public void XI(int i)
		{
			this.valueIndex = i;
			return;
		}

		/// <summary>
		/// Walks a copy of base.F(). A partition argument gets a new MLS and an order argument a
		/// new MLw, each followed by Cj with null, and any other argument is skipped. With two
		/// arguments of the same kind, the last one wins. s and R then run with the clauses found,
		/// either of which may be null.
		/// </summary>
		public override void yk(Mcb mcb)
		{
			base.yk(mcb);
			iTH<MKv> ith = base.F();
			if (ith != null)
			{
				iTH<MKv> mkv = new iTH<MKv>();
				mkv.H(ith);
				gEP<MKv> _current = mkv.g();
				try
				{
					while (_current.MoveNext())
					{
						MKv current = _current.get_Current();
						if (current.ar())
						{
							this.partitions = new MLS(mcb);
							this.partitionBy = current;
						}
						else if (!current.af())
						{
							continue;
						}
						else
						{
							this.orderedRows = new MLw<MKX, MKF>(mcb);
							this.orderBy = current;
						}
						this.Cj(current, null);
					}
				}
				finally
				{
					if (_current != null)
					{
						_current.Dispose();
					}
				}
			}
			this.s(this.partitionBy, this.orderBy);
			this.R();
			return;
		}

		public bool x()
		{
			bool flag = this.isNewGroup;
			return flag;
		}

		public int F()
		{
			int num = this.comparison;
			return num;
		}

		public override bool aB()
		{
			bool flag = false;
			return flag;
		}

		public override bool aC()
		{
			bool flag = false;
			return flag;
		}

		public override bool aj()
		{
			bool flag = true;
			return flag;
		}

		public int N()
		{
			int num = this.groupSize;
			return num;
		}

		protected override MKN PL(MKF mklf)
		{
			MKN mKN = base.PL(mklf);
			MKN mKN1 = mKN;
			return mKN1;
		}

		/// <summary>
		/// Without a row, reads the argument values from currentRow starting at valueIndex + 1, one
		/// per base.F() entry; valueIndex 2 with three entries reads slots 3, 4 and 5. Returns null
		/// when base.F() is null.
		/// </summary>
		protected override iTH<MKN> PB(MKF mklf)
		{
			iTH<MKN> mgVar;
			if (mklf != null)
			{
				mgVar = base.PB(mklf);
			}
			else
			{
				iTH<MKN> mKN = null;
				if (base.F() != null)
				{
					mKN = new iTH<MKN>();
					int num = this.valueIndex + 1;
					int num1 = 0;
					while (num1 < base.F().SC())
					{
						mKN.Add(this.currentRow.IX(num));
						num1++;
						num++;
					}
				}
				mgVar = mKN;
			}
			return mgVar;
		}

		protected override MKN Ph(MKF mklf)
		{
			// Without a row, the value comes from currentRow at the index set by XI.
			MKN mklg = (mklf != null ? base.Ph(mklf) : this.currentRow.IX(this.valueIndex));
			return mklg;
		}

		public MFw<string, object> g()
		{
			MFw<string, object> mGqVar = this.options;
			return mGqVar;
		}
	}
}
