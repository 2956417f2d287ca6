/*
 * Updates a record by wrapping update_record in the namespaced XML root named by the lower-cased
 * gpobject. It sets companykeyid to -1 and sends the record through MAE, with FA collecting any
 * responses.
 */
using System;
using System.Data.Odbc;
using System.Security.Cryptography.X509Certificates;

namespace dpp150u {
	internal class MAb : MAr, hT, DP
	{
		const string RecordFormat = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";

		MPr responses = new MPr();

		public void FM(MvS command) {
			P(command);
			string record = cbw.GetAttr("update_record");
			string gpObject = command.EF("gpobject").ToLower();

			responses.Clear();
			cbv.SetAttr("companykeyid", "-1");
			cbv.SetAttr("record", string.Format(RecordFormat, gpObject, record));
			((MvE)command).TD(new MAE(), cbv, this);
		}

		public string Wi() {
			string result = "";
			return result;
		}

		public void FA(Mii item) {
			Mvf row = ((Mij)item).m();
			responses.Add(row);

		}
	}
}
