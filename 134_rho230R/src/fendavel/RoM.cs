/*
 * A ColumnRangeFilter with minimum and maximum column names and an inclusive flag for each. It is
 * parsed from four parameters, and Kt emits quoted names and bare lowercase booleans.
 */
using System;
using fendavel;
namespace fendavel
{
	internal sealed class RoM :Rcx
	{
		private string minColumn;
		private string maxColumn;
		private bool minColumnInclusive;
		private bool maxColumnInclusive;

		public RoM(string minColumn, bool minColumnInclusive, string maxColumn, bool maxColumnInclusive):base()
		{
			// Both defaults are overwritten a few lines later, so the constructor's arguments
			// alone decide the flags.
			this.minColumnInclusive = true;
			this.maxColumnInclusive = true;
			this.minColumn = minColumn;
			this.minColumnInclusive = minColumnInclusive;
			this.maxColumn = maxColumn;
			this.maxColumnInclusive = maxColumnInclusive;
		}

		public static RoM O(UfJ<string> parameters)
		{
			RoM filter;
			bool invalid = parameters == null || !(parameters.hg() == 4);
			if (!invalid)
			{
				// Parameter order is min, minInclusive, max, maxInclusive; both flag texts go
				// through vE.Ij with true as the second argument.
				filter = new RoM(parameters.cc(0), vE.Ij(parameters.cc(1), true), parameters.cc(2), vE.Ij(parameters.cc(3), true));
			}
			else
			{
				throw new WY("HbaseFilter", "ColumnRangeFilter excepted four parameters, such as ColumnRangeFilter(minColumn, minColumnInclusive, maxColumn, maxColumnInclusive)");
			}
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			json.So("{\"type\": \"ColumnRangeFilter\",  ").So("\"minColumn\":\"").So(vE.Ck(vE.Ci(minColumn))).So("\",  \"minColumnInclusive\":").So(vE.DV(minColumnInclusive).ToLower()).So(",  \"maxColumn\":\"").So(vE.Ck(vE.Ci(maxColumn))).So("\",  \"maxColumnInclusive\":").So(vE.DV(maxColumnInclusive).ToLower()).So("}");
			string result = json.ToString();
			return result;
		}
	}
}
