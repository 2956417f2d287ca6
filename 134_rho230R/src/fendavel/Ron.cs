/*
 * Requires the TableName setting, builds a URL from RBv.Y, that name and "/schema", and runs it
 * through an RZ request and an Rf client before recording Success true. Any exception becomes WY
 * with a "Delete failed" message, and client.B runs either way.
 */
using System;
using fendavel;
namespace fendavel
{
	internal class Ron :BriroTo, xM
	{
		public string Fy()
		{
			string result = "";
			return result;
		}

		public void gZ(RRY context)
		{
			Y(context);
			RoB.H("TableName", dmc);
			string url = RBv.Y(dmc) + dmc.IK("TableName");
			url += "/schema";
			RZ request = new RZ(dmc, dmf);
			request.YW(url);
			Rf client = new Rf(request);
			try
			{
				client.e();
				J.JV("Success", "true");
				J.Qg();
			}
			catch (System.Exception ex)
			{
				throw new WY("ApacheHBaseDelete", "Delete failed: " + ex.Message);
			}
			finally
			{
				client.B();
			}
		}
	}
}
