/*
 * bG runs k and then S, which builds a navigation request. S reads the table's columns through
 * tvk.o and takes the key type from the first column whose nc() holds. It formats the fromid value
 * through O and CRx.b, sets odataversion, sourceid and destinationentityset on q, and passes q and
 * this to context.IX with a Cxn. bt calls fej.af.
 */
using System;

namespace cao220y
{
	internal class Cun : CuD, tGa, tzy
	{
		public string bz()
		{
			string result = "";
			return result;
		}
		
		public void bG(sns context) 
		{
			this.k(context);
			S(context);
		}
		
		public void S(sns context)
		{			
			string fromTable = fej.UV("fromtable");

			DQi[] columns = tvk.o((tOu)d, fromTable);

			string keyType = "";
			string tableUrl;
			
			// When fek fails the test, q's url is stored into fek, so it stays set for later calls
			// on this instance.
			if (tEv.Un(fek))
			{
				fek = q.UK("url");
			}
			
			tableUrl = CuD.i(fek, fromTable, context, ffy);
			int index;
			// Only the first match is used; with no match keyType stays "" when passed to CRx.b.
			for (index = 0; index < columns.Length; index++)
			{
				if (columns[index].nc())
				{
					keyType = columns[index].cl("other:internaldatatype");
					break;
				}
			}
			
			// The value is true when either convertdatetimetogmt or ConvertToGMT is true.
			var convertToGmt = d.jw("convertdatetimetogmt", false) ? d.jw("convertdatetimetogmt",false) : d.jw("ConvertToGMT",false);
			var version = this.D();
			// string.Concat formats the double with the current culture, so a value shown as 4,0
			// is sent as 4.0.
			q.eG("odataversion", (string.Concat(this.D()).Replace(',', '.')));
			if (!tEv.Un(context.UV("UrlId")))
			{	
				q.eG("sourceid", context.UV("UrlId"));
			}
			else
			{
				// With no UrlId, sourceid is tableUrl + "(" + formatted key + ")/".
				q.eG("sourceid", (tableUrl + "(" + O(keyType,context.UV("fromid"),version, "", convertToGmt, this.C(), o(), L(), "",true) + ")/"));
			}
			q.eG("destinationentityset", context.UV("navigationproperty"));
			
			context.IX(new Cxn(), q, this);
		}
		
		public string O(string dataType, string value, double version, string format, bool convertToGmt, string first, string second, string third, string fourth, bool flag)
		{
			string result = CRx.b(dataType, value, version, format, convertToGmt, first, second, third, fourth, flag);
			return result;
		}
		
		public void bt(sQO row)
		{
			fej.af();
		}
		
		protected internal bool ffy = false;
	}
}
