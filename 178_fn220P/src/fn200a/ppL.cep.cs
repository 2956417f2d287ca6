/*
 * After rc(input), puts a GET to user/v1.0/user with /json/Items as the repeat element into k. It
 * then passes a new ppO and k to i.nl.
 */
using evdefen.core.host;
namespace fn200a
{
	internal class ppL : pWz, QC
	{
		public void HW(WhO input)
		{
			rc(input);
			k.gc("url", csu  + "user/v1.0/user");
			k.gc("requestType", "GET");
			k.gc("repeatElementXPath", "/json/Items");
			i.nl(new ppO(), k);
		}
		public string Hq()
		{
			string result = "";
			return result;
		}
	}

}
