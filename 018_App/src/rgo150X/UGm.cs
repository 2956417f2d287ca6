/*
 * Deletes one item named by the "id" input and reports the result as a success output. Yr throws
 * through UGS.p when oaa.EP reports true for the id, so no request is sent in that case. Otherwise
 * it joins UUz.d and the EK-processed id into a path, calls K with UUp.O, and sets success from
 * oaa.EP applied to the response. YG declares the one required input and the one output.
 */
using rsb.bsp.common;
using rsb.hrac.common;
using rsb.tun.common;
using rsb.ves.common;

namespace rgo150X
{
	internal class UGm : UUz, QU
    {
		public void Yr(oti c)
		{
			((opQ)this).R = c;
			string calendarId;
			string authToken;
			string Output;
            bool condition = oaa.Q();
			if (condition)
			{
				oaa.XJ(c, null);
			}
			calendarId = c.ND("id");
            condition = oaa.EP(calendarId);
			if (condition)
			{
				throw UGS.p("DeleteException", "The Id must be specified.", new object[0]);
			}
			authToken = base.U(c, UUz.v);
			// The id is the only segment after UUz.d, joined with a single "/".
			string path = UUz.d + "/" + oaa.EK(calendarId);
			Output = "";
			try
			{
				Output = this.K(UUp.O, null, authToken, path);
			}
			catch (ota ex)
			{
				condition = oaa.EP(Output);
                if (condition)
                {
                    this.B(ex);
                }
                else
                {
                    throw new oai(Output);
                }
			}
            
			// success is "true" exactly when oaa.EP reports true for Output, the same test that
			// rejects the id above.
			condition = oaa.EP(Output);
			if (condition)
			{
				c.lG("success", "true");
			}
			else
			{
				c.lG("success", "false");
			}
			c.lV("Delete calendar " + calendarId, null);
		}
		public string YG()
		{
			oyD info = new oyD();
			info.fS("<rsb:info desc='Deletes a calendar.'>");
			info.fS(UUp.W);
			info.fS(UUp.x);
			info.fS(UUp.czm);
			info.fS(UUp.l);
			info.fS(UUp.F);
			info.fS(UUp.Y);
			info.fS(UUp.j);
			info.fS("<input name=id             desc='The calendar identifier.' required=true />");
			info.fS("<output name=success       desc='Delete the calendar success or not.'/>");
			info.fS("</rsb:info>");
			return info.ToString();
		}
	}
}
