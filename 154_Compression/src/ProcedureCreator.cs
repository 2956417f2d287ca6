/*
 * Builds table and view listings for directory resources and runs directory write operations over
 * HTTP. The two providers each call ConfigureRequest, check a UriFormatter condition on the
 * request context, and read the AzureEnvironment setting of the connection stored under
 * "CONNECTION". They turn that setting into a base URL with CloudEndpoints.GetGraphBase and write
 * one row per resource through a helper that emits the same key set every time. Each command class
 * reads its arguments from the context and throws OperationException when StringUtil.Ts flags a
 * required one. It then builds an HttpRequest carrying the connection's OAuthAccessToken after a
 * "Bearer " prefix, sends POST or DELETE to a key path under the same base, and writes Success =
 * True.
 */
namespace Compression
{

	/// <summary>
	/// Lists seven resources with TableType TABLE, every one with kind EntitySet, SupportsOffset
	/// "false" and includeselect "true".
	/// </summary>
	internal class EntitySetTableProvider : ODataTableSchemaProvider, IRequestPart
	{

		/// <summary>
		/// ConfigureRequest runs before the UriFormatter.Vk check, and no row is written when Vk
		/// returns false. UseIdUrl is cleared before the first row. Each row adds its own version
		/// segment to the base, so one listing can mix v1.0 and beta paths, as
		/// OnPremisesDirectorySynchronization does.
		/// </summary>
		public void ProcessRequest(IRequestContext context)
		{
			this.ConfigureRequest(context);
			DriverConnection connection;
			string environment, graphBase;
			if (UriFormatter.Vk(context))
			{
				connection = (DriverConnection) context.xL("CONNECTION");
				environment = StringUtil.Hn(connection.FI("AzureEnvironment"), "GLOBAL");
				// No separator is added between this base and the relative paths below, such as
				// "v1.0/domains".
				graphBase = CloudEndpoints.GetGraphBase(environment);
				UseIdUrl = false;
				AddTableRow(context, "Domains", graphBase + "v1.0/domains", "EntitySet", "domain", "false", "true");
				AddTableRow(context, "Devices", graphBase + "v1.0/devices", "EntitySet", "device", "false", "true");
				AddTableRow(context, "Groups", graphBase + "v1.0/groups", "EntitySet", "group", "false", "true");
				AddTableRow(context, "Users", graphBase + "v1.0/users", "EntitySet", "user", "false", "true");
				AddTableRow(context, "Applications", graphBase + "v1.0/applications", "EntitySet", "application", "false", "true");
				AddTableRow(context, "OnPremisesDirectorySynchronization", graphBase + "beta/directory/onPremisesSynchronization", "EntitySet", "onPremisesDirectorySynchronization", "false", "true");
				AddTableRow(context, "Organization", graphBase + "v1.0/organization", "EntitySet", "organization", "false", "true");
			}
		}

		/// <summary>
		/// Returns an empty string, while ViewTableProvider's GetDefaultText returns null.
		/// </summary>
		public string GetDefaultText()
		{
			string text = "";
			return text;
		}

		/// <summary>
		/// TableName and other:TableRealName both receive tableName, and BaseSchemaName and
		/// BaseCatalogName come from Connection.FO and Connection.IZ. The two flag arguments are
		/// passed to context.pO only when StringUtil.Ts returns false for them. entity is written
		/// last, and context.MC is called once per call.
		/// </summary>
		private void AddTableRow(IRequestContext context, string tableName, string href, string kind, string entity, string supportsOffset, string includeSelect)
		{
			context.pO("TableName", tableName);
			context.pO("other:TableRealName", tableName);
			context.pO("other:TableHref", href);
			context.pO("other:TableKind", kind);
			context.pO("BaseSchemaName", Connection.FO());
			context.pO("BaseCatalogName", Connection.IZ());
			context.pO("TableType", "TABLE");
			bool empty = StringUtil.Ts(supportsOffset);
			if (!empty)
			{
				context.pO("other:SupportsOffset", supportsOffset);
			}
			empty = StringUtil.Ts(includeSelect);
			if (!empty)
			{
				context.pO("other:includeselect", includeSelect);
			}
			context.pO("entity", entity);
			context.MC();
		}
	}

