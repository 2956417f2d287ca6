/*
 * Extends EpX with the YOUTUBEANALYTICS_SELECT command. That command expands to a URL query string
 * built from the where clause's equality conditions. Each condition's column is mapped to its
 * other:xpath name, and its value is URL-escaped. Other commands fall through to the base.
 */
using System;
using EvdeFen.Trax;
using rsb;

namespace by160I
{
	class Eli : EpX
	{
		public override EXr<string> Fr()
		{
			EXr<string> retList =  base.Fr();
			
			// Special command for YOUTUBE_ANALYTICS_SELECT
			retList.Add("YOUTUBEANALYTICS_SELECT");
			
			return retList;
		}
	
		// Append YOUTUBE_ANALYTICS_SELECT with its value as URL
		public override string gg(string a, JF d)
		{
			// An empty result means the command was neither select nor delete, so base.gg expands
			// it.
			string retString = YOUTUBEANALYTICS_SELECT(a, d);
			
			if (retString == null || retString.Length == 0)
				retString = base.gg(a, d);
			
			return retString;
		}
		
		/// <summary>
		/// Holds the collected conditions. It is replaced with a new list on each select or delete
		/// expansion and is read by YOUTUBEANALYTICS_SELECT_START.
		/// </summary>
		public EXr<PT> l = null;
			
		private static string getConditionValue(lJ a, EXr<Jo> d)
		{
			string ret = "";

			if (a.D.U() && d != null) {
				Jo selColInfo = JE.e (d, a.D.f);
				if (selColInfo != null && selColInfo.I != null) {
					ret = selColInfo.I.ToString ();
				}
			} else {
				ret = a.D.f;
			}
			return ret;
		}
		
		//SELECT {-command-}, DELETE {-command-}
		private string YOUTUBEANALYTICS_SELECT(string k2, JF d)
		{
			// Uses the first non-null clause from d.G.l, x, t and n, in that order.
			lX parsedWhereClause = d.G.l();
			
			if (parsedWhereClause == null)
			{
				parsedWhereClause = d.G.x();

				if (parsedWhereClause == null)
				{
					parsedWhereClause = d.G.t();
					if (parsedWhereClause == null) {
						parsedWhereClause = d.G.n ();
					}
				}
			}
			
			if (EUg.c(k2, "YOUTUBEANALYTICS_SELECT") || EUg.c(k2, "YOUTUBEANALYTICS_DELETE"))
			{
				l = new EXr<PT> ();

				if (parsedWhereClause.C != null) {
					collectConditions (parsedWhereClause.C, d.f);
				}

				if (EUg.c(k2, "YOUTUBEANALYTICS_SELECT")) {
					// A groupitems select must have a GroupId condition.
					if (EWH.Eo (parsedWhereClause.M, "groupitems")) {
						bool groupIdFound = false;
						for (int cnt = 0; cnt < l.i (); cnt++) {
							if (EWH.Eo (l.P (cnt).U, "groupid")) {
								groupIdFound = true;
								break;
							}
						}
						if (!groupIdFound) {
							throw ElW.c ("500", "Column {0} is required in the condition", "GroupId");
						}
					}
				}
						
				return YOUTUBEANALYTICS_SELECT_START(d.L);
			}
			else
				return "";
		}

		//SELECT {-command-} - build a dynamic url
		private string YOUTUBEANALYTICS_SELECT_START(EXr<Eig> a)
		{
			// Example: conditions GroupId='a b' and Type='x', with xpaths groupId and type, give
			// "?groupId=a%20b&type=x". A column with no match gives an empty key.
			string baseURLWithFilters = "";
			
			int filterCount = l.i ();
			
			if (filterCount > 0)
				baseURLWithFilters += "?";
			
			for (int i = 0; i < filterCount; i++) {
				String serviceCallKey = "";
				for (int j = 0; j < a.i(); j++) {
					String colName = a.P(j).GetAttr("columnname");
					if(EWH.Eo(colName, l.P(i).U)) {
						serviceCallKey = a.P(j).GetAttr("other:xpath");
						break;
					}
				}
				String temp = serviceCallKey + "=" + Uri.EscapeDataString(l.P(i).c ?? "");

				if (i == filterCount - 1)
					baseURLWithFilters += temp;
				else
					baseURLWithFilters = baseURLWithFilters + temp + "&";
			}
			return baseURLWithFilters;
		}
			
		/// <summary>
		/// Walks the condition tree. And-nodes recurse left then right, and each leaf must use "=".
		/// Any other operator fails the whole expansion.
		/// </summary>
		private void collectConditions(lm a, EXr<Jo> d)
		{		
		
			if (a is lH) {
				lH b = (lH)a;

				collectConditions (b.x, d);
				
				if (b.M != Va.And)
					throw ElW.c ("500", "Operator {0} not supported", b.M);

				collectConditions (b.u, d);		
			} else {
				lJ b = (lJ)a;

				string myKey = b.a.f;
				string oper = b.N;
				string myValue = getConditionValue (b, d);

				if (oper.Equals("="))
					this.l.Add(new Eli.PT(myKey, myValue));
				else
					throw ElW.c ("500", "Operator {0} not supported", oper);
			}
		}
		
		/* local classes */
		public sealed class PT
		{
			public string U = null;
			public string c = null;
	
			public PT(string a, string d)
			{
				U = a; 
				c = d;
			}
		}
	}
}
