using System;
using System.Windows.Forms;

namespace dpp150e
{
	/// <summary>
	/// This class submits a record built from the update record mapping.
	/// </summary>
	internal class gBe : gBa, Mn,  Yt
	{		
		gKK iTables = new gKK();

		private static string createXml = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";

		/// <summary>
		/// This method builds the record and executes the request.
		/// </summary>
		/// <param name="criteria">Current Criteria</param>
		public void XA(belmeVan criteria)
		{
			O(criteria);
			
            string updateRecord = ccz.ro("update_record");
            string gpObject = criteria.rX("gpobject").ToLower();


			// Execute the query
			iTables.Clear();
            // A company key id of -1 is sent with every update of this kind.
            f.CX("companykeyid", "-1");
			// The root element uses the lower-cased GP object name around the mapped update
			// record.
			f.CX("record", String.Format(createXml, gpObject, updateRecord));
			((gSI)criteria).Qr(new gBI(),f,this);
		}

		public string CJ()
		{
			string iCode = "";
			return iCode;
		}

		public void Xo(gIa gpRowSet)
		{
			gSe iTable =((gId)gpRowSet).S();
			iTables.Add(iTable);
		}
	}
}
