/*
 * Lists the groups on a SharePoint site, or those of one user when the user input is set. Jiw
 * follows the same flow as the role lister Jty, but collects a JiZ for each group reported through
 * the e callback. It reads login and owner details from the gw client by position and writes each
 * group as one output row. JiZ is the plain record that carries a group from e to WriteGroup.
 */
namespace rso150C
{
	using System;
	using System.Threading;
	
	using System.Xml.Serialization;
	using System.Security.Cryptography;
	
	using Microsoft.VisualBasic;

	internal class Jiw : St, gt
	{
		private gw client;

		private JAh context;

		private JVo results = new JVo();

		public void Gm(JAh input)
		{
			this.context = input;
			this.client = new gw((gt) this);
			JiL.X(input, this.client);
			if(JeM.f())
			{
				JeM.uL(input, null);
				this.client.hr("UsePlatformHTTPClient=true");
			}
			this.results.Clear();
			try
			{
				// A non-empty user calls hP with that login; otherwise D is called with no
				// argument.
				if(!JeM.fa(input.St("user")))
				{
					this.client.hP(input.St("user"));
				}
				else
				{
					this.client.D();
				}
			}
			catch(gi exception)
			{
				JiL.D(input, this.client, exception);
				throw new Jeh(exception);
			}
			JiL.f(input, this.client);
			for(int num = 0; num < this.results.N(); num++)
			{
				this.WriteGroup((JiZ) this.results.s(num));
			}
		}
		
		public string tB()
		{
			return("<rsb:info desc='Lists all the groups on a SharePoint site or the groups associated with a specified user.'>" + JPw.M(JiL.g) + JiL.J + "<input name=user                desc='The login name of the user to return groups for.'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><output name=defaultlogin \t    desc='The user name of the default user for the group. This value should be in the format: DOMAIN\\username.' /><output name=description        desc='A description of the group.' /><output name=id                 desc='A unique Id for the group. This is assigned by SharePoint and will be populated after calling the ListGroups method.' /><output name=name               desc='The name of the group.' /><output name=ownerlogin         desc='The user name of the owner of the group. This value should be in the format: DOMAIN\\username.' /><output name=ownertype          desc='The type of owner. User or group.' /></rsb:info>");
		}

		/// <summary>
		/// An OwnerType of 0 writes User, and any other value, including the default -1, writes
		/// Group; QH then closes the row.
		/// </summary>
		private void WriteGroup(JiZ group)
		{
			this.context.tn("defaultlogin", group.DefaultLogin);
			this.context.tn("description", group.Description);
			this.context.tn("id", group.Id);
			this.context.tn("name", group.Name);
			this.context.tn("ownerlogin", group.OwnerLogin);
			if(group.OwnerType == 0)
			{
				this.context.tn("ownertype", "User");
			}
			else
			{
				this.context.tn("ownertype", "Group");
			}
			this.context.QH();
		}

		public void Jv(int code, string description)
		{
		}

		public void l(byte[] data, string text, string text2, string text3, bool[] handled)
		{
			try
			{
				handled[0] = JwC.N(this.context, data, handled[0]);
			}
			catch(Exception)
			{
			}
		}

		public void Hx(string message)
		{
		}

		/// <summary>
		/// Owner and default-login details are read at index j() minus one, the client's last
		/// entry; e.g. when j() returns 3, index 2 is read for all three values.
		/// </summary>
		public void e(string description, string id, string name, string text4, string text5)
		{
			JiZ group = new JiZ();
			group.Description = description;
			group.Id = id;
			group.Name = name;
			int num = this.client.j() - 1;
			group.DefaultLogin = this.client.f(num);
			group.OwnerLogin = this.client.T(num);
			group.OwnerType = this.client.P(num);
			this.results.Add(group);
		}

		/// <summary>
		/// Role callbacks are ignored here; only groups are collected.
		/// </summary>
		public void Q(string description, bool hidden, string id, string name, long permissions, string roleType)
		{
		}

		public void C(string text, string text2, bool flag, bool flag2, string text5, string text6, string text7, string text8)
		{
		}
	}

	internal sealed class JiZ
	{
		public string DefaultLogin = "";

		public string Description = "";

		public string Id = "";

		public string Name = "";

		public string OwnerLogin = "";

		/// <summary>
		/// Stays -1 until set from client.P; WriteGroup treats anything but 0 as Group.
		/// </summary>
		public int OwnerType = -1;

		public JiZ()
		{
		}
	}
}
