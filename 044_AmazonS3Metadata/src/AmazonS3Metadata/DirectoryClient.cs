/*
 * Keeps local lists of group, role and user records and turns them into named directory operations
 * sent through the base service class. Callers fill a list either with the Add...Entry and Set...
 * methods or from the service with a Load... method. They then call a Submit..., Update... or
 * AddUsersTo... method, which walks that list in index order. Every request follows the same
 * sequence on the base: N, then H with the operation name, the "directory/" prefix and a path
 * buffer, then B or u for each parameter, and last V or W with this.A.x(). The private scope value
 * picks between site and web variants, and the group and role filters set through ResolveValue
 * decide which user collection LoadUsers asks for.
 */
using System;
namespace AmazonS3Metadata
{
	using System;

	/// <summary>
	///  Client for directory groups, roles and users.
	/// </summary>
	internal class DirectoryClient : DirectoryServiceBase
	{
		/// <summary>
		///  Default Constructor.
		/// </summary>
		public DirectoryClient() : this(null, null)
		{
			// Chains to the two-argument constructor with a null parent, so Site stays null.
			return ;
		}

		/// <summary>
		///  Constructor.
		/// </summary>
		/// <param name="parent">Parent object</param>
		public DirectoryClient(object parent) : this(parent, (object) null)
		{
			return ;
		}

		/// <summary>
		///  Constructor.
		/// </summary>
		/// <param name="parent">Parent object.</param>
		/// <param name="request">Request object.</param>
		public DirectoryClient(object parent, object request) : base(request)
		{
			// A parent that is not a SiteContext, including the null passed by the shorter
			// constructors, leaves Site at its null default.
			bool notSite = !(parent is SiteContext);
			if (!notSite)
			{
				this.Site = (SiteContext) parent;
			}
			// QQb on the base is called last, after Site has been assigned from the parent.
			base.QQb();
		}

		/// <summary>
		///  Create new group.
		/// </summary>
		public void AddGroupEntry()
		{
			// The new record goes after any existing ones, and the group Set... and Get... methods
			// reach it afterwards by its position in groups.
			this.groups.Add(new GroupRecord());
		}

		/// <summary>
		///  Set group owner login by index.
		/// </summary>
		/// <param name="index">Group index</param>
		/// <param name="value">Group owner login</param>
		public void SetGroupOwnerLogin(int index, string value)
		{
			((GroupRecord) this.groups.f(index)).H(value);
		}

		/// <summary>
		///  Set default login for the group by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <param name="value">Group's default login.</param>
		public void SetGroupDefaultLogin(int index, string value)
		{
			((GroupRecord) this.groups.f(index)).N(value);
		}

		/// <summary>
		///  Set group description by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <param name="value">Group description.</param>
		public void SetGroupDescription(int index, string value)
		{
			((GroupRecord) this.groups.f(index)).x(value);
		}

		/// <summary>
		///  Set group name by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <param name="value">Group name.</param>
		public void SetGroupName(int index, string value)
		{
			((GroupRecord) this.groups.f(index)).S(value);
		}

		/// <summary>
		///  Set group identifier by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <param name="value">Group identifier.</param>
		public void SetGroupIdentifier(int index, string value)
		{
			((GroupRecord) this.groups.f(index)).f(value);
		}

		/// <summary>
		///  Set group owner type by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <param name="value">Group owner type.</param>
		public void SetGroupOwnerType(int index, int value)
		{
			((GroupRecord) this.groups.f(index)).i(value);
		}

		/// <summary>
		///  Return group's owner login by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <returns>String value.</returns>
		public string GetGroupOwnerLogin(int index)
		{
			// Each group accessor casts whatever this.groups.f(index) returns to GroupRecord, so
			// an entry of another type makes the cast throw InvalidCastException.
			string result = ((GroupRecord) this.groups.f(index)).a();
			return result;
		}

		/// <summary>
		///  Return group's description by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <returns>String value.</returns>
		public string GetGroupDescription(int index)
		{
			string result = ((GroupRecord) this.groups.f(index)).c();
			return result;
		}

