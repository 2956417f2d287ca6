/*
 * A SingleColumnValueFilter holding family B, qualifier M, compare operator S, comparator type G,
 * value dmh and two flags, dmi and dmj. It is either parsed from four or six parameters by e, or
 * built empty and filled through the setters. Kt writes every field into one JSON object, with the
 * two flags as bare lowercase booleans.
 */
using System;
using fendavel;
namespace fendavel
{
	internal sealed class Rok :Rcx
	{
		internal string B;
		internal string M;
		internal string S;
		internal string G;
		internal bool dmi;
		internal bool dmj;

		public Rok()
			: base()
		{
			// The defaults, dmi false and dmj true, match the flags that the four-parameter form
			// of e passes.
			dmi = false;
			dmj = true;
		}

		public Rok(string family, string qualifier, string compareOp, string comparatorType, string value, bool filterIfMissing, bool latestVersionOnly)
			: base()
		{
			dmi = false;
			dmj = true;
			B = family;
			M = qualifier;
			S = compareOp;
			G = comparatorType;
			dmh = value;
			dmi = filterIfMissing;
			dmj = latestVersionOnly;
		}

		public static Rok e(UfJ<string> parameters)
		{
			// Four parameters are family, qualifier, operator and "type:value"; the flags are then
			// fixed at false and true.
			if (parameters != null && parameters.hg() == 4)
			{
				string comparator = parameters.cc(3);
				int separator = comparator.IndexOf(':');
				bool hasSeparator = separator != -1;
				if (hasSeparator)
				{
					return new Rok(parameters.cc(0), parameters.cc(1), Rcx.p.w(parameters.cc(2)), Rcx.J.w(Rho.a(comparator, 0, separator).ToUpper()), Rho.R(comparator, separator + 1), false, true);
				}
			}
			else
			{
				// Six parameters add two flag texts, read by vE.Ij with false and true as second
				// arguments. In either form, a comparator with no ':' ends in the WY throw.
				bool sixParameters = parameters != null && parameters.hg() == 6;
				if (sixParameters)
				{
					string comparator = parameters.cc(3);
					int separator = comparator.IndexOf(':');
					bool hasSeparator = separator != -1;
					if (hasSeparator)
					{
						return new Rok(parameters.cc(0), parameters.cc(1), Rcx.p.w(parameters.cc(2)), Rcx.J.w(Rho.a(comparator, 0, separator).ToUpper()), Rho.R(comparator, separator + 1), vE.Ij(parameters.cc(4), false), vE.Ij(parameters.cc(5), true));
					}
				}
			}
			throw new WY("HbaseFilter", "SingleColumnValueFilter expected four or six parameters, such as SingleColumnValueFilter(family, qualifier, compareOp, comparator:value)or SingleColumnValueFilter(family, qualifier, compareOp, comparator:value, filterIfMissing, getLatestVersionOnly)");
		}

		public void f(string column)
		{
			// When vE.El returns a single element, M keeps whatever it held before.
			string[] parts = vE.El(column, ":");
			B = parts[0];
			bool hasQualifier = parts.Length > 1;
			if (hasQualifier)
			{
				M = parts[1];
			}
		}

		public void H(string compareOp)
		{
			S = compareOp;
		}

		public void q(string comparatorType)
		{
			G = comparatorType;
		}

		public void k(bool filterIfMissing)
		{
			dmi = filterIfMissing;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			// G must be set before Kt runs, since G.Equals is called on it; only the type
			// "SubstringComparator" sends dmh without vE.Ci and vE.Ck.
			json.So("{\"type\":\"SingleColumnValueFilter\",\"op\":\"").So(S).So("\",\"family\":\"").So(vE.Ck(vE.Ci(B))).So("\",\"qualifier\":\"").So(vE.Ck(vE.Ci(M))).So("\",\"ifMissing\":").So(vE.DV(dmi).ToLower()).So(",\"latestVersion\":").So(vE.DV(dmj).ToLower()).So(",\"comparator\":{\"type\":\"").So(G).So("\",\"value\":\"").So(G.Equals("SubstringComparator") ? dmh : vE.Ck(vE.Ci(dmh))).So("\"}}");
			string result = json.ToString();
			return result;
		}
	}
}
