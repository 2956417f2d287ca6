/*
 * Updates worksheet rows. vH has two paths. With no batch context it sends one PATCH for a single
 * row. Otherwise UpdateBatch reads every stored row that has an id column into one row set and
 * sends them all in a single values body through HGO. Replies come back to wb, which numbers them
 * from rss:rowIndex. In single mode wb calls D.fP for each reply; in batch mode it keeps only the
 * rows recorded in batchIds and leaves them in batchRows for FJ.JI.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using MelmeTro;
using MelmeTro.ConnectionFramework;
using MelmeTro.QueryFramework;

namespace fx230n
{
	internal class HGC : HLy, iJ, sWZ
	{
		public string wR()
		{
			return null;
		}

		public void vH(aDt context)
		{
			base.d(context);
			base.I.EE("repeatelementxpath", "/json/values[i]");
			base.I.EE("pushprefix", "excel");
			base.I.EE("requesttype", "PATCH");
			base.I.EE("elementpath#", "json/rowIndex");
			base.I.EE("elementname#", "rss:rowIndex");
			this.PE(base.I, this.W);
			// The single-row path runs when eix.BY() or its p() is null, so either one being null
			// counts as no batch.
			bool flag = eix.BY() == null || eix.BY().p() == null;
			if (flag)
			{
				// When HCP.W does not accept the inputs, an HCP built on this object is handed to
				// the context and no request is sent.
				flag = !HCP.W(context.fv());
				if (flag)
				{
					context.cf(new HCP(this));
				}
				else
				{
					base.ejb = base.eja.W();
					int num = this.l();
					base.BK(num);
					string postdata = this.M(num);
					string text = base.H;
					base.I.EE("url", string.Concat(new string[]
					{
						this.p(null),
						"/items/",
						eje,
						"/workbook/worksheets/",
						ejd,
						"/",
						text
					}));
					base.I.EE("postdata", postdata);
					base.D.LR(new HGE(), base.I, this);
				}
			}
			else
			{
				this.isBatch = true;
				try
				{
					this.UpdateBatch();
				}
				catch (Exception ex)
				{
					throw new tt("500", OO.Nh("Batch {0} failed.", "Update") + " " + OO.lQ(ex));
				}
			}
		}

		private void UpdateBatch()
		{
			string batchId = eix.BY().p().Gf().r();
			Ka store = eiy.YG();
			FZ reader = store.O(new syG(batchId));
			bool flag = reader == null || reader.vT() == 0;
			if (!flag)
			{
				avZ<int, HLy.Vh> rowsById = new aMa<int, HLy.Vh>();
				FD source = new FD(reader, eix.BY().p().Gb(), eix.BY().Gb(), eix.BY().Gf(), eiy);
				while (reader.vo())
				{
					// Stored rows without an id column are skipped, so they never reach rowsById
					// or batchIds.
					bool flag2 = reader.vv("id") > -1;
					if (flag2)
					{
						int num = OO.BS(reader.vS(reader.vv("id")));
						base.BK(num);
						HLy.Vh row = this.s(source, reader, -1);
						rowsById.vb(row.W(), row);
						this.batchIds.W(num, row.W());
					}
				}
				bool flag3 = rowsById.x() == 0;
				if (flag3)
				{
					throw new tt("500", "Column 'Id' is required when updating rows in Excel Online.");
				}
				HLy.VC rowSet = new HLy.VC(rowsById);
				base.H = rowSet.W().M();
				string val = this.BB(rowSet);
				HHC body = new HHC();
				body.AH("{");
				body.AH(OO.XN("values", true)).AH(":");
				body.AH(val);
				body.AH("}");
				string text = this.p(null) + "/items/" + eje + "/workbook/worksheets/" + ejd + "/" + base.H;
				base.I.EE("url", text);
				base.I.EE("postdata", body.ToString());
				new HGO(base.D, base.I, new HGE(), this).B();
				FJ.JI(base.ejs, store, this.batchRows);
			}
		}

		public void wb(HWG row)
		{
			int num;
			if (this.rowIndex < 0)
			{
				// Only the first reply reads rss:rowIndex (through OO.hu with a default of 0) and
				// adds one; each later reply adds one to the previous index. If the first value is
				// 4, the Ids run 5, 6, 7.
				num = OO.hu(row.Aj("rss:rowIndex"), 0) + 1;
			}
			else
			{
				num = this.rowIndex + 1;
			}
			this.rowIndex = num;
			base.D.SU("Id", this.rowIndex + "");
			bool flag = !this.isBatch;
			if (flag)
			{
				base.D.fP();
			}
			else
			{
				// In batch mode a reply is kept only if its index matches a number recorded in
				// batchIds while the store was read.
				bool flag2 = this.batchIds.ContainsKey(this.rowIndex);
				if (flag2)
				{
					this.batchRows.Add(this.Bf(row));
				}
			}
		}

		private bool isBatch = false;

		private HHa batchIds = new HHa();

		private HaK<HWG> batchRows = new HaK<HWG>();

		private int rowIndex = -1;
	}
}