		/// <summary>
		///  Return group name by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <returns>String value.</returns>
		public string GetGroupName(int index)
		{
			string result = ((GroupRecord) this.groups.f(index)).j();
			return result;
		}

		/// <summary>
		///  Return group owner identifier by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <returns>String value.</returns>
		public string GetGroupOwnerIdentifier(int index)
		{
			// N() is the same value that SubmitGroups and UpdateGroups send as ownerIdentifier.
			string result = ((GroupRecord) this.groups.f(index)).N();
			return result;
		}

		/// <summary>
		///  Return group owner type by index.
		/// </summary>
		/// <param name="index">Group index.</param>
		/// <returns>Int32 value.</returns>
		public int GetGroupOwnerType(int index)
		{
			// 0 stands for a user owner and any other value for a group owner, which is how
			// SubmitGroups and UpdateGroups turn it into "User" or "Group".
			int result = ((GroupRecord) this.groups.f(index)).D();
			return result;
		}

		/// <summary>
		///  Perform Set Collection operation.
		/// </summary>
		public void SubmitGroups()
		{
			// path is the buffer handed to H for every group, and check is reused to test each
			// group's required fields before that group's request is built.
			TextBuffer path = new TextBuffer();
			TextBuffer check = new TextBuffer();
			int index = 0;

			// Groups are sent one request each, in index order, and a failure stops the loop.
			// Entries before the failing index have already been sent, and nothing here undoes
			// them.
			while (index < this.groups.e())
			{
				GroupRecord group = (GroupRecord) this.groups.D(index);
				// Three fields are tested in turn: the values later sent as ownerIdentifier,
				// defaultUserLoginName and groupName. The first one for which check.V() is 0
				// throws code 909 before this group's request is started.
				check.f(group.N());
				bool valid = !(check.V() == 0);
				if (!valid)
				{
					throw new ClientException(909, "The OwnerLogin provided is invalid.");
				}
				check.f(group.a());
				valid = !(check.V() == 0);
				if (!valid)
				{
					throw new ClientException(909, "The DefaultLogin provided is invalid.");
				}
				check.f(group.j());
				valid = !(check.V() == 0);
				if (!valid)
				{
					throw new ClientException(909, "The group name provided is invalid.");
				}
				base.N();
				base.H("AddGroup", "directory/", path);
				base.B("groupName", group.j());
				base.B("ownerIdentifier", group.N());
				// ownerType goes out as text: a D() of 0 gives "User", and any other value, for
				// example 1, gives "Group".
				base.B("ownerType", group.D() == 0? "User" : "Group");
				base.B("defaultUserLoginName", group.a());
				base.B("description", group.c());
				try
				{
					base.V(this.A.x(), "Envelope/Body");
				}
				catch (ClientException ex)
				{
					// The failure is rethrown as code 909 with the text "Index: ", the position,
					// ", Error: " and the original message, so the caller can tell which entry
					// failed. The original exception is not attached as InnerException.
					TextBuffer message = new TextBuffer();
					message.u("Index: ");
					message.l(index);
					message.u(", Error: ");
					message.u(ex.Message);
					throw new ClientException(909, message.x());
				}
				index++;
			}
		}

		/// <summary>
		///  Create new role.
		/// </summary>
		public void AddRoleEntry()
		{
			// Roles are kept in their own list, and the role Set... and Get... methods address
			// them by position in roles.
			this.roles.Add(new RoleRecord());
		}

		/// <summary>
		///  Set role name by index.
		/// </summary>
		/// <param name="index">Role index</param>
		/// <param name="value">Role name</param>
		public void SetRoleName(int index, string value)
		{
			((RoleRecord) this.roles.f(index)).N(value);
		}

		/// <summary>
		///  Set role description by index.
		/// </summary>
		/// <param name="index">Role index.</param>
		/// <param name="value">Role description.</param>
		public void SetRoleDescription(int index, string value)
		{
			((RoleRecord) this.roles.f(index)).B(value);
		}

		/// <summary>
		///  Set new role name by index.
		/// </summary>
		/// <param name="index">Role index.</param>
		/// <param name="value">New role name.</param>
		public void SetRoleNewName(int index, string value)
		{
			((RoleRecord) this.roles.f(index)).G(value);
		}

