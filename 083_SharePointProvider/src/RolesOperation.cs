/*
 * Lists SharePoint roles, either all roles on the site or only those of one user, and writes each
 * role as an output row. Execute sets up a ServerConnectionWriter with this object as its callback
 * and makes one request. During that request the client calls OnRoleRow once per role, and each
 * call stores a RoleInfo in roles. After the request returns and the exchange is logged, WriteRole
 * emits the roles in arrival order.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal class RolesOperation : ActivityBase, IPrincipalCallback 
	{
		/// <summary>
		/// Filled during the request and cleared at the start of each Execute so that earlier
		/// results are not repeated.
		/// </summary>
		private ObjectList roles = new ObjectList();
		
		private ServerConnectionWriter client;
		
		private ActivityContext context;
		
		public void Execute(ActivityContext ctx) 
		{
			context = ctx;
			client = new ServerConnectionWriter(this);
			SharePointConnector.ApplyServerConnectionSettings(ctx, client);
			if (PlatformHelper.UsePlatformHttpClient()) 
			{
				PlatformHelper.ConfigurePlatformClient(ctx, null);
				client.Config("UsePlatformHTTPClient=true");
			}
			roles.Clear();
			try 
			{
				// A non-empty user input requests only that user's roles; otherwise the site's
				// roles are requested.
				if (!PlatformHelper.IsNullOrEmpty(ctx.GetInput("user"))) 
				{
					client.GetRoleCollectionFromUser(ctx.GetInput("user"));
				}
				else 
				{
					client.GetRoleCollection();
				}
			}
			catch (ClientException ex) 
			{
				SharePointConnector.LogServerExchangeAndError(ctx, client, ex);
				throw new AddressException(ex);
			}
			SharePointConnector.LogServerExchange(ctx, client);
			for (int index = 0; index < roles.Size(); index++) 
			{
				WriteRole((RoleInfo)roles.Get(index));
			}
		}
		
		public string Describe() 
		{
			string result = "<rsb:info desc='Lists all the roles on a SharePoint site or the roles associated with a specified user.'>" + TextHelper.FormatPrefix(SharePointConnector.ProviderPrefix) + SharePointConnector.AllInputDefinitions + "<input name=user               desc='The login name of the user to return roles for.'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><output name=ishidden \t          desc='A boolean indicating if the role is hidden or not.' /><output name=description        desc='A description of the role.' /><output name=id                 desc='A unique Id for the role. This is assigned by SharePoint and will be populated after calling the ListGroups method.' /><output name=name               desc='The name of the role.' /><output name=permissions        desc='A long representing the permissions of the role.' /><output name=roletype           desc='The type of role.' /></rsb:info>";
			return result;
		}
		
		private void WriteRole(RoleInfo role) 
		{
			// The boolean and long values are converted by string concatenation, so a hidden role
			// gives "True" and permissions appear as decimal text.
			context.SetOutput("ishidden", "" + role.IsHidden);
			context.SetOutput("description", role.Description);
			context.SetOutput("id", role.Id);
			context.SetOutput("name", role.Name);
			context.SetOutput("roletype", role.RoleType);
			context.SetOutput("permissions", "" + role.Permissions);
			context.PushRow();
		}
		public void OnStatus(int code, string message) 
		{
		}
		public void OnData(byte[] data, string first, string second, string third, bool[] flags) 
		{
			try 
			{
				// The value returned for this chunk is stored back in flags[0], so the next chunk
				// is processed with it.
				flags[0] = ChunkHandler.Process(context, data, flags[0]);
			}
			catch (Exception) {}
		}
		public void OnWarning(string message) 
		{
		}
		public void OnGroupRow(string description, string id, string name, string extra1, string extra2) 
		{
		}
		/// <summary>
		/// Copies every reported value, so Permissions never keeps its -1 default for the rows
		/// added here.
		/// </summary>
		public void OnRoleRow(string description, bool hidden, string id, string name, long permissions, string roleType) 
		{
			RoleInfo role = new RoleInfo();
			role.Description = description;
			role.Id = id;
			role.Name = name;
			role.IsHidden = hidden;
			role.Permissions = permissions;
			role.RoleType = roleType;
			roles.Add(role);
		}
		public void OnExtra(string first, string second, bool flag1, bool flag2, string third, string fourth, string fifth, string sixth) 
		{
		}
	}
}