	/// <summary>
	/// Follows the same flow as EntitySetTableProvider, but it is gated by UriFormatter.VP and
	/// writes 22 resources with TableType VIEW.
	/// </summary>
	internal class ViewTableProvider : ViewSchemaProvider, IRequestPart
	{
		/// <summary>
		/// Mirrors AddTableRow key for key and differs only in TableType VIEW, so a change to the
		/// key set must be made in both helpers to keep tables and views alike.
		/// </summary>
		private void AddViewRow(IRequestContext context, string tableName, string href, string kind, string entity, string supportsOffset, string includeSelect)
		{
			context.pO("TableName", tableName);
			context.pO("other:TableRealName", tableName);
			context.pO("other:TableHref", href);
			context.pO("other:TableKind", kind);
			context.pO("BaseSchemaName", Connection.FO());
			context.pO("BaseCatalogName", Connection.IZ());
			context.pO("TableType", "VIEW");
			bool empty = StringUtil.Ts(supportsOffset);
			if (!empty)
			{
				context.pO("other:SupportsOffset", supportsOffset);
			}
			empty = StringUtil.Ts(includeSelect);
			if (!empty)
			{
				context.pO("other:includeselect", includeSelect);
			}
			context.pO("entity", entity);
			context.MC();
		}

		/// <summary>
		/// The rows whose href holds a placeholder such as {deviceid} pass includeselect "false",
		/// as do DirectoryAudits and SignIns. PhoneAuthenticationMethods is the one placeholder
		/// path that passes "true".
		/// </summary>
		public void ProcessRequest(IRequestContext context)
		{
			this.ConfigureRequest(context);
			DriverConnection connection;
			string environment, graphBase;
			if (UriFormatter.VP(context))
			{
				connection = (DriverConnection) context.xL("CONNECTION");
				environment = StringUtil.Hn(connection.FI("AzureEnvironment"), "GLOBAL");
				graphBase = CloudEndpoints.GetGraphBase(environment);
				UseIdUrl = false;
				AddViewRow(context, "DirectoryRoleTemplates", graphBase + "v1.0/directoryRoleTemplates", "EntitySet", "dircetoryRoleTemplate", "false", "true");
				AddViewRow(context, "Contracts", graphBase + "v1.0/contracts", "EntitySet", "contract", "false", "true");
				AddViewRow(context, "Contacts", graphBase + "v1.0/contacts", "EntitySet", "orgContact", "false", "true");
				AddViewRow(context, "DirectoryRoles", graphBase + "v1.0/directoryRoles", "EntitySet", "directoryRole", "false", "true");
				AddViewRow(context, "RoleDefinitions", graphBase + "v1.0/roleManagement/directory/roleDefinitions", "EntitySet", "unifiedRoleDefinition", "false", "true");
				AddViewRow(context, "AdministrativeUnits", graphBase + "v1.0/directory/administrativeUnits", "EntitySet", "administrativeUnit", "false", "true");
				// The braces are written literally into other:TableHref; nothing in this method
				// fills {unitid}.
				AddViewRow(context, "AdministrativeUnitMembers", graphBase + "v1.0/directory/administrativeUnits/{unitid}/members", "EntitySet", "administrativeUnitMember", "false", "false");
				AddViewRow(context, "DeviceRegisteredOwners", graphBase + "v1.0/devices/{deviceid}/registeredOwners", "EntitySet", "deviceRegisteredOwner", "false", "false");
				AddViewRow(context, "DeviceRegisteredUsers", graphBase + "v1.0/devices/{deviceid}/registeredUsers", "EntitySet", "deviceRegisteredUser", "false", "false");
				AddViewRow(context, "DirectoryRoleMembers", graphBase + "v1.0/directoryRoles/{roleid}/members", "EntitySet", "directoryRoleMember", "false", "false");
				AddViewRow(context, "GroupMembers", graphBase + "v1.0/groups/{groupid}/members", "EntitySet", "groupMember", "false", "false");
				AddViewRow(context, "RoleAssignments", graphBase + "v1.0/roleManagement/directory/roleAssignments", "EntitySet", "unifiedRoleAssignment", "false", "true");
				AddViewRow(context, "UserApplicationRoleAssignments", graphBase + "v1.0/users/{userid}/appRoleAssignments", "EntitySet", "appRoleAssignment", "false", "false");
				AddViewRow(context, "GroupApplicationRoleAssignments", graphBase + "v1.0/groups/{groupid}/appRoleAssignments", "EntitySet", "appRoleAssignment", "false", "false");
				AddViewRow(context, "DirectoryAudits", graphBase + "v1.0/auditLogs/directoryaudits", "EntitySet", "directoryAudit", "false", "false");
				AddViewRow(context, "SignIns", graphBase + "v1.0/auditLogs/signIns", "EntitySet", "signIn", "false", "false");
				AddViewRow(context, "UserManagers", graphBase + "v1.0/users/{userid}/manager", "EntitySet", "userManager", "false", "false");
				AddViewRow(context, "DeviceLocalCredentials", graphBase + "v1.0/directory/deviceLocalCredentials", "EntitySet", "deviceLocalCredentialInfo", "false", "true");
				AddViewRow(context, "SubscribedSKUs", graphBase + "v1.0/subscribedSkus", "EntitySet", "subscribedSku", "false", "true");
				AddViewRow(context, "PhoneAuthenticationMethods", graphBase + "v1.0/users/{userid}/authentication/phoneMethods", "EntitySet", "phoneAuthenticationMethod", "false", "true");
				AddViewRow(context, "ProfileCardProperties", graphBase + "v1.0/admin/people/profileCardProperties", "EntitySet", "profileCardProperty", "false", "true");
				AddViewRow(context, "UserMemberships", graphBase + "v1.0/users/{userid}/memberOf", "EntitySet", "userMembership", "false", "false");
			}
		}

