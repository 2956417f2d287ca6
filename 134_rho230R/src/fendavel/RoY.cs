/*
 * A ValueFilter parsed from a compare operator and a "type:value" comparator string. Kt emits the
 * operator and a nested comparator object holding the type and the value.
 */
using System;
using fendavel;
namespace fendavel
{
	internal sealed class RoY :Rcx
	{
		private string compareOp;
		private string comparatorType;

		public RoY(string compareOp, string comparatorType, string value):base()
		{
			this.compareOp = compareOp;
			this.comparatorType = comparatorType;
			dmh = value;
		}

		public static RoY n(UfJ<string> parameters)
		{
			bool invalid = parameters == null || !(parameters.hg() == 2);
			if (!invalid)
			{
				string comparator = parameters.cc(1);
				// IndexOf finds only the first ':'; when there is none, the method falls through
				// to the WY throw, just as it does for a wrong parameter count.
				int separator = comparator.IndexOf(':');
				bool hasSeparator = separator != -1;
				if (hasSeparator)
				{
					return new RoY(Rcx.p.w(parameters.cc(0)), Rcx.J.w(Rho.a(comparator, 0, separator).ToUpper()), Rho.R(comparator, separator + 1));
				}
			}
			throw new WY("HbaseFilter", "ValueFilter expected two parameters, such as ValueFilter(compareOp, comparator:value)");
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			// Only a comparator type equal to "SubstringComparator" sends dmh unchanged; every
			// other type passes it through vE.Ci and vE.Ck first.
			json.So("{\"type\":\"ValueFilter\",\"op\":\"").So(compareOp).So("\",\"comparator\":{\"type\":\"").So(comparatorType).So("\",\"value\":\"").So(comparatorType.Equals("SubstringComparator") ? dmh : vE.Ck(vE.Ci(dmh))).So("\"}}");
			string result = json.ToString();
			return result;
		}
	}
}