		/// <summary>
		///  Set role permission mask by index.
		/// </summary>
		/// <param name="index">Role index.</param>
		/// <param name="value">Role permission mask.</param>
		public void SetRolePermissionMask(int index, long value)
		{
			((RoleRecord) this.roles.f(index)).P(value);
		}

		/// <summary>
		///  Return role name by index.
		/// </summary>
		/// <param name="index">Role index.</param>
		/// <returns>String value.</returns>
		public string GetRoleName(int index)
		{
			string result = ((RoleRecord) this.roles.f(index)).M();
			return result;
		}

		/// <summary>
		///  Return role description by index.
		/// </summary>
		/// <param name="index">Role index.</param>
		/// <returns>String value.</returns>
		public string GetRoleDescription(int index)
		{
			string result = ((RoleRecord) this.roles.f(index)).B();
			return result;
		}

		/// <summary>
		///  Return permission mask by index.
		/// </summary>
		/// <param name="index">Role index.</param>
		/// <returns>Int64 value.</returns>
		public long GetRolePermissionMask(int index)
		{
			// The mask is held as a long and only turned into text when a request is built.
			long result = ((RoleRecord) this.roles.f(index)).R();
			return result;
		}

		/// <summary>
		///  Perform Set Collection operation.
		/// </summary>
		public void SubmitRoles()
		{
			// Unlike SubmitGroups, no field of a role is checked before sending; each request
			// carries whatever values the record holds.
			TextBuffer path = new TextBuffer();
			int index = 0;

            while (index < this.roles.e())
			{
				RoleRecord role = (RoleRecord) this.roles.D(index);
				base.N();
				base.H("AddRoleDef", "directory/", path);
				base.B("roleName", role.M());
				base.B("description", role.B());
				// A fresh buffer for each role carries the text form of R() as the permissionMask
				// parameter.
				TextBuffer mask = new TextBuffer();
				mask.B(role.R());
				base.B("permissionMask", mask.x());
				try
				{
					base.V(this.A.x(), "Envelope/Body/*/");
				}
				catch (ClientException ex)
				{
					// Errors are wrapped as in SubmitGroups, with the failing role's index at the
					// front of the message.
					TextBuffer message = new TextBuffer();
					message.u("Index: ");
					message.l(index);
					message.u(", Error: ");
					message.u(ex.Message);
					throw new ClientException(909, message.x());
				}
				index++;
			}
		}

		/// <summary>
		///  Create new user.
		/// </summary>
		public void AddUserEntry()
		{
			// User entries are ListViewOptions objects. SetValue/GetValue hold the user name,
			// SetTitle/GetTitle the login name, SetName/GetName the email and
			// SetDefault/GetDefault the notes.
			this.users.Add(new ListViewOptions());
		}

		/// <summary>
		///  Set user name by index.
		/// </summary>
		/// <param name="index">User index.</param>
		/// <param name="value">User name.</param>
		public void SetUserName(int index, string value)
		{
			((ListViewOptions) this.users.f(index)).SetValue(value);
		}

		/// <summary>
		///  Set user login name by index.
		/// </summary>
		/// <param name="index">User index.</param>
		/// <param name="value">User login name.</param>
		public void SetUserLoginName(int index, string value)
		{
			((ListViewOptions) this.users.f(index)).SetTitle(value);
		}

		/// <summary>
		///  Set user email by index.
		/// </summary>
		/// <param name="index">User index.</param>
		/// <param name="value">User email.</param>
		public void SetUserEmail(int index, string value)
		{
			((ListViewOptions) this.users.f(index)).SetName(value);
		}

		/// <summary>
		///  Set user notes by index.
		/// </summary>
		/// <param name="index">User index.</param>
		/// <param name="value">User notes.</param>
		public void SetUserNotes(int index, string value)
		{
			((ListViewOptions) this.users.f(index)).SetDefault(value);
		}

		/// <summary>
		///  Return user name by index.
		/// </summary>
		/// <param name="index">User index.</param>
		/// <returns>String value.</returns>
		public string GetUserName(int index)
		{
			string result = ((ListViewOptions) this.users.f(index)).GetValue();
			return result;
		}

