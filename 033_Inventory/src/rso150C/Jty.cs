/*
 * Lists the roles on a SharePoint site, or those of one user when the user input is set. Gm
 * creates a gw client that reports back through gt and starts the request. During the request, the
 * Q callback adds a RoleInfo for each role it receives. After the request finishes and JiL.f has
 * run, each role is written as one output row. The other gt callbacks do nothing here.
 */
namespace rso150C
{
	using System;
	using System.Threading;
	
	using System.Xml.Serialization;
	using System.Security.Cryptography;
	
	using Microsoft.VisualBasic;

	internal class Jty : St, gt
	{
		private gw client;

		private JAh context;

		/// <summary>
		/// Collected by Q during the request and cleared at the start of each Gm.
		/// </summary>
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
			// A non-empty user calls hM with that login; otherwise X is called with no argument.
			try
			{
				if(!JeM.fa(input.St("user")))
				{
					this.client.hM(input.St("user"));
				}
				else
				{
					this.client.X();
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
				this.WriteRole((RoleInfo) this.results.s(num));
			}
		}
		
		public string tB()
		{
			return("<rsb:info desc='Lists all the roles on a SharePoint site or the roles associated with a specified user.'>" + JPw.M(JiL.g) + JiL.J + "<input name=user               desc='The login name of the user to return roles for.'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><output name=ishidden \t          desc='A boolean indicating if the role is hidden or not.' /><output name=description        desc='A description of the role.' /><output name=id                 desc='A unique Id for the role. This is assigned by SharePoint and will be populated after calling the ListGroups method.' /><output name=name               desc='The name of the role.' /><output name=permissions        desc='A long representing the permissions of the role.' /><output name=roletype           desc='The type of role.' /></rsb:info>");
		}

		/// <summary>
		/// IsHidden becomes True or False through string.Concat, and Permissions becomes its
		/// decimal text. QH closes the row, so all six fields are set before it.
		/// </summary>
		private void WriteRole(RoleInfo role)
		{
			this.context.tn("ishidden", string.Concat(role.IsHidden));
			this.context.tn("description", role.Description);
			this.context.tn("id", role.Id);
			this.context.tn("name", role.Name);
			this.context.tn("roletype", role.RoleType);
			this.context.tn("permissions", string.Concat(role.Permissions));
			this.context.QH();
		}
		
		public void Jv(int code, string description)
		{
		}

		/// <summary>
		/// The one-element handled array carries JwC.N's result back; if JwC.N throws, handled[0]
		/// keeps its incoming value.
		/// </summary>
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
		
		public void e(string description, string id, string name, string text4, string text5)
		{
		}

		/// <summary>
		/// Copies the callback's values into a new RoleInfo, including the long permissions value
		/// as is.
		/// </summary>
		public void Q(string description, bool hidden, string id, string name, long permissions, string roleType)
		{
			RoleInfo role = new RoleInfo();
			role.Description = description;
			role.Id = id;
			role.Name = name;
			role.IsHidden = hidden;
			role.Permissions = permissions;
			role.RoleType = roleType;
			this.results.Add(role);
		}
		
		public void C(string text1, string text2, bool flag, bool flag2, string text5, string text6, string text7, string text8)
		{
		}
	}
}
