using System;
namespace rqo150A
{
	internal class WQU: Wcz, lhk
	{
		public void LO(lty input)
		{
			zc priceLevel=new zc();
			bool flag;
			try
			{
				mo(input, priceLevel);
				U(input, priceLevel);
				flag=lGD.BI(input.YC("id"));
				// id wins when both are given; name is only read when the id check fails.
				if (!flag)
				{
					priceLevel.I(input.YC("id"));
				}
				else
				{
					flag=lGD.BI(input.YC("name"));
					if (!flag)
					{
						priceLevel.n(input.YC("name"));
					}
					else
					{
						throw new lGW("You must specify either 'id' or 'name'.");
					}
				}
				M(input, priceLevel, "");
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
			sb.SN("<rsb:info                   desc='Searches Price Levels in QuickBooks by name.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name=id      \t\tdesc='The price level ID. Either id or name must be provided.' />");
			sb.SN("<input name=name    \t\tdesc='The price level name. Either id or name must be provided.' />");
			sb.SN(n);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
	}
}
