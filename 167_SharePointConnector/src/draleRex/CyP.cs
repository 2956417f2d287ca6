/*
 * Adds one or more SharePoint groups from indexed inputs, then reports the first one. For each
 * value of name, component.b() is called and the matching description, ownerlogin, defaultlogin
 * and ownertype values are set at the same index. Once the loop ends, o() runs a single time for
 * the whole batch. A single output row is built from index 0, and Cyx.w runs after that row.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using rsb;
using rsbb;
using System.Management;
using beta;
using rsb0;
using rso2;
namespace draleRex
{
	internal class CyP : Rt
	{
		private iyL component;
		private RSM context;

		public void a(RSM context)
		{
			this.context = context;
			component = new iyL();
			Cyx.d(context, component);
			if (LE.w())
			{
				LE.Aw(context, null);
				component.aj("UsePlatformHTTPClient=true");
			}
			try
			{
				// The number of name values sets the loop count, so extra values of the other
				// inputs are ignored. Shorter inputs leave later indexes unset: with 3 names and 1
				// description, only group 0 gets a description.
				for (int i = 0; i < context.cP("name"); i++)
				{
					component.b();
					if (context.cP("name") > i)
					{
						component.N(i, context.Kh("name", i));
					}
					if (context.cP("description") > i)
					{
						component.F(i, context.Kh("description", i));
					}
					if (context.cP("ownerlogin") > i)
					{
						component.H(i, context.Kh("ownerlogin", i));
					}
					if (context.cP("defaultlogin") > i)
					{
						component.g(i, context.Kh("defaultlogin", i));
					}
					if (context.cP("ownertype") > i)
					{
						// Ownertype "User" in any letter case maps to 0. Every other value, such
						// as "Group" or "team", maps to 1.
						if (context.Kh("ownertype", i).ToLower().Equals("user"))
						{
							component.k(i, 0);
						}
						else
						{
							component.k(i, 1);
						}
					}
				}
				// Called once after all groups are staged, not once per group.
				component.o();
			}
			catch (iyK ex)
			{
				Cyx.r(context, component, ex);
				throw new LK(ex);
			}
			// Only index 0 is reported, even when several groups were added in this call.
			context.KG("defaultlogin", component.u(0));
			context.KG("description", component.i(0));
			// A null name becomes an empty string.
			context.KG("name", component.d(0) ?? "");
			context.KG("ownerlogin", component.H(0));
			// Maps back with the same rule as the input: 0 becomes "User" and any other value
			// becomes "Group".
			if (component.X(0) == 0)
			{
				context.KG("ownertype", "User");
			}
			else
			{
				context.KG("ownertype", "Group");
			}
			context.ja();
			Cyx.w(context, component);
		}

		public string y()
		{
			return "<rsb:info desc='Adds groups to the SharePoint site.'>" + Kn.k(Cyx.ctr) + Cyx.O + "<input name=name#               desc='The name of the role to be added.' required='true'/><input name=description#        desc='A description for the role.' /><input name=ownerlogin#         desc='The user name of the owner of the group. This value should be in the format: DOMAIN\\username.' /><input name=ownertype#          desc='The type of owner. User or group.' /><input name=defaultlogin# \t    desc='The user name of the default user for the group. This value should be in the format: DOMAIN\\username.' /><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><output name=description        desc='A description of the group.' /><output name=name               desc='The name of the group.' /><output name=ownerlogin         desc='The user name of the owner of the group. This value should be in the format: DOMAIN\\username.' /><output name=ownertype          desc='The type of owner. User or group.' /><output name=defaultlogin \t    desc='The user name of the default user for the group. This value should be in the format: DOMAIN\\username.' /></rsb:info>";
		}

		public CyP()
		{
		}
	}
}
