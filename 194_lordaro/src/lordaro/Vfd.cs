/*
 * Inserts rows into a worksheet with PATCH requests. Without a batch command, it either hands c a
 * new VJN or, once VJN.N accepts c.VR(), writes one row at the row after the one p reports. With a
 * batch command, ExecuteBatch binds every parameter set and writes them together as one values
 * block into a single range. Gn receives each written row and assigns sequential Ids.
 */
using System;

using lordaro;

namespace lordaro
{
	internal class Vfd : VfU, mH, zJ
	{
		public void wn(VAz c)
		{
			U(c);
			// A range A cannot be the target of an insert, so the call fails with a 500 error
			// before any request is built.
			if (this.A != null)
			{
				throw VpI.t("500", "[{0}] statement with range is not supported", "INSERT");
			}
			y.JT("repeatelementxpath", "/json/values[i]");
			y.JT("pushprefix", "excel");
			y.JT("requesttype", "PATCH");
			y.JT("elementpath#", "json/rowIndex");
			y.JT("elementname#", "rss:rowIndex");
			this.Q(y, base.f);
			if (dys.vh() == null || dys.vh().j() == null)
			{
				if (!VJN.N(c.VR()))
				{
					c.ci(new VJN(this));
				}
				else
				{
					string worksheetsUrl = this.M(null) + "/items/" + this.dyv + "/workbook/worksheets/";
					int nextRow = p(dyr, y, worksheetsUrl, this.dyu) + 1;
					h(nextRow);
					string postData = s(nextRow);
					string url = this.M(null) + "/items/" + this.dyv + "/workbook/worksheets/" + this.dyu + "/" + this.E;
					y.JT("url", url);
					y.JT("postdata", postData);
					dyr.mD(new Vpe(), y, this);
				}
			}
			else
			{
				isBatch = true;
				try
				{
					this.ExecuteBatch();
				}
				catch (Exception exc)
				{
					// Any batch failure is rethrown as a gO 500 error built from the "Batch {0}
					// failed." template with "Insert", followed by dN.XE of the original
					// exception.
					throw new gO("500", dN.TK("Batch {0} failed.", "Insert") + " " + dN.XE(exc));
				}
			}
		}

		private void ExecuteBatch()
		{
			string commandText = dys.vh().j().a();
			BX connection = G.BD();
			BO parameters = connection.N(UzB.M(commandText).N());
			VSg body = new VSg();
			// With no parameters, the body stays empty and E keeps its earlier value.
			if (parameters != null && parameters.wn() > 0)
			{
				AKS<int, VfU.QY> rows = new AKO<int, VfU.QY>();
				Bd binder = new Bd(parameters, dys.vh().j().SJ(), dys.vh().SJ(), dys.vh().SG(), (RA)G);
				// Rows are built with C for as long as parameters.XZ() returns true, and are keyed
				// 0, 1, 2… in that order.
				for (int rowIndex = 0; parameters.XZ(); rowIndex++)
				{
					VfU.QY row = C(binder, parameters, -1);
					rows.wL(rowIndex, row);
				}
				string worksheetsUrl = this.M(null) + "/items/" + this.dyv + "/workbook/worksheets/";
				int nextRow = p(dyr, y, worksheetsUrl, this.dyu) + 1;
				VfU.QR rowSet = new VfU.QR(rows);
				// E becomes the address from rowSet.h, given nextRow and parameters.wn() − 1. The
				// body is {"values": …} holding the rows produced by O.
				this.E = rowSet.h(nextRow, parameters.wn() - 1);
				string values = this.O(rowSet);
				body.oo("{");
				body.oo(dN.Ur("values", true)).oo(":");
				body.oo(values);
				body.oo("}");
			}
			string url = this.M(null) + "/items/" + this.dyv + "/workbook/worksheets/" + this.dyu + "/range(address='" + this.E + "')";
			y.JT("url", url);
			y.JT("postdata", body.ToString());
			new VfQ(this.dyr, y, new Vpe(), this).s();
			// Jf.z runs after VfQ's s() returns and receives whatever Gn has added to batchRows by
			// then.
			Jf.z(this.dzk, connection, this.batchRows);
		}

		public void Gn(VId c)
		{
			// The first returned row seeds the Id counter at its rss:rowIndex plus one, so
			// rowIndex 9 gives Ids 10, 11, …; -1 marks the counter as unset.
			if (nextRowId < 0)
			{
				nextRowId = dN.Mr(c.of("rss:rowIndex"), 0) + 1;
			}
			dyr.Jf("Id", Convert.ToString(nextRowId++));
			if (isBatch)
			{
				batchRows.Add(j(c));
			}
			else
			{
				dyr.Vw();
			}
		}

		public string wm()
		{
			string result = null;
			return result;
		}

		private bool isBatch = false;

		private VgH<VId> batchRows = new VgH<VId>();

		private int nextRowId = -1;
	}

}
