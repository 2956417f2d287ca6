/*
 * Fetches one Vendor by id or name: LO prepares a zm with mK and n. It sets the id through RG or,
 * failing that, the name through Rf, and calls o after either. It throws when lGD.BI returns true
 * for both.
 */
using System;
namespace rqo150A
{
	internal class WQs: Wbx, lhk
	{
		public void LO(lty input)
		{
			zm vendor=new zm();
			bool flag;
			try
			{
				mK(input, vendor);
				n(input, vendor);
				flag=lGD.BI(input.YC("id"));
				// id takes precedence; name is only read when the id check fails.
				if (!flag)
				{
					vendor.RG(input.YC("id"));
					o(input, vendor);
				}
				else
				{
					flag=lGD.BI(input.YC("name"));
					if (!flag)
					{
						vendor.Rf(input.YC("name"));
						o(input, vendor);
					}
					else
					{
						throw new lGW("Either id or name must be provided.");
					}
				}
			}
			catch (Exception ex)
			{
				flag=J(ex);
				if (!flag)
				{
					throw new lGW(ex);
				}
			}
		}
		public string Am()
		{
			lNb sb=new lNb();
			sb.SN("<rsb:info             desc='Gets a single Vendor in QuickBooks by ID.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name=id        desc='Vendor ID. Either id or name must be provided.' />");
			sb.SN("<input name=name      desc='Vendor name. Either id or name must be provided.' />");
			sb.SN(ddg);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
	}
}