		public string GetDefaultText()
		{
			string text = null;
			return text;
		}

	}

	/// <summary>
	/// Sends a POST to &lt;base&gt;v1.0/domains('&lt;Id&gt;')/promote for the domain named by the
	/// Id argument.
	/// </summary>
	internal class DomainPromoteCommand : IRequestPart
	{

		/// <summary>
		/// The argument check runs after the URL and token are read but before any request is
		/// built, so a missing Id sends nothing.
		/// </summary>
		public void Execute(IRequestContext context)
		{
			DriverConnection connection = (DriverConnection) context.xL("connection");
			string environment = StringUtil.Hn(connection.FI("AzureEnvironment"), "GLOBAL");
			string url = CloudEndpoints.GetGraphBase(environment) + "v1.0/domains";
			string id = context.xx("Id");
			string accessToken = connection.FI("OAuthAccessToken");
			HttpRequest request;
			ContentKind response;
			bool valid = StringUtil.Ts(id) == false;
			if (!valid)
			{
				string code = "500";
				string message = "Column {0} is required";
				object[] args = new object[1];
				args[0] = "id";
				throw OperationException.CreateError(code, message, args);
			}
			// The request is built from context.MK and UriFormatter.ji, then given the JSON
			// content strings and the bearer token before its URL is set.
			request = new HttpRequest(context.MK(), UriFormatter.ji(context));
			request.f("application/json");
			request.Vn("application/json");
			request.r("Bearer " + accessToken);
			// For Id "abc", after StringUtil.TP, the URL becomes
			// <base>v1.0/domains('abc')/promote.
			url = url + "('";
			url = url + StringUtil.TP(id) + "')";
			url = url + "/promote";
			request.gk(url);
			// ContentKind.k sits in finally, so it runs whether X succeeds or throws. An exception
			// from X still propagates, and Success is then never written.
			response = new ContentKind(request, false);
			try
			{
				response.X("POST");
			}
			finally
			{
				response.k();
			}
			// This line is reached only when X returned normally.
			context.pO("Success", "True");
			context.MC();
		}

		public string GetDescription()
		{
			string text = "";
			return text;
		}
	}

	/// <summary>
	/// Sends a DELETE to
	/// &lt;base&gt;v1.0/groups/&lt;GroupId&gt;/appRoleAssignments/&lt;AppRoleAssignmentId&gt;.
	/// </summary>
	internal class GroupAppRoleAssignmentDeleteCommand : IRequestPart
	{

		public void Execute(IRequestContext context)
		{
			DriverConnection connection = (DriverConnection) context.xL("connection");
			string environment = StringUtil.Hn(connection.FI("AzureEnvironment"), "GLOBAL");
			string url = CloudEndpoints.GetGraphBase(environment) + "v1.0/groups/";
			string assignmentId = context.xx("AppRoleAssignmentId");
			string groupId = context.xx("GroupId");
			string accessToken = connection.FI("OAuthAccessToken");
			HttpRequest request;
			ContentKind response;
			// Both identifiers are required, and the message names both even when only one is
			// missing.
			bool valid = StringUtil.Ts(groupId) == false && StringUtil.Ts(assignmentId) == false;
			if (!valid)
			{
				string code = "500";
				string message = "Both {0} and {1} must be specified.";
				object[] args = new object[2];
				args[0] = "GroupId";
				args[1] = "AppRoleAssignmentId";
				throw OperationException.CreateError(code, message, args);
			}
			request = new HttpRequest(context.MK(), UriFormatter.ji(context));
			request.f("application/json");
			request.Vn("application/json");
			request.r("Bearer " + accessToken);
			// For GroupId "g1" and AppRoleAssignmentId "a1" the URL is
			// <base>v1.0/groups/g1/appRoleAssignments/a1. Unlike the member and owner removals, it
			// has no /$ref suffix.
			url = url + StringUtil.TP(groupId) + "/appRoleAssignments/" + StringUtil.TP(assignmentId);
			request.gk(url);
			response = new ContentKind(request, false);
			try
			{
				response.X("DELETE");
			}
			finally
			{
				// Runs whether the DELETE succeeds or throws; Success is written only after a
				// normal return.
				response.k();
			}
			context.pO("Success", "True");
			context.MC();
		}

