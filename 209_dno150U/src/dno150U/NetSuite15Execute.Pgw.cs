/*
 * Reads the account's domains. Y passes a PrD, the settings and itself to bG, then copies
 * webservicesdomain, restdomain and systemdomain from the first row in results into X, S and r.
 * When no row arrives, the fields keep their earlier values. results is cleared afterwards, so the
 * next call starts empty.
 */
using EvdeFen.DotNet.ExcelCommand;
using EvdeFen.Seven;

namespace dno150U
{
	/// <summary>
	/// Retrieves the web services, REST and system domains of the account.
	/// </summary>
	internal class Pgw : Pgb, TX
	{

		#region Member Variables

		public string X = "";

		public string S = "";

		public string r = "";

		private Pes results = new Pes();

		#endregion

		#region Public Methods

		public void Y(PnY input, PbT settings)
		{
			((PnK)input).bG(new PrD(), settings, this);
			bool flag = results.e() > 0;
			if (flag)
			{
				PnZ row = (PnZ)results.v(0);
				X = row.f("webservicesdomain");
				S = row.f("restdomain");
				r = row.f("systemdomain");
			}
			results.Clear();
		}

		#endregion

		#region TX Implementation

		public void pz(PbT resultSet)
		{
			PnZ row = ((Pbg)resultSet).j();
			results.Add(row);
		}

		#endregion

	}

}
