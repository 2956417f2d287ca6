/*
 * Keeps three in-memory lists of group, role and user entries and turns them into named
 * "directory/" service operations such as AddGroup, UpdateRoleDefInfo or
 * GetUserCollectionFromSite. Callers add an entry, fill its fields by index through the Set
 * methods, then run a Create, Update or AddUsersTo method that walks the list; the Load and
 * Get*For* methods clear the matching list before they issue their query. Every request follows
 * the same order: B(), then the three-argument B call naming the operation, then C calls for the
 * parameters, and finally D or X with v.K(). Batch methods stop at the first failing entry and
 * rethrow code 909 naming its index.
 */
namespace ProviderMetadata
{
    #pragma warning disable

    using System;
    using System.Xml.XPath;
    using System.Security;

    internal class DirectoryServiceClient : ProviderMetadata.SoapClientBase
    {
        /// <summary>
        /// The parameterless and one-argument constructors both chain into the two-argument one and
        /// pass null for what they omit, so context stays null unless a ServiceContext is given and
        /// base receives a null owner.
        /// </summary>
        public DirectoryServiceClient() :
            this(null, null)
        {
        }

        public DirectoryServiceClient(object serviceContext) :
            this(serviceContext, null)
        {
        }

        /// <summary>
        /// Chooses between Site and Web operations: 0 picks the ...FromSite name and any other
        /// value the ...FromWeb name, in LoadGroupCollection, LoadUserCollection and
        /// RemoveUserFromScope.
        /// </summary>
        private int scope;
        /// <summary>
        /// The three entry lists are shared by all methods: Add*Entry adds to them, the Set and Get
        /// methods address entries by index, the Create, Update and AddUsersTo methods iterate
        /// them, and the Load and Get*For* methods clear them before their call.
        /// </summary>
        private ProviderMetadata.RowList groups = new ProviderMetadata.RowList();
        private ProviderMetadata.RowList roles = new ProviderMetadata.RowList();
        private ProviderMetadata.RowList users = new ProviderMetadata.RowList();
        /// <summary>
        /// Written by ResolveCurrentLogin and read by LoadUserCollection; when both filters hold
        /// text, the group filter wins.
        /// </summary>
        private ProviderMetadata.TextBuffer userGroupFilter = new ProviderMetadata.TextBuffer();
        private ProviderMetadata.TextBuffer userRoleFilter = new ProviderMetadata.TextBuffer();
        internal ServiceContext context = null;

        public DirectoryServiceClient(object serviceContext, object owner) :
            base(owner)
        {
            // A serviceContext of any other type, or null, is ignored and context stays null.
            if ((serviceContext is ServiceContext))
            {
                this.context = (ServiceContext)serviceContext;
            }
            // mmp() is called only after context has been assigned.
            mmp();
        }

        public void AddGroupEntry()
        {
            groups.Add(new ProviderMetadata.GroupRecord());
        }

        /// <summary>
        /// The group Set and Get methods reach the entry through groups.f(index); no bounds check
        /// is made here, so an out-of-range index is handled by groups.f.
        /// </summary>
        public void SetDefaultLogin(int index, string value)
        {
            ((ProviderMetadata.GroupRecord)groups.f(index)).J(value);
        }

        public void SetOwnerIdentifier(int index, string value)
        {
            ((ProviderMetadata.GroupRecord)groups.f(index)).n(value);
        }

        public void SetGroupName(int index, string value)
        {
            ((ProviderMetadata.GroupRecord)groups.f(index)).a(value);
        }

        public void SetDescription(int index, string value)
        {
            ((ProviderMetadata.GroupRecord)groups.f(index)).C(value);
        }

        public void SetNewGroupName(int index, string value)
        {
            ((ProviderMetadata.GroupRecord)groups.f(index)).S(value);
        }

        /// <summary>
        /// ownerType is kept as a number; CreateGroups and UpdateGroups send "User" for 0 and
        /// "Group" for any other value, for example 1 or -1.
        /// </summary>
        public void SetOwnerType(int index, int value)
        {
            ((ProviderMetadata.GroupRecord)groups.f(index)).D(value);
        }

        public string GetDefaultLogin(int index)
        {
            string command = ((ProviderMetadata.GroupRecord)groups.f(index)).U();
            return command;
        }

        public string GetDescription(int index)
        {
            string command = ((ProviderMetadata.GroupRecord)groups.f(index)).T();
            return command;
        }