		public string GetDescription()
		{
			string text = "";
			return text;
		}
	}

	/// <summary>
	/// Sends a DELETE to the /$ref link of one group member, so the link is removed, not the member
	/// object.
	/// </summary>
	internal class GroupMemberRemoveCommand : IRequestPart
	{

		public void Execute(IRequestContext context)
		{
			DriverConnection connection = (DriverConnection) context.xL("connection");
			string environment = StringUtil.Hn(connection.FI("AzureEnvironment"), "GLOBAL");
			string url = CloudEndpoints.GetGraphBase(environment) + "v1.0/groups/";
			string memberId = context.xx("MemberId");
			string groupId = context.xx("GroupId");
			string accessToken = connection.FI("OAuthAccessToken");
			HttpRequest request;
			ContentKind response;
			// Both GroupId and MemberId are required before any request is built.
			bool valid = StringUtil.Ts(groupId) == false && StringUtil.Ts(memberId) == false;
			if (!valid)
			{
				string code = "500";
				string message = "Both {0} and {1} must be specified.";
				object[] args = new object[2];
				args[0] = "GroupId";
				args[1] = "MemberId";
				throw OperationException.CreateError(code, message, args);
			}
			request = new HttpRequest(context.MK(), UriFormatter.ji(context));
			request.f("application/json");
			request.Vn("application/json");
			request.r("Bearer " + accessToken);
			string baseUrl = url;
			// For GroupId "g1" and MemberId "m1" the URL is <base>v1.0/groups/g1/members/m1/$ref,
			// and each id passes through StringUtil.TP.
			url = baseUrl + StringUtil.TP(groupId) + "/members/" + StringUtil.TP(memberId) + "/$ref";
			request.gk(url);
			response = new ContentKind(request, false);
			try
			{
				response.X("DELETE");
			}
			finally
			{
				response.k();
			}
			context.pO("Success", "True");
			context.MC();
		}

		public string GetDescription()
		{
			string text = "";
			return text;
		}
	}

	/// <summary>
	/// Has the same shape as GroupMemberRemoveCommand but targets the owners collection.
	/// </summary>
	internal class GroupOwnerRemoveCommand : IRequestPart
	{

		public void Execute(IRequestContext context)
		{
			DriverConnection connection = (DriverConnection) context.xL("connection");
			string environment = StringUtil.Hn(connection.FI("AzureEnvironment"), "GLOBAL");
			string url = CloudEndpoints.GetGraphBase(environment) + "v1.0/groups/";
			string ownerId = context.xx("OwnerId");
			string groupId = context.xx("GroupId");
			string accessToken = connection.FI("OAuthAccessToken");
			HttpRequest request;
			ContentKind response;
			bool valid = StringUtil.Ts(groupId) == false && StringUtil.Ts(ownerId) == false;
			if (!valid)
			{
				string code = "500";
				string message = "Both {0} and {1} must be specified.";
				object[] args = new object[2];
				args[0] = "GroupId";
				args[1] = "OwnerId";
				throw OperationException.CreateError(code, message, args);
			}
			request = new HttpRequest(context.MK(), UriFormatter.ji(context));
			request.f("application/json");
			request.Vn("application/json");
			request.r("Bearer " + accessToken);
			string baseUrl = url;
			// For GroupId "g1" and OwnerId "o1" the URL is <base>v1.0/groups/g1/owners/o1/$ref.
			url = baseUrl + StringUtil.TP(groupId) + "/owners/" + StringUtil.TP(ownerId) + "/$ref";
			request.gk(url);
			response = new ContentKind(request, false);
			try
			{
				response.X("DELETE");
			}
			finally
			{
				response.k();
			}
			context.pO("Success", "True");
			context.MC();
		}

		public string GetDescription()
		{
			string text = "";
			return text;
		}
	}

