/*
 * Builds and sends a table schema request. Column family names are added as JSON path/value pairs,
 * and the pending operation selects INSERT, UPDATE or DELETE. Before the request runs, a schema
 * probe rejects inserting a table that exists or updating one that does not.
 */
namespace rho230R
{
	using System;
	using rho230R;

	internal class WMO : WAy, jH, LCj
	{
		public string Om()
		{
			string hidden;

			hidden = "";
			return hidden;
		}

		public void Ek(tEV a)
		{
			M(a);

			/************************************* TABLE *************************************/

			N.UO("rowkey", "schema");

			// The body gets a name entry, then one ColumnSchema[i]/name entry per family in
			// ColumnFamily order, but only when families are given.
			if (N.ld("ColumnFamily") > 0)
			{
				N.UY("JSONRequestPath", "/json/name");
				WMF.B("TableName", N);
				N.UY("JSONRequestValue", N.lR("TableName"));

				for (int i = 0; i < N.ld("ColumnFamily"); i++)
				{
					N.UY("JSONRequestPath", "/json/ColumnSchema[" + i + "]/name");
					N.UY("JSONRequestValue", N.UE("ColumnFamily", i));
				}
			}

			if (O.u() == LUK.uL)
			{
				N.UO("operation", "INSERT");
			}
			else if (O.u() == LUK.uP)
			{
				N.UO("operation", "UPDATE");
			}
			else if (O.u() == LUK.uE)
			{
				N.UO("operation", "DELETE");
			}

			if (KO.RA(N.lR("operation"), "").ToUpper().Equals("INSERT"))
			{
				if (TableExists())
				{
					throw new pA("ApacheHBaseModifyTable", "Table [" + N.lR("TableName") + "] already exists.");
				}
			}
			else if (KO.RA(N.lR("operation"), "").ToUpper().Equals("UPDATE"))
			{
				if (!TableExists())
				{
					throw new pA("ApacheHBaseModifyTable", "Table [" + N.lR("TableName") + "] does not exist and cannot be updated.");
				}
			}

			try
			{
				R.bX(new WiS(), N, this);
			}
			catch (pA e)
			{
				// A "400 bad request" reply to an UPDATE is rethrown with a hint that the table
				// must be enabled; other errors propagate unchanged.
				if (KO.RA(N.lR("operation"), "").ToUpper().Equals("UPDATE") && e.g().ToLower().Contains("400 bad request"))
				{
					throw new pA("ApacheHBaseDelete", "Update failed: The table could not be updated, please ensure that the table is enabled. (" + e.g() + ")");
				}
				else
				{
					throw;
				}
			}
		}


		private bool TableExists()
		{
			var cjc = new WH(this.N, this.q);

			cjc.xF(WiL.o(this.N) + KO.jE(this.N.lR("tablename")) + "/schema");
			cjc.Wc(true);

			cjc.I("application/x-protobuf");

			var ccj = new Wt(cjc);

			// Any error while fetching the schema counts as the table not existing; ccj.e() runs
			// in every case.
			try
			{
				ccj.u();
				return true;
			}
			catch (System.Exception e) {
			}
			finally
			{
				ccj.e();
			}
			return false;
		}

		public void Ol(WCB throughput)
		{
			R.qU();
		}
	}
}
