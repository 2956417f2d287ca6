/*
 * Lists SharePoint groups, either every group on the site or only those of one user, and writes
 * each group as an output row. Execute configures a ServerConnectionWriter with this object as its
 * callback and then makes one request. While that request runs, the client calls OnGroupRow once
 * per group, and each call adds a GroupInfo to the groups list. Only after the request returns and
 * the exchange is logged does WriteGroup write the collected groups, in arrival order. Execute
 * sets the context and client fields and the callbacks read them, so Execute must run first.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal class GroupsOperation : ActivityBase, IPrincipalCallback 
	{
		/// <summary>
		/// OnGroupRow fills this during the request and Execute reads it afterwards; it is cleared
		/// at the start of each Execute so groups from an earlier call are not written again.
		/// </summary>
		private ObjectList groups = new ObjectList();
		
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
			groups.Clear();

			try 
			{
				// A non-empty user input limits the request to that user's groups; an empty or
				// missing input lists every group on the site.
				if (!PlatformHelper.IsNullOrEmpty(ctx.GetInput("user"))) 
				{
					client.GetGroupCollectionFromUser(ctx.GetInput("user"));
				}
				else 
				{
					client.GetGroupCollection();
				}
			}
			catch (ClientException ex) 
			{
				SharePointConnector.LogServerExchangeAndError(ctx, client, ex);
				throw new AddressException(ex);
			}
			SharePointConnector.LogServerExchange(ctx, client);

			for (int index = 0; index < groups.Size(); index++) 
			{
				WriteGroup((GroupInfo)groups.Get(index));
			}
		}
		
		public string Describe() 
		{
			string result = "<rsb:info desc='Lists all the groups on a SharePoint site or the groups associated with a specified user.'>" + TextHelper.FormatPrefix(SharePointConnector.ProviderPrefix) + SharePointConnector.AllInputDefinitions + "<input name=user                desc='The login name of the user to return groups for.'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><output name=defaultlogin \t    desc='The user name of the default user for the group. This value should be in the format: DOMAIN\\username.' /><output name=description        desc='A description of the group.' /><output name=id                 desc='A unique Id for the group. This is assigned by SharePoint and will be populated after calling the ListGroups method.' /><output name=name               desc='The name of the group.' /><output name=ownerlogin         desc='The user name of the owner of the group. This value should be in the format: DOMAIN\\username.' /><output name=ownertype          desc='The type of owner. User or group.' /></rsb:info>";
			return result;
		}
		
		private void WriteGroup(GroupInfo group) 
		{
			context.SetOutput("defaultlogin", group.DefaultLogin);
			context.SetOutput("description", group.Description);
			context.SetOutput("id", group.Id);
			context.SetOutput("name", group.Name);
			context.SetOutput("ownerlogin", group.OwnerLogin);
			// Only 0 is reported as User; every other value, including the default -1, is reported
			// as Group.
			if (group.OwnerType == 0) 
			{
				context.SetOutput("ownertype", "User");
			}
			else 
			{
				context.SetOutput("ownertype", "Group");
			}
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
			GroupInfo group = new GroupInfo();
			group.Description = description;
			group.Id = id;
			group.Name = name;
			// The owner and default-login details are read from the client at its last index,
			// which is the most recently parsed group; with three groups parsed so far, this reads
			// index 2.
			int last = client.GroupCount() - 1;
			group.DefaultLogin = client.GetDefaultLogin(last);
			group.OwnerLogin = client.GetOwnerLogin(last);
			group.OwnerType = client.GetOwnerType(last);
            groups.Add(group);
		}

		public void OnRoleRow(string description, bool hidden, string id, string name, long permissions, string roleType) 
		{
		}
		public void OnExtra(string first, string second, bool flag1, bool flag2, string third, string fourth, string fifth, string sixth) 
		{
		}
	}
}