		/// <summary>
		///  Return user login name by index.
		/// </summary>
		/// <param name="index">User index.</param>
		/// <returns>String value.</returns>
		public string GetUserLoginName(int index)
		{
			string result = ((ListViewOptions) this.users.f(index)).GetTitle();
			return result;
		}

		/// <summary>
		///  Return user email by index.
		/// </summary>
		/// <param name="index">User index.</param>
		/// <returns>String value.</returns>
		public string GetUserEmail(int index)
		{
			string result = ((ListViewOptions) this.users.f(index)).GetName();
			return result;
		}

		/// <summary>
		///  Return user notes by index.
		/// </summary>
		/// <param name="index">User index.</param>
		/// <returns>String value.</returns>
		public string GetUserNotes(int index)
		{
			string result = ((ListViewOptions) this.users.f(index)).GetDefault();
			return result;
		}

		/// <summary>
		///  Perform Set Collection operation.
		/// </summary>
		/// <param name="groupName">Group name.</param>
		public void AddUsersToGroup(string groupName)
		{
			// All users in the list go into one usersInfoXml document and a single request, unlike
			// the per-entry loops above. With no users the document is just "<Users
			// xmlns=''></Users>".
			TextBuffer path = new TextBuffer();
			TextBuffer xml = new TextBuffer();
			xml.u("<Users xmlns=''>");
			int index = 0;

            while (index < this.users.e())
			{
				ListViewOptions user = (ListViewOptions) this.users.D(index);
				xml.u("<User Name='");
				// Every attribute value is escaped because the attributes are single-quoted; a
				// name such as O'Brien becomes O&apos;Brien instead of ending the attribute early.
				xml.u(EscapeAttribute(user.GetValue()));
				xml.u("'  LoginName='");
				xml.u(EscapeAttribute(user.GetTitle()));
				xml.u("'  Email='");
				xml.u(EscapeAttribute(user.GetName()));
				xml.u("'  Notes='");
				xml.u(EscapeAttribute(user.GetDefault()));
				xml.u("'/>");
				index++;
			}
			xml.u("</Users>");
			base.N();
			base.H("AddUserCollectionToGroup", "directory/", path);
			base.B("groupName", groupName);
			// The XML is passed with u, not with B, which carries every plain parameter in this
			// class.
			base.u("usersInfoXml", xml.x());
			// Sent with W, which is not given a response path, unlike V.
			base.W(this.A.x());
		}

		/// <summary>
		///  Perform Set Collection operation.
		/// </summary>
		/// <param name="roleName">Role name.</param>
		public void AddUsersToRole(string roleName)
		{
			// Builds the same user XML as AddUsersToGroup and differs only in the operation name
			// and the roleName parameter, so a change to the XML layout belongs in both.
			TextBuffer path = new TextBuffer();
			TextBuffer  xml = new TextBuffer();
			xml.u("<Users xmlns=''>");
			int index = 0;

            while (index < this.users.e())
			{
				ListViewOptions user = (ListViewOptions)  this.users.D(index);
				xml.u("<User Name='");
				xml.u(EscapeAttribute(user.GetValue()));
				xml.u("'  LoginName='");
				xml.u(EscapeAttribute(user.GetTitle()));
				xml.u("'  Email='");
				xml.u(EscapeAttribute(user.GetName()));
				xml.u("'  Notes='");
				xml.u(EscapeAttribute(user.GetDefault()));
				xml.u("'/>");
				index++;
			}
			xml.u("</Users>");
			base.N();
			base.H("AddUserCollectionToRole", "directory/", path);
			base.B("roleName", roleName);
			base.u("usersInfoXml", xml.x());
			base.W(this.A.x());
		}

		private static string EscapeAttribute(string value)
		{
			// A null value is returned unchanged. Otherwise SecurityElement.Escape replaces <, >,
			// &, " and ' with XML entities.
			return value == null ? value : System.Security.SecurityElement.Escape(value);
		}

