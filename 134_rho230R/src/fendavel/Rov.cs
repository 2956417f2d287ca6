/*
 * A SingleColumnValueExcludeFilter holding family B, qualifier M, compare operator S, comparator
 * type G, value dmh and the two flags k and W. It is parsed from four or six parameters, and Kt
 * writes every field into one JSON object with the flags as bare lowercase booleans.
 */
using System;
using fendavel;
namespace fendavel
{
	internal sealed class Rov :Rcx
	{
		internal string B;
		internal string M;
		internal string S;
		internal string G;
		internal bool k;
		internal bool W;

		public Rov(string family, string qualifier, string compareOp, string comparatorType, string value, bool filterIfMissing, bool latestVersionOnly):base()
		{
			// These defaults are overwritten a few lines later, so the constructor's arguments
			// alone decide k and W.
			k = false;
			W = true;
			B = family;
			M = qualifier;
			S = compareOp;
			G = comparatorType;
			dmh = value;
			k = filterIfMissing;
			W = latestVersionOnly;
		}

		public static Rov H(UfJ<string> parameters)
		{
			// Four parameters are family, qualifier, operator and "type:value", with the flags
			// fixed at false and true.
			if (parameters != null && parameters.hg() == 4)
			{
				string comparator = parameters.cc(3);
				int separator = comparator.IndexOf(':');
				bool hasSeparator = separator != -1;
				if (hasSeparator)
				{
					return new Rov(parameters.cc(0), parameters.cc(1), Rcx.p.w(parameters.cc(2)), Rcx.J.w(Rho.a(comparator, 0, separator).ToUpper()), Rho.R(comparator, separator + 1), false, true);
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
						return new Rov(parameters.cc(0), parameters.cc(1), Rcx.p.w(parameters.cc(2)), Rcx.J.w(Rho.a(comparator, 0, separator).ToUpper()), Rho.R(comparator, separator + 1), vE.Ij(parameters.cc(4), false), vE.Ij(parameters.cc(5), true));
					}
				}
			}
			throw new WY("HbaseFilter", "SingleColumnValueExcludeFilter expected four or six parameters, such as SingleColumnValueExcludeFilter(family, qualifier, compareOp, comparator:value)or SingleColumnValueExcludeFilter(family, qualifier, compareOp, comparator:value, filterIfMissing, getLatestVersionOnly)");
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			// Only the type "SubstringComparator" sends dmh without vE.Ci and vE.Ck, so G must be
			// non-null here.
			json.So("{\"type\":\"SingleColumnValueExcludeFilter\",\"op\":\"").So(S).So("\",\"family\":\"").So(vE.Ck(vE.Ci(B))).So("\",\"qualifier\":\"").So(vE.Ck(vE.Ci(M))).So("\",\"ifMissing\":").So(vE.DV(k).ToLower()).So(",\"latestVersion\":").So(vE.DV(W).ToLower()).So(",\"comparator\":{\"type\":\"").So(G).So("\",\"value\":\"").So(G.Equals("SubstringComparator") ? dmh : vE.Ck(vE.Ci(dmh))).So("\"}}");
			string result = json.ToString();
			return result;
		}
	}
}
