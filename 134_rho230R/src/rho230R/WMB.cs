/*
 * Prepares and runs a table scan request held in the node N. A value in "rows@next" continues an
 * earlier scan. Otherwise the table name and an optional parameter clause become scanner settings.
 * The request then runs with this object as its callback.
 */
namespace rho230R
{
	using System;

	internal class WMB : WAy, jH, LCj
	{
		public void Ol(WCB throughput)
		{
			R.qU();
		}

		public string Om()
		{
			string hidden = null;

			return hidden;
		}

		private int scannerLimit = 0;
		private int pushCount = 0;

		public void Ek(tEV a)
		{
			M(a);

			if (!KO.jj(N.lR("rows@next")))
			{
				// The continuation is split on "|" into url, previous push count and limit. For
				// example, "u|2|50" sets url u, pushCount 3 and scannerLimit 50.
				var next = KO.JU(N.lR("rows@next"), false, "|");
				N.UO("url", next[0]);

				pushCount = KO.AS(next[1]) + 1;
				N.UO("pushCount", KO.AZ(pushCount));

				scannerLimit = KO.AS(next[2]);
				N.UO("scannerLimit", KO.AZ(scannerLimit));
			}
			else
			{
				var tn = KO.RA(N.lR("TableName"), "");
				if (KO.jj(tn))
				{
					throw new pA("ApacheHBaseScanTable", "TableName can not be empty.");
				}

				N.UO("pushCount", KO.AZ(pushCount));

				var clause = KO.RA(N.lR("Parameter"), "");
				if (!KO.jj(clause))
				{
					var parser = new WMU();
					var p = new WMN(clause, parser);
					p.g();
					var map = parser.V();
					if (map.o("LIMIT") != null)
					{
						N.UO("scannerLimit", map.o("LIMIT").UO(0));
					}
					if (map.o("STARTROW") != null)
					{
						N.UO("scannerStartRow", map.o("STARTROW").UO(0));
					}
					if (map.o("STOPROW") != null)
					{
						N.UO("scannerStopRow", map.o("STOPROW").UO(0));
					}
					if (map.o("COLUMNS") != null)
					{
						for (int i = 0; i < map.o("COLUMNS").Wa(); i++)
						{
							N.bm("columns", map.o("COLUMNS").UO(i), i);
						}
					}
					if (map.o("TIMERANGE") != null)
					{
						N.UO("scannerStartTimestamp", map.o("TIMERANGE").UO(0));
						N.UO("scannerStopTimestamp", map.o("TIMERANGE").UO(1));
					}
					if (parser.w() != null)
					{
						var sqlWalker = new WMH();
						var filter = sqlWalker.o(parser.w());
						N.UO("scannerFilter", filter.Rz());
					}
				}
			}

			// Any failure of the request is rewrapped as pA, with the original exception kept as
			// the inner cause.
			try
			{
				R.bX(new WiD(), N, this);
			}
			catch (System.Exception t)
			{
				throw new pA("ApacheHBaseScanTable", t.Message, t);
			}
		}
	}
}