		/// <summary>
		///  Perform Remove operation.
		/// </summary>
		/// <param name="groupName">The parameter for "groupName" operation part.</param>
		public void RemoveGroup(string groupName)
		{
			TextBuffer path = new TextBuffer();
			base.N();
			base.H("RemoveGroup", "directory/", path);
			base.B("groupName", groupName);
			// RemoveGroup finishes with V and the "Envelope/Body" path, while the other Remove
			// methods finish with W.
			base.V(this.A.x(), "Envelope/Body");
		}

		/// <summary>
		///  Perform Remove operation.
		/// </summary>
		/// <param name="roleName">The parameter for "roleName" operation part.</param>
		public void RemoveRole(string roleName)
		{
			TextBuffer path = new TextBuffer();
			base.N();
			base.H("RemoveRole", "directory/", path);
			base.B("roleName", roleName);
			base.W(this.A.x());
		}

		/// <summary>
		///  Perform Remove operation.
		/// </summary>
		/// <param name="userLoginName">The parameter for "userLoginName" operation part.</param>
		public void RemoveUserFromSiteOrWeb(string userLoginName)
		{
			TextBuffer path = new TextBuffer();
			// A scope of 0 removes the user from the site, and any other value from the web.
			string operation = this.scope == 0? "RemoveUserFromSite" : "RemoveUserFromWeb";
			base.N();
			base.H(operation, "directory/", path);
			base.B("userLoginName", userLoginName);
			base.W(this.A.x());
		}

		/// <summary>
		///  Perform Remove operation.
		/// </summary>
		/// <param name="groupName">The parameter for "groupName" operation part.</param>
		/// <param name="userLoginName">The parameter for "userLoginName" operation part.</param>
		public void RemoveUserFromGroup(string groupName, string userLoginName)
		{
			TextBuffer path = new TextBuffer();
			base.N();
			base.H("RemoveUserFromGroup", "directory/", path);
			base.B("groupName", groupName);
			base.B("userLoginName", userLoginName);
			base.W(this.A.x());
		}

		/// <summary>
		///  Perform Remove operation.
		/// </summary>
		/// <param name="roleName">The parameter for "roleName" operation part.</param>
		/// <param name="userLoginName">The parameter for "userLoginName" operation part.</param>
		public void RemoveUserFromRole(string roleName, string userLoginName)
		{
			TextBuffer path = new TextBuffer();
			base.N();
			base.H("RemoveUserFromRole", "directory/", path);
			base.B("roleName", roleName);
			base.B("userLoginName", userLoginName);
			base.W(this.A.x());
		}

		/// <summary>
		///  Perform Group collection retrieval operation.
		/// </summary>
		public void LoadGroups()
		{
			TextBuffer path = new TextBuffer();
			TextBuffer unused = new TextBuffer();
			// A scope of 0 selects the site collection and any other value the web collection; the
			// same name is reused in the response path.
			string operation = this.scope == 0? "GetGroupCollectionFromSite" : "GetGroupCollectionFromWeb";
			base.N();
			// groups is emptied before the request is made, so if the call throws, the list holds
			// no entries from an earlier load.
			this.groups.Clear();
			base.H(operation, "directory/", path);
			base.V(this.A.x(), path.x() + "/" + operation + "/Groups/*/");
		}

		/// <summary>
		///  Perform Role collection retrieval operation.
		/// </summary>
		public void LoadRolesAndPermissions()
		{
			TextBuffer path = new TextBuffer();
			TextBuffer unused = new TextBuffer();
			base.N();
			// This operation has a single name, so scope plays no part here.
			this.roles.Clear();
			base.H("GetRolesAndPermissionsForSite", "directory/", path);
			base.V(this.A.x(), path.x() + "/GetRolesAndPermissionsForSite/Roles/*/");
		}

