/*
 * Wraps update_record in recordTemplate under the lower-cased gpobject name, sets companykeyid to
 * "-1", and submits it through context.BS with KNH; YO collects the returned rows.
 */
namespace dpp150Q
{
    using System;

	class Kwj : KwX, li, NQ
	{
		private KgX rows = new KgX();
		private static string recordTemplate = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";

		public void Ym(Kaf context)
		{
			I(context);

			string record = R.GetAttr("update_record");
			string gpObject = context.XY("gpobject").ToLower();
			rows.Clear();

			X.SetAttr("companykeyid", "-1");
			X.SetAttr("record", String.Format(recordTemplate, gpObject, record));
			context.BS(new KNH(), X, this);
		}
		public string qW()
		{
			string result = "";
			return result;
		}
		public void YO(KjK row)
		{
			Kyj item = ((KjR)row).p();
			rows.Add(item);
		}
	}
}