	/// <summary>
	/// Sends a DELETE to &lt;base&gt;v1.0/users/&lt;UserId&gt;/manager/$ref, the manager link of
	/// one user, so no manager id is needed.
	/// </summary>
	internal class UserManagerRemoveCommand : IRequestPart
	{

		public void Execute(IRequestContext context)
		{
			DriverConnection connection = (DriverConnection) context.xL("connection");
			string environment = StringUtil.Hn(connection.FI("AzureEnvironment"), "GLOBAL");
			string url = CloudEndpoints.GetGraphBase(environment) + "v1.0/users/";
			string userId = context.xx("UserId");
			string accessToken = connection.FI("OAuthAccessToken");
			HttpRequest request;
			ContentKind response;
			bool valid = StringUtil.Ts(userId) == false;
			if (!valid)
			{
				string code = "500";
				string message = "Column {0} is required";
				object[] args = new object[1];
				args[0] = "userId";
				throw OperationException.CreateError(code, message, args);
			}
			request = new HttpRequest(context.MK(), UriFormatter.ji(context));
			request.f("application/json");
			request.Vn("application/json");
			request.r("Bearer " + accessToken);
			// For UserId "u1" the URL is <base>v1.0/users/u1/manager/$ref.
			url = url + StringUtil.TP(userId) + "/manager/$ref";
			request.gk(url);
			response = new ContentKind(request, false);
			try
			{
				response.X("DELETE");
			}
			finally
			{
				response.k();
			}
			context.pO("Success", "True");
			context.MC();
		}

		public string GetDescription()
		{
			string text = "";
			return text;
		}
	}

	/// <summary>
	/// Removes a user from a directory role that is addressed either by RoleId or by
	/// RoleTemplateId. The base here has no trailing slash because the key follows in parentheses.
	/// </summary>
	internal class DirectoryRoleMemberRemoveCommand : IRequestPart
	{

		public void Execute(IRequestContext context)
		{
			DriverConnection connection = (DriverConnection) context.xL("connection");
			string environment = StringUtil.Hn(connection.FI("AzureEnvironment"), "GLOBAL");
			string url = CloudEndpoints.GetGraphBase(environment) + "v1.0/directoryRoles";
			string roleId = context.xx("RoleId");
			string roleTemplateId = context.xx("RoleTemplateId");
			string userId = context.xx("UserId");
			string accessToken = connection.FI("OAuthAccessToken");
			HttpRequest request;
			ContentKind response;
			// Either role identifier is enough at this point; UserId is checked separately
			// afterwards.
			bool valid = StringUtil.Ts(roleId) == false || StringUtil.Ts(roleTemplateId) == false;
			if (!valid)
			{
				string code = "500";
				string message = "One of {0} and {1} must be specified.";
				object[] args = new object[2];
				args[0] = "roleId";
				args[1] = "roleTemplateId";
				throw OperationException.CreateError(code, message, args);
			}
			valid = StringUtil.Ts(userId) == false;
			if (!valid)
			{
				string code = "500";
				string message = "Column {0} is required";
				object[] args = new object[1];
				args[0] = "userId";
				throw OperationException.CreateError(code, message, args);
			}
			request = new HttpRequest(context.MK(), UriFormatter.ji(context));
			request.f("application/json");
			request.Vn("application/json");
			request.r("Bearer " + accessToken);
			// RoleId wins when both role identifiers are given; RoleTemplateId is used only when
			// Ts flags RoleId.
			bool noRoleId = StringUtil.Ts(roleId);
			string baseUrl;
			if (!noRoleId)
			{
				baseUrl = url;
				// For RoleId "r1" and UserId "u1" the URL is
				// <base>v1.0/directoryRoles('r1')/members('u1')/$ref.
				url = baseUrl + "('" + StringUtil.TP(roleId) + "')/members('" + StringUtil.TP(userId) + "')/$ref";
			}
			else
			{
				baseUrl = url;
				// The template form uses the alternate key path directoryRoles(roleTemplateId='<id>')
				// in place of a plain quoted key.
				url = baseUrl + "(roleTemplateId='" + StringUtil.TP(roleTemplateId) + "')/members('" + StringUtil.TP(userId) + "')/$ref";
			}
			request.gk(url);
			response = new ContentKind(request, false);
			try
			{
				response.X("DELETE");
			}
			finally
			{
				response.k();
			}
			context.pO("Success", "True");
			context.MC();
		}

		/// <summary>
		/// Returns an empty string, as the other commands' GetDescription methods do.
		/// </summary>
		public string GetDescription()
		{
			string text = "";
			return text;
		}
	}
}