		/// <summary>
		///  Perform User collection retrieval operation.
		/// </summary>
		public void LoadUsers()
		{
			TextBuffer path = new TextBuffer();
			TextBuffer unused = new TextBuffer();
			string operation = null;
			base.N();
			this.users.Clear();
			// A group filter whose V() is above 0 wins over the role filter. When neither is set,
			// scope picks the site or web collection; with both filters set, only groupName is
			// sent, to GetUserCollectionFromGroup.
			bool noGroup = this.groupFilter.V() <= 0;
			if (!noGroup)
			{
				operation = "GetUserCollectionFromGroup";
				// Here the filter parameter is added before H, while the other operations call H
				// straight after N.
				base.B("groupName", this.groupFilter.x());
			}
			else
			{
				bool noRole = this.roleFilter.V() <= 0;
				if (!noRole)
				{
					operation = "GetUserCollectionFromRole";
					base.B("roleName", this.roleFilter.x());
				}
				else
				{
					operation = this.scope == 0? "GetUserCollectionFromSite" : "GetUserCollectionFromWeb";
				}
			}
			base.H(operation, "directory/", path);
			base.V(this.A.x(), path.x() + "/" + operation + "/Users/*/");
		}

		/// <summary>
		///  Perform Update operaton.
		/// </summary>
		public void UpdateGroups()
		{
			TextBuffer path = new TextBuffer();
			int index = 0;

            while (index < this.groups.e())
			{
				GroupRecord group = (GroupRecord) this.groups.D(index);
				base.N();
				base.H("UpdateGroupInfo", "directory/", path);
				base.B("oldGroupName", group.j());
				// When W() has length 0 the current name j() is sent again as groupName, so the
				// group keeps its name. For example, j() "Sales" with W() "" sends "Sales" as both
				// oldGroupName and groupName.
				base.B("groupName", group.W().Length == 0? group.j() : group.W());
				base.B("ownerIdentifier", group.N());
				base.B("ownerType", group.D() == 0? "User" : "Group");
				base.B("description", group.c());
				try
				{
					base.V(this.A.x(), "Envelope/Body");
				}
				catch (ClientException ex)
				{
					TextBuffer message = new TextBuffer();
					message.u("Index: ");
					message.l(index);
					message.u(", Error: ");
					message.u(ex.Message);
					throw new ClientException(909, message.x());
				}
				index++;
			}
		}

		/// <summary>
		///  Perform Update operaton.
		/// </summary>
		public void UpdateRoles()
		{
			TextBuffer path = new TextBuffer();
			int index = 0;

			while (index < this.roles.e())
			{
				RoleRecord role = (RoleRecord) this.roles.D(index);
				base.N();
				base.H("UpdateRoleDefInfo", "directory/", path);
				base.B("oldRoleName", role.M());
				// Same rule as for groups: an empty j() sends M() as both oldRoleName and
				// roleName.
				base.B("roleName", role.j().Length == 0? role.M() : role.j());
				base.B("description", role.B());
				TextBuffer mask = new TextBuffer();
				mask.B(role.R());
				base.B("permissionMask", mask.x());
				try
				{
					// Role updates finish with W, while group updates finish with V and a response
					// path.
					base.W(this.A.x());
				}
				catch (ClientException ex)
				{
					TextBuffer message = new TextBuffer();
					message.u("Index: ");
					message.l(index);
					message.u(", Error: ");
					message.u(ex.Message);
					throw new ClientException(909, message.x());
				}
				index++;
			}
		}

		/// <summary>
		///  Perform Update operaton.
		/// </summary>
		public void UpdateUsers()
		{
			TextBuffer path = new TextBuffer();
			int index = 0;

            while (index < this.users.e())
			{
				ListViewOptions user = (ListViewOptions) this.users.D(index);
				base.N();
				base.H("UpdateUserInfo", "directory/", path);
				// userLoginName comes from GetTitle(), and the name, email and notes fields fill
				// the other three parameters.
				base.B("userLoginName", user.GetTitle());
				base.B("userName", user.GetValue());
				base.B("userEmail", user.GetName());
				base.B("userNotes", user.GetDefault());
				try
				{
					base.W(this.A.x());
				}
				catch (ClientException ex)
				{
					TextBuffer message = new TextBuffer();
					message.u("Index: ");
					message.l(index);
					message.u(", Error: ");
					message.u(ex.Message);
					throw new ClientException(909, message.x());
				}
				index++;
			}
		}