        public string GetGroupName(int index)
        {
            string command = ((ProviderMetadata.GroupRecord)groups.f(index)).V();
            return command;
        }

        public string GetOwnerIdentifier(int index)
        {
            string command = ((ProviderMetadata.GroupRecord)groups.f(index)).M();
            return command;
        }

        public int GetOwnerType(int index)
        {
            int command = ((ProviderMetadata.GroupRecord)groups.f(index)).C();
            return command;
        }

        /// <summary>
        /// Sends one AddGroup request per entry in list order, so entries before a failing one have
        /// already been sent when the exception leaves the loop.
        /// </summary>
        public void CreateGroups()
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();
            ProviderMetadata.TextBuffer check = new ProviderMetadata.TextBuffer();

            for (int index = 0; index < groups.U(); index++)
            {
                ProviderMetadata.GroupRecord group = (ProviderMetadata.GroupRecord)groups.a(index);

                // Before any request for this entry, the owner identifier, default login and group
                // name (the values GetOwnerIdentifier, GetDefaultLogin and GetGroupName return)
                // each go through check.e; when check.R() gives 0 a 909 exception is thrown and
                // neither this entry nor any later one is sent. The description is not checked.
                check.e(group.M());
                if (check.R() == 0)
                {
                    throw new ProviderMetadata.DirectoryServiceException(909, "The OwnerLogin provided is invalid.");
                }

                check.e(group.U());
                if (check.R() == 0)
                {
                    throw new ProviderMetadata.DirectoryServiceException(909, "The DefaultLogin provided is invalid.");
                }

                check.e(group.V());
                if (check.R() == 0)
                {
                    throw new ProviderMetadata.DirectoryServiceException(909, "The group name provided is invalid.");
                }

                // B() comes before the operation-naming B call on every request; the C calls then
                // pair each parameter name with its value in the order groupName, ownerIdentifier,
                // ownerType, defaultUserLoginName, description.
                B();
                B("AddGroup", "directory/", responsePath);
                C("groupName", group.V());
                C("ownerIdentifier", group.M());
                C("ownerType", (group.C() == 0) ? "User" : "Group");
                C("defaultUserLoginName", group.U());
                C("description", group.T());
                // If the entry at index 2 fails, the caller gets a new DirectoryServiceException
                // with code 909 whose text is built from "Index: ", 2, ", Error: " and the caught
                // message, while entries 0 and 1 have already gone out.
                try
                {
                    D(v.K(), "Envelope/Body");
                }
                catch (ProviderMetadata.DirectoryServiceException ex)
                {
                    ProviderMetadata.TextBuffer message = new ProviderMetadata.TextBuffer();
                    message.y("Index: ");
                    message.i(index);
                    message.y(", Error: ");
                    message.y(ex.Message);
                    throw new ProviderMetadata.DirectoryServiceException(909, message.K());
                }
            }
        }

        public void AddRoleEntry()
        {
            roles.Add(new ProviderMetadata.RoleRecord());
        }

        public void SetRoleName(int index, string value)
        {
            ((ProviderMetadata.RoleRecord)roles.f(index)).R(value);
        }

        public void SetNewRoleName(int index, string value)
        {
            ((ProviderMetadata.RoleRecord)roles.f(index)).V(value);
        }

        public void SetRoleDescription(int index, string value)
        {
            ((ProviderMetadata.RoleRecord)roles.f(index)).P(value);
        }

        public void SetPermissionMask(int index, long value)
        {
            ((ProviderMetadata.RoleRecord)roles.f(index)).K(value);
        }

        public string GetRoleName(int index)
        {
            string command = ((ProviderMetadata.RoleRecord)roles.f(index)).R();
            return command;
        }

        public string GetRoleDescription(int index)
        {
            string command = ((ProviderMetadata.RoleRecord)roles.f(index)).P();
            return command;
        }

        public long GetPermissionMask(int index)
        {
            long command = ((ProviderMetadata.RoleRecord)roles.f(index)).K();
            return command;
        }

