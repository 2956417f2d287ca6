/*
 * Updates worksheet rows with PATCH requests whose results are pushed with the excel prefix.
 * Without batch input, wn either hands the work to a new VJN or builds one body for the row and
 * sends it through dyr.mD. With batch input, uR collects every batch row with an id, builds one
 * values body for the range they span, sends it, and passes the response rows Gn gathered to Jf.z.
 */
namespace lordaro
{
	using System;
	using System.Security;

	using MelmeTroClr;

	using EvdeFenClr;

	internal class Vfz : VfU, mH, zJ
	{
		private bool batchMode;

		private VgJ updatedIds;

		private VgH<VId> pushedRows;

		/// <summary>
		/// Stays -1 until the first response row, which sets it to rss:rowIndex plus one; later
		/// rows add one each, so rowIndex 4 gives ids 5, 6 and 7.
		/// </summary>
		private int rowId;

		public Vfz()
		{
			batchMode = false;
			updatedIds = new VgJ();
			pushedRows = new VgH<VId>();
			rowId = -1;
		}

		public string wm()
		{
			return null;
		}

		public void wn(VAz context)
		{
			U(context);
			y.JT("repeatelementxpath", "/json/values[i]");
			y.JT("pushprefix", "excel");
			y.JT("requesttype", "PATCH");
			y.JT("elementpath#", "json/rowIndex");
			y.JT("elementname#", "rss:rowIndex");
			Q(y, f);
			if (dys.vj() == null || dys.vj().r() == null)
			{
				if (!VJN.N(context.VR()))
				{
					context.ci(new VJN(this));
					return;
				}
				dyt = S.O();
				int num = k();
				h(num);
				string text = s(num);
				string url = M(null) + "/items/" + dyv + "/workbook/worksheets/" + dyu + "/" + E;
				y.JT("url", url);
				y.JT("postdata", text);
				dyr.mD(new Vpe(), y, this);
				return;
			}
			batchMode = true;
			try
			{
				uR();
			}
			catch (Exception ex)
			{
				throw new gO("500", dN.TK("Batch {0} failed.", "Update") + " " + dN.XE(ex));
			}
		}

		private void uR()
		{
			string batchTable = dys.vj().r().SG().W();
			BX batch = G.BD();
			BO reader = batch.N(UzB.M(batchTable).N());
			if (reader != null && reader.wn() != 0)
			{
				VSg body = new VSg();
				AKS<int, QY> rowsById = new AKO<int, QY>();
				Bd builder = new Bd(reader, dys.vj().r().SJ(), dys.vj().SJ(), dys.vj().SG(), G);
				while (reader.XZ())
				{
					// Only rows where reader.XA("id") exceeds -1 contribute; if none do, rowsById
					// stays empty and the Id error below is thrown.
					if (reader.XA("id") > -1)
					{
						int num = dN.mR(reader.XT(reader.XA("id")));
						h(num);
						QY rowData = C(builder, reader, -1);
						rowsById.wL(rowData.p(), rowData);
						updatedIds.s(num, rowData.p());
					}
				}
				if (rowsById.W() == 0)
				{
					throw new gO("500", "Column 'Id' is required when updating rows in Excel Online.");
				}
				QR range = new QR(rowsById);
				E = range.O().d();
				string text = O(range);
				body.oo("{");
				body.oo(dN.Ur("values", true)).oo(":");
				body.oo(text);
				body.oo("}");
				string url = M(null) + "/items/" + dyv + "/workbook/worksheets/" + dyu + "/" + E;
				y.JT("url", url);
				y.JT("postdata", body.ToString());
				new VfQ(dyr, y, new Vpe(), this).s();
				Jf.z(dzk, batch, pushedRows);
			}
		}

		public void Gn(VId row)
		{
			int nextId;
			if (rowId >= 0)
			{
				int num = rowId + 1;
				rowId = num;
				nextId = num;
			}
			else
			{
				nextId = dN.Mr(row.of("rss:rowIndex"), 0) + 1;
			}
			rowId = nextId;
			dyr.Jf("Id", rowId + "");
			if (!batchMode)
			{
				dyr.Vw();
				return;
			}
			// In batch mode only rows whose computed id is in updatedIds are kept for Jf.z in uR;
			// outside batch mode each row is pushed at once.
			if (updatedIds.ContainsKey(rowId))
			{
				pushedRows.Add(j(row));
			}
		}
	}
}