		/// <summary>
		///  Perform Get Colection operation.
		/// </summary>
		/// <param name="userLoginName">User login.</param>
		public void LoadGroupsForUser(string userLoginName)
		{
			TextBuffer path = new TextBuffer();
			TextBuffer unused = new TextBuffer();
			base.N();
			// Clears groups before asking for the collection of one user's groups; scope is not
			// consulted.
			this.groups.Clear();
			base.H("GetGroupCollectionFromUser", "directory/", path);
			base.B("userLoginName", userLoginName);
			base.V(this.A.x(), path.x() + "/GetGroupCollectionFromUser/Groups/*/");
		}

		/// <summary>
		///  Perform Get Colection operation.
		/// </summary>
		/// <param name="userLoginName">User login.</param>
		public void LoadRolesForUser(string userLoginName)
		{
			TextBuffer path = new TextBuffer();
			TextBuffer unused = new TextBuffer();
			base.N();
			// Clears roles first and then sends the user's login name as the only parameter.
			this.roles.Clear();
			base.H("GetRoleCollectionFromUser", "directory/", path);
			base.B("userLoginName", userLoginName);
			base.V(this.A.x(), path.x() + "/GetRoleCollectionFromUser/Roles/*/");
		}

		/// <summary>
		///  Perform Get Colection operation.
		/// </summary>
		/// <param name="groupName">Group name.</param>
		public void LoadRolesForGroup(string groupName)
		{
			TextBuffer path = new TextBuffer();
			TextBuffer unused = new TextBuffer();
			base.N();
			// Clears roles first and then sends the group name as the only parameter.
			this.roles.Clear();
			base.H("GetRoleCollectionFromGroup", "directory/", path);
			base.B("groupName", groupName);
			base.V(this.A.x(), path.x() + "/GetRoleCollectionFromGroup/Roles/*/");
		}

		/// <summary>
		///  Get or set the group and role filters, else defer to the base class.
		/// </summary>
		/// <param name="source">Configuration source.</param>
		/// <returns>string value</returns>
		protected internal override string ResolveValue(ConfigSource source)
		{
			string result;
			// Two keys are handled here. When source.y() is true, the current filter text is
			// returned. Otherwise source.f() is stored in the filter and an empty string is
			// returned, and the next LoadUsers call uses that filter.
			bool notGroup = !source.j("UserGroup");
			if (!notGroup)
			{
				bool notGet = !source.y();
				if (!notGet)
				{
					result = this.groupFilter.x();
				}
				else
				{
					this.groupFilter.f(source.f());
					result = "";
				}
			}
			else
			{
				bool notRole = !source.j("UserRole");
				if (!notRole)
				{
					bool notGet = !source.y();
					if (!notGet)
					{
						result = this.roleFilter.x();
					}
					else
					{
						this.roleFilter.f(source.f());
						result = "";
					}
				}
				else
				{
					// Any key other than "UserGroup" or "UserRole" goes to the base class.
					result = base.ResolveValue(source);
				}
			}
			return result;
		}

		/// <summary>
		/// 0 picks the ...FromSite operations, and any other value picks the ...FromWeb ones.
		/// </summary>
		private int scope;

		/// <summary>
		/// Filled by AddGroupEntry or LoadGroups/LoadGroupsForUser, and sent by SubmitGroups and
		/// UpdateGroups.
		/// </summary>
		private ObjectList groups = new ObjectList();

		private ObjectList roles = new ObjectList();

		/// <summary>
		/// ListViewOptions entries that are read by AddUsersToGroup, AddUsersToRole and
		/// UpdateUsers.
		/// </summary>
		private ObjectList users = new ObjectList();

		/// <summary>
		/// Set through ResolveValue with the "UserGroup" key; when its V() is above 0, LoadUsers
		/// asks for that group's users.
		/// </summary>
		private TextBuffer groupFilter = new TextBuffer();

		/// <summary>
		/// Set through ResolveValue with the "UserRole" key, and used by LoadUsers only when the
		/// group filter is not set.
		/// </summary>
		private TextBuffer roleFilter = new TextBuffer();

		/// <summary>
		/// Holds the parent passed to the constructor when it is a SiteContext, and stays null
		/// otherwise.
		/// </summary>
		internal SiteContext Site = null;
	}
}