        /// <summary>
        /// Unlike CreateGroups, no field is checked before each AddRoleDef request.
        /// </summary>
        public void CreateRoles()
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            for (int index = 0; index < roles.U(); index++)
            {
                ProviderMetadata.RoleRecord role = (ProviderMetadata.RoleRecord)roles.a(index);

                B();
                B("AddRoleDef", "directory/", responsePath);
                C("roleName", role.R());
                C("description", role.P());
                // A fresh TextBuffer per entry receives the long that GetPermissionMask would
                // return, and its K() text is what is sent as permissionMask.
                ProviderMetadata.TextBuffer mask = new ProviderMetadata.TextBuffer();
                mask.w(role.K());
                C("permissionMask", mask.K());
                try
                {
                    D(v.K(), "Envelope/Body/*/");
                }
                catch (ProviderMetadata.DirectoryServiceException ex)
                {
                    ProviderMetadata.TextBuffer message = new ProviderMetadata.TextBuffer();
                    message.y("Index: ");
                    message.i(index);
                    message.y(", Error: ");
                    message.y(ex.Message);
                    throw new ProviderMetadata.DirectoryServiceException(909, message.K());
                }
            }
        }

        /// <summary>
        /// The user Set and Get methods reach entries through users.f(index), the same way the
        /// group and role methods do.
        /// </summary>
        public void AddUserEntry()
        {
            users.Add(new ProviderMetadata.UserRecord());
        }

        public void SetUserName(int index, string value)
        {
            ((ProviderMetadata.UserRecord)users.f(index)).J(value);
        }

        public void SetLoginName(int index, string value)
        {
            ((ProviderMetadata.UserRecord)users.f(index)).h(value);
        }

        public void SetUserEmail(int index, string value)
        {
            ((ProviderMetadata.UserRecord)users.f(index)).V(value);
        }

        public void SetUserNotes(int index, string value)
        {
            ((ProviderMetadata.UserRecord)users.f(index)).S(value);
        }

        public string GetUserName(int index)
        {
            string command = ((ProviderMetadata.UserRecord)users.f(index)).T();
            return command;
        }

        public string GetLoginName(int index)
        {
            string command = ((ProviderMetadata.UserRecord)users.f(index)).K();
            return command;
        }

        public string GetUserEmail(int index)
        {
            string command = ((ProviderMetadata.UserRecord)users.f(index)).a();
            return command;
        }

        public string GetUserNotes(int index)
        {
            string command = ((ProviderMetadata.UserRecord)users.f(index)).J();
            return command;
        }

        /// <summary>
        /// Sends every entry currently in users, including any left there by LoadUserCollection, in
        /// one AddUserCollectionToGroup request rather than one per entry.
        /// </summary>
        public void AddUsersToGroup(string groupName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();
            ProviderMetadata.TextBuffer usersXml = new ProviderMetadata.TextBuffer();

            // xmlns='' places the Users and User elements in no namespace.
            usersXml.y("<Users xmlns=''>");
            for (int index = 0; index < users.U(); index++)
            {
                ProviderMetadata.UserRecord user = (ProviderMetadata.UserRecord)users.a(index);
                usersXml.y("<User Name='");
                // SecurityElement.Escape turns characters such as ' and & into entities, so a
                // value like O'Neil cannot close the single-quoted attribute early.
                usersXml.y(SecurityElement.Escape(user.T()));
                usersXml.y("'  LoginName='");
                usersXml.y(SecurityElement.Escape(user.K()));
                usersXml.y("'  Email='");
                usersXml.y(SecurityElement.Escape(user.a()));
                usersXml.y("'  Notes='");
                usersXml.y(SecurityElement.Escape(user.J()));
                usersXml.y("'/>");
            }
            // With an empty users list the payload is just "<Users xmlns=''></Users>".
            usersXml.y("</Users>");

            B();
            B("AddUserCollectionToGroup", "directory/", responsePath);
            C("groupName", groupName);
            // The XML goes in through w rather than C, and the request is finished with X instead
            // of D.
            w("usersInfoXml", usersXml.K());
            X(v.K());
        }

        /// <summary>
        /// Builds the same Users payload as AddUsersToGroup but sends it as AddUserCollectionToRole
        /// with roleName.
        /// </summary>
        public void AddUsersToRole(string roleName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();
            ProviderMetadata.TextBuffer usersXml = new ProviderMetadata.TextBuffer();

            usersXml.y("<Users xmlns=''>");
            for (int index = 0; index < users.U(); index++)
            {
                ProviderMetadata.UserRecord user = (ProviderMetadata.UserRecord)users.a(index);
                usersXml.y("<User Name='");
                usersXml.y(SecurityElement.Escape(user.T()));
                usersXml.y("'  LoginName='");
                usersXml.y(SecurityElement.Escape(user.K()));
                usersXml.y("'  Email='");
                usersXml.y(SecurityElement.Escape(user.a()));
                usersXml.y("'  Notes='");
                usersXml.y(SecurityElement.Escape(user.J()));
                usersXml.y("'/>");
            }
            usersXml.y("</Users>");

            B();
            B("AddUserCollectionToRole", "directory/", responsePath);
            C("roleName", roleName);
            w("usersInfoXml", usersXml.K());
            X(v.K());
        }

        public void RemoveGroup(string groupName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            B();
            B("RemoveGroup", "directory/", responsePath);
            C("groupName", groupName);
            // RemoveGroup finishes with D and "Envelope/Body", whereas RemoveRole and the user
            // removals finish with X.
            D(v.K(), "Envelope/Body");
        }

        public void RemoveRole(string roleName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            B();
            B("RemoveRole", "directory/", responsePath);
            C("roleName", roleName);
            X(v.K());
        }

        public void RemoveUserFromScope(string loginName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();
            // scope 0 sends RemoveUserFromSite; any other value sends RemoveUserFromWeb.
            string operation = (scope == 0) ? "RemoveUserFromSite" : "RemoveUserFromWeb";

            B();
            B(operation, "directory/", responsePath);
            C("userLoginName", loginName);
            X(v.K());
        }

        public void RemoveUserFromGroup(string groupName, string loginName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            B();
            B("RemoveUserFromGroup", "directory/", responsePath);
            C("groupName", groupName);
            C("userLoginName", loginName);
            X(v.K());
        }

        public void RemoveUserFromRole(string roleName, string loginName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            B();
            B("RemoveUserFromRole", "directory/", responsePath);
            C("roleName", roleName);
            C("userLoginName", loginName);
            X(v.K());
        }

        public void LoadGroupCollection()
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();
            string operation = (scope == 0) ? "GetGroupCollectionFromSite" : "GetGroupCollectionFromWeb";

            B();
            // Clearing groups before the call drops any entries added but not yet created.
            groups.Clear();
            B(operation, "directory/", responsePath);
            D(v.K(), responsePath.K() + "/" + operation + "/Groups/*/");
        }

        public void LoadRolesAndPermissions()
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            B();
            roles.Clear();
            // Always the Site operation; scope is not consulted here.
            B("GetRolesAndPermissionsForSite", "directory/", responsePath);
            D(v.K(), responsePath.K() + "/GetRolesAndPermissionsForSite/Roles/*/");
        }

        public void LoadUserCollection()
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();
            string operation = null;

            B();
            users.Clear();
            // A non-empty group filter selects GetUserCollectionFromGroup with groupName, else a
            // non-empty role filter selects GetUserCollectionFromRole with roleName, else scope
            // picks Site or Web; with both filters set only groupName is sent.
            if (userGroupFilter.R() > 0)
            {
                operation = "GetUserCollectionFromGroup";
                // Here the parameter C call comes before the operation-naming B call, the reverse
                // of the other methods.
                C("groupName", userGroupFilter.K());
            }
            else if (userRoleFilter.R() > 0)
            {
                operation = "GetUserCollectionFromRole";
                C("roleName", userRoleFilter.K());
            }
            else
            {
                operation = (scope == 0) ? "GetUserCollectionFromSite" : "GetUserCollectionFromWeb";
            }

            B(operation, "directory/", responsePath);
            D(v.K(), responsePath.K() + "/" + operation + "/Users/*/");
        }

        /// <summary>
        /// Sends one UpdateGroupInfo request per entry with no field checks; unlike CreateGroups,
        /// the default login is not sent.
        /// </summary>
        public void UpdateGroups()
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            for (int index = 0; index < groups.U(); index++)
            {
                ProviderMetadata.GroupRecord group = (ProviderMetadata.GroupRecord)groups.a(index);

                B();
                B("UpdateGroupInfo", "directory/", responsePath);
                C("oldGroupName", group.V());
                // oldGroupName is the current name V() (what GetGroupName returns) and groupName
                // is D() unless that is empty: with V() "Sales" and D() "" both are "Sales", with
                // D() "Sales EU" the group is renamed.
                C("groupName", (group.D().Length == 0) ? group.V() : group.D());
                C("ownerIdentifier", group.M());
                C("ownerType", (group.C() == 0) ? "User" : "Group");
                C("description", group.T());
                try
                {
                    D(v.K(), "Envelope/Body");
                }
                catch (ProviderMetadata.DirectoryServiceException ex)
                {
                    ProviderMetadata.TextBuffer message = new ProviderMetadata.TextBuffer();
                    message.y("Index: ");
                    message.i(index);
                    message.y(", Error: ");
                    message.y(ex.Message);
                    throw new ProviderMetadata.DirectoryServiceException(909, message.K());
                }
            }
        }

        public void UpdateRoles()
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            for (int index = 0; index < roles.U(); index++)
            {
                ProviderMetadata.RoleRecord role = (ProviderMetadata.RoleRecord)roles.a(index);

                B();
                B("UpdateRoleDefInfo", "directory/", responsePath);
                C("oldRoleName", role.R());
                // Same fallback for roles: with R() "Editor" and V() "" both names are "Editor"; a
                // non-empty V() becomes the new roleName.
                C("roleName", (role.V().Length == 0) ? role.R() : role.V());
                C("description", role.P());
                ProviderMetadata.TextBuffer mask = new ProviderMetadata.TextBuffer();
                mask.w(role.K());
                C("permissionMask", mask.K());
                try
                {
                    X(v.K());
                }
                catch (ProviderMetadata.DirectoryServiceException ex)
                {
                    ProviderMetadata.TextBuffer message = new ProviderMetadata.TextBuffer();
                    message.y("Index: ");
                    message.i(index);
                    message.y(", Error: ");
                    message.y(ex.Message);
                    throw new ProviderMetadata.DirectoryServiceException(909, message.K());
                }
            }
        }

        /// <summary>
        /// Sends one UpdateUserInfo request per entry, with the login name as userLoginName and the
        /// name, email and notes as the new values.
        /// </summary>
        public void UpdateUsers()
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            for (int index = 0; index < users.U(); index++)
            {
                ProviderMetadata.UserRecord user = (ProviderMetadata.UserRecord)users.a(index);

                B();
                B("UpdateUserInfo", "directory/", responsePath);
                C("userLoginName", user.K());
                C("userName", user.T());
                C("userEmail", user.a());
                C("userNotes", user.J());
                try
                {
                    X(v.K());
                }
                catch (ProviderMetadata.DirectoryServiceException ex)
                {
                    ProviderMetadata.TextBuffer message = new ProviderMetadata.TextBuffer();
                    message.y("Index: ");
                    message.i(index);
                    message.y(", Error: ");
                    message.y(ex.Message);
                    throw new ProviderMetadata.DirectoryServiceException(909, message.K());
                }
            }
        }

        public void GetGroupsForUser(string loginName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            B();
            groups.Clear();
            B("GetGroupCollectionFromUser", "directory/", responsePath);
            C("userLoginName", loginName);
            D(v.K(), responsePath.K() + "/GetGroupCollectionFromUser/Groups/*/");
        }

        public void GetRolesForUser(string loginName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            B();
            // Clears roles before querying; GetRolesForGroup below does the same with
            // GetRoleCollectionFromGroup.
            roles.Clear();
            B("GetRoleCollectionFromUser", "directory/", responsePath);
            C("userLoginName", loginName);
            D(v.K(), responsePath.K() + "/GetRoleCollectionFromUser/Roles/*/");
        }

        public void GetRolesForGroup(string groupName)
        {
            ProviderMetadata.TextBuffer responsePath = new ProviderMetadata.TextBuffer();

            B();
            roles.Clear();
            B("GetRoleCollectionFromGroup", "directory/", responsePath);
            C("groupName", groupName);
            D(v.K(), responsePath.K() + "/GetRoleCollectionFromGroup/Roles/*/");
        }

        protected internal override string ResolveCurrentLogin(ProviderMetadata.CallContext call)
        {
            // For "UserGroup" and "UserRole", call.C() decides whether the stored filter text is
            // returned or call.l() is stored into the filter; any other call goes to the base
            // implementation.
            if (call.w("UserGroup"))
            {
                if (call.C())
                {
                    return userGroupFilter.K();
                }
                else
                {
                    // Storing here is what makes the next LoadUserCollection query that group; an
                    // empty string is returned after storing.
                    userGroupFilter.e(call.l());
                    return "";
                }
            }
            else if (call.w("UserRole"))
            {
                if (call.C())
                {
                    return userRoleFilter.K();
                }
                else
                {
                    // A role filter stored here is used by LoadUserCollection only while the group
                    // filter is empty.
                    userRoleFilter.e(call.l());
                    return "";
                }
            }
            else
            {
                return base.ResolveCurrentLogin(call);
            }
        }
    }
}
