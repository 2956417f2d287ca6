/*
 * Manages directory groups, role definitions and users through remote calls. Callers queue entries
 * in the groups, roles or users list with the Add...Entry and Set... methods. They then run an
 * operation that walks the list and sends one request per entry, or one request for the whole user
 * list. Operations call t and G with the operation name, the "directory/" prefix and a path
 * builder, pass named values to f (or W for XML text), and end by handing V's text to o or d. The
 * UserGroup and UserRole settings fill the filters that GetUserCollection reads.
 */
using SharePointConnector;

namespace SharePointConnector {
   internal class DirectoryService : ServiceBase {
      public DirectoryService() : this(null, null) {
      }
      
      public DirectoryService(object site) : this(site, null) {
      }
    
      /// <summary>
      /// Only a SiteContext is kept as host; any other object, null included, leaves host null.
      /// Reset runs after the base constructor has taken the options.
      /// </summary>
      public DirectoryService(object site, object options) : base(options) {
         bool notSite = !(site is SiteContext);
         if (!notSite) {
            host = (SiteContext)site;
         }
         this.Reset();
         return;
      }
    
      public void AddGroupEntry() {
         groups.Add(new GroupInfo());
         return;
      }
    
      /// <summary>
      /// The index setters cast the list entry to GroupInfo and change it in place, so the index
      /// must refer to an entry already in the groups list.
      /// </summary>
      public void SetGroupName(int index, string value) {
         ((GroupInfo)groups.L(index)).SetGroupName(value);
         return;
      }
    
      public void SetNewGroupName(int index, string value) {
         ((GroupInfo)groups.L(index)).SetNewGroupName(value);
         return;
      }
    
      public void SetGroupDescription(int index, string value) {
         ((GroupInfo)groups.L(index)).SetDescription(value);
         return;
      }
    
      public void SetOwnerIdentifier(int index, string value) {
         ((GroupInfo)groups.L(index)).SetOwnerIdentifier(value);
         return;
      }
    
      public void SetDefaultUserLoginName(int index, string value) {
         ((GroupInfo)groups.L(index)).SetDefaultUserLoginName(value);
         return;
      }
    
      public void SetOwnerType(int index, int value) {
         ((GroupInfo)groups.L(index)).SetOwnerType(value);
         return;
      }
    
      public string GetGroupName(int index) {
         string value = ((GroupInfo)groups.L(index)).GetGroupName();
         return value;
      }
    
      /// <summary>
      /// Sends one AddGroup request per queued group, in list order. The required-value check runs
      /// inside the loop, so when a later group fails it, the groups before it have already gone
      /// through o.
      /// </summary>
      public void AddGroup() {
         TextBuilder path = new TextBuilder();
         int index = 0;
         while (index < groups.S()) {
            GroupInfo group = (GroupInfo)groups.p(index);
            // hY is applied to the owner identifier, the default login and the group name; if it
            // is true for any of them, no request is built for this group.
            bool missing = ODataHelper.hY(group.GetOwnerIdentifier()) || ODataHelper.hY(group.GetDefaultUserLoginName()) || ODataHelper.hY(group.GetGroupName());
            if (missing) {
               throw new ServiceException(909, "The Name, DefaultLogin, and OwnerLogin columns are required to insert to this table.");
            }
            this.t();
            this.G("AddGroup", "directory/", path);
            this.f("groupName", group.GetGroupName());
            this.f("ownerIdentifier", group.GetOwnerIdentifier());
            // Owner type 0, the GroupInfo default, is sent as "User"; any other value, such as 1,
            // is sent as "Group".
            this.f("ownerType", group.GetOwnerType() == 0 ? "User" : "Group");
            this.f("defaultUserLoginName", group.GetDefaultUserLoginName());
            this.f("description", group.GetDescription());
            try {
               base.o(this.V.t());
            }
            catch (ServiceException ex) {
               TextBuilder message = new TextBuilder();
               message.p("Index: ");
               message.B(index);
               message.p(", Error: ");
               message.p(ex.Message);
               throw new ServiceException(909, message.t());
            }
            index++;
         }
         return;
      }
    
      public void AddRoleEntry() {
         roles.Add(new RoleDefinition());
         return;
      }
    
      public void SetRoleName(int index, string value) {
         ((RoleDefinition)roles.L(index)).d(value);
         return;
      }
    
      public void SetRoleDescription(int index, string value) {
         ((RoleDefinition)roles.L(index)).M(value);
         return;
      }
    
      public void SetNewRoleName(int index, string value) {
         ((RoleDefinition)roles.L(index)).p(value);
         return;
      }
    
      public void SetPermissionMask(int index, long value) {
         ((RoleDefinition)roles.L(index)).H(value);
         return;
      }
    
      public string GetRoleName(int index) {
         string value = ((RoleDefinition)roles.L(index)).H();
         return value;
      }
    
      public string GetRoleDescription(int index) {
         string value = ((RoleDefinition)roles.L(index)).M();
         return value;
      }
    
      public long GetPermissionMask(int index) {
         long value = ((RoleDefinition)roles.L(index)).n();
         return value;
      }
    
      /// <summary>
      /// Sends one AddRoleDef request per queued role; unlike AddGroup, nothing is checked for
      /// missing values before sending.
      /// </summary>
      public void AddRoleDef() {
         TextBuilder path = new TextBuilder();
         int index = 0;
         while (index < roles.S()) {
            RoleDefinition role = (RoleDefinition)roles.p(index);
            this.t();
            this.G("AddRoleDef", "directory/", path);
            this.f("roleName", role.H());
            this.f("description", role.M());
            // The long value from n is turned into text through a separate builder before it is
            // passed as permissionMask.
            TextBuilder mask = new TextBuilder();
            mask.E(role.n());
            this.f("permissionMask", mask.t());
            try {
               base.o(this.V.t());
            }
            catch (ServiceException ex) {
               TextBuilder message = new TextBuilder();
               message.p("Index: ");
               message.B(index);
               message.p(", Error: ");
               message.p(ex.Message);
               throw new ServiceException(909, message.t());
            }
            index++;
         }
         return;
      }
    
      public void AddUserEntry() {
         users.Add(new UserInfo());
         return;
      }
    
      public void SetUserName(int index, string value) {
         ((UserInfo)users.L(index)).J(value);
         return;
      }
    
      public void SetLoginName(int index, string value) {
         ((UserInfo)users.L(index)).a(value);
         return;
      }
    
      public void SetEmail(int index, string value) {
         ((UserInfo)users.L(index)).U(value);
         return;
      }
    
      public void SetNotes(int index, string value) {
         ((UserInfo)users.L(index)).y(value);
         return;
      }
    
      public string GetUserName(int index) {
         string value = ((UserInfo)users.L(index)).W();
         return value;
      }
    
      public string GetLoginName(int index) {
         string value = ((UserInfo)users.L(index)).p();
         return value;
      }
    
      public string GetEmail(int index) {
         string value = ((UserInfo)users.L(index)).Q();
         return value;
      }
    
      public string GetNotes(int index) {
         string value = ((UserInfo)users.L(index)).r();
         return value;
      }
    
      /// <summary>
      /// Builds one Users XML document with a User element per queued user carrying Name,
      /// LoginName, Email and Notes, each value passed through FH, and sends it in a single
      /// request. With no queued users the document has no User elements. Errors here are not
      /// wrapped with an index.
      /// </summary>
      public void AddUsersToGroup(string groupName) {
         TextBuilder path = new TextBuilder();
         TextBuilder xml = new TextBuilder();
         xml.p("<Users xmlns=''>");
         int index = 0;
         while (index < users.S()) {
            UserInfo user = (UserInfo)users.p(index);
            xml.p("<User Name='");
            xml.FH(user.W());
            xml.p("'  LoginName='");
            xml.FH(user.p());
            xml.p("'  Email='");
            xml.FH(user.Q());
            xml.p("'  Notes='");
            xml.FH(user.r());
            xml.p("'/>");
            index++;
         }
         xml.p("</Users>");
         this.t();
         this.G("AddUserCollectionToGroup", "directory/", path);
         this.f("groupName", groupName);
         this.W("usersInfoXml", xml.t());
         base.o(this.V.t());
         return;
      }
    
      /// <summary>
      /// Sends the whole user list in one request using the login-name-only XML; AddUsersToRole and
      /// RemoveUsersFromRole differ only in the operation name and in the parameter name given to
      /// the XML.
      /// </summary>
      public void AddUsersToRole(string roleName) {
         this.t();
         this.G("AddUserCollectionToRole", "directory/", new TextBuilder());
         this.f("roleName", roleName);
         this.W("usersInfoXml", this.BuildLoginNamesXml());
         base.o(this.V.t());
         return;
      }
    
      public void RemoveUsersFromRole(string roleName) {
         this.t();
         this.G("RemoveUserCollectionFromRole", "directory/", new TextBuilder());
         this.f("roleName", roleName);
         this.W("userLoginNamesXml", this.BuildLoginNamesXml());
         base.o(this.V.t());
         return;
      }
    
      /// <summary>
      /// Only each user's p value goes in, as the LoginName attribute; the other user values are
      /// left out.
      /// </summary>
      private string BuildLoginNamesXml() {
         TextBuilder xml = new TextBuilder();
         xml.p("<Users xmlns=''>");
         int index = 0;
         while (index < users.S()) {
            UserInfo user = (UserInfo)users.p(index);
            xml.p("<User LoginName='");
            xml.FH(user.p());
            xml.p("'/>");
            index++;
         }
         xml.p("</Users>");
         string result = xml.t();
         return result;
      }
    
      public void RemoveGroup(string groupName) {
         TextBuilder path = new TextBuilder();
         this.t();
         this.G("RemoveGroup", "directory/", path);
         this.f("groupName", groupName);
         base.o(this.V.t());
         return;
      }
    
      public void RemoveRole(string roleName) {
         TextBuilder path = new TextBuilder();
         this.t();
         this.G("RemoveRole", "directory/", path);
         this.f("roleName", roleName);
         base.o(this.V.t());
         return;
      }
    
      /// <summary>
      /// scope 0 picks the site operation and any other value the web one; GetGroupCollection and
      /// GetUserCollection make the same choice.
      /// </summary>
      public void RemoveUser(string loginName) {
         TextBuilder path = new TextBuilder();
         string method = scope == 0 ? "RemoveUserFromSite" : "RemoveUserFromWeb";
         this.t();
         this.G(method, "directory/", path);
         this.f("userLoginName", loginName);
         base.o(this.V.t());
         return;
      }
    
      public void RemoveUserFromGroup(string groupName, string loginName) {
         TextBuilder path = new TextBuilder();
         this.t();
         this.G("RemoveUserFromGroup", "directory/", path);
         this.f("groupName", groupName);
         this.f("userLoginName", loginName);
         base.o(this.V.t());
         return;
      }
    
      public void GetGroupCollection() {
         TextBuilder path = new TextBuilder();
         string method = scope == 0 ? "GetGroupCollectionFromSite" : "GetGroupCollectionFromWeb";
         this.t();
         groups.Clear();
         this.G(method, "directory/", path);
         this.d(this.V.t(), path.t() + "/" + method + "/Groups/*/");
         return;
      }
    
      public void GetRolesAndPermissionsForSite() {
         TextBuilder path = new TextBuilder();
         this.t();
         roles.Clear();
         this.G("GetRolesAndPermissionsForSite", "directory/", path);
         this.d(this.V.t(), path.t() + "/GetRolesAndPermissionsForSite/Roles/*/");
         return;
      }
    
      /// <summary>
      /// The operation is chosen by priority: a group filter whose r() is above zero wins, then a
      /// role filter in the same way, and only when neither is above zero does scope pick the site
      /// or web collection. With both filters set, the role filter is never used.
      /// </summary>
      public void GetUserCollection() {
         TextBuilder path = new TextBuilder();
         string method = null;
         this.t();
         users.Clear();
         bool noFilter = groupFilter.r() <= 0;
         if (!noFilter) {
            method = "GetUserCollectionFromGroup";
            this.f("groupName", groupFilter.t());
         }
         else {
            noFilter = this.roleFilter.r() <= 0;
            if (!noFilter) {
               method = "GetUserCollectionFromRole";
               this.f("roleName", this.roleFilter.t());
            }
            else {
               method = scope == 0 ? "GetUserCollectionFromSite" : "GetUserCollectionFromWeb";
            }
         }
         this.G(method, "directory/", path);
         this.d(this.V.t(), path.t() + "/" + method + "/Users/*/");
         return;
      }
    
      /// <summary>
      /// For each group, oldGroupName carries the current name and groupName the new one; a new
      /// name of length 0 sends the current name in both. This operation hands V's text to d with
      /// "Envelope/Body" instead of calling o.
      /// </summary>
      public void UpdateGroupInfo() {
         TextBuilder path = new TextBuilder();
         int index = 0;
         while (index < groups.S()) {
            GroupInfo group = (GroupInfo)groups.p(index);
            this.t();
            this.G("UpdateGroupInfo", "directory/", path);
            this.f("oldGroupName", group.GetGroupName());
            this.f("groupName", group.GetNewGroupName().Length == 0 ? group.GetGroupName() : group.GetNewGroupName());
            this.f("ownerIdentifier", group.GetOwnerIdentifier());
            this.f("ownerType", group.GetOwnerType() == 0 ? "User" : "Group");
            this.f("description", group.GetDescription());
            try {
               this.d(this.V.t(), "Envelope/Body");
            }
            catch (ServiceException ex) {
               TextBuilder message = new TextBuilder();
               message.p("Index: ");
               message.B(index);
               message.p(", Error: ");
               message.p(ex.Message);
               throw new ServiceException(909, message.t());
            }
            index++;
         }
         return;
      }
    
      /// <summary>
      /// Uses the same renaming rule as UpdateGroupInfo: when E's value has length 0, H's value is
      /// sent as roleName as well as oldRoleName.
      /// </summary>
      public void UpdateRoleDefInfo() {
         TextBuilder path = new TextBuilder();
         int index = 0;
         while (index < roles.S()) {
            RoleDefinition role = (RoleDefinition)roles.p(index);
            this.t();
            this.G("UpdateRoleDefInfo", "directory/", path);
            this.f("oldRoleName", role.H());
            this.f("roleName", role.E().Length == 0 ? role.H() : role.E());
            this.f("description", role.M());
            TextBuilder mask = new TextBuilder();
            mask.E(role.n());
            this.f("permissionMask", mask.t());
            try {
               base.o(this.V.t());
            }
            catch (ServiceException ex) {
               TextBuilder message = new TextBuilder();
               message.p("Index: ");
               message.B(index);
               message.p(", Error: ");
               message.p(ex.Message);
               throw new ServiceException(909, message.t());
            }
            index++;
         }
         return;
      }
    
      /// <summary>
      /// Sends one UpdateUserInfo request per queued user, keyed by the p value as userLoginName; a
      /// failure stops the loop with error 909 naming the loop index.
      /// </summary>
      public void UpdateUserInfo() {
         TextBuilder path = new TextBuilder();
         int index = 0;
         while (index < users.S()) {
            UserInfo user = (UserInfo)users.p(index);
            this.t();
            this.G("UpdateUserInfo", "directory/", path);
            this.f("userLoginName", user.p());
            this.f("userName", user.W());
            this.f("userEmail", user.Q());
            this.f("userNotes", user.r());
            try {
               base.o(this.V.t());
            }
            catch (ServiceException ex) {
               TextBuilder message = new TextBuilder();
               message.p("Index: ");
               message.B(index);
               message.p(", Error: ");
               message.p(ex.Message);
               throw new ServiceException(909, message.t());
            }
            index++;
         }
         return;
      }
    
      public void GetGroupCollectionFromUser(string loginName) {
         TextBuilder path = new TextBuilder();
         this.t();
         groups.Clear();
         this.G("GetGroupCollectionFromUser", "directory/", path);
         this.f("userLoginName", loginName);
         this.d(this.V.t(), path.t() + "/GetGroupCollectionFromUser/Groups/*/");
         return;
      }
    
      /// <summary>
      /// Both role lookups clear the roles list before the request is made, whatever its outcome.
      /// </summary>
      public void GetRoleCollectionFromUser(string loginName) {
         TextBuilder path = new TextBuilder();
         this.t();
         roles.Clear();
         this.G("GetRoleCollectionFromUser", "directory/", path);
         this.f("userLoginName", loginName);
         this.d(this.V.t(), path.t() + "/GetRoleCollectionFromUser/Roles/*/");
         return;
      }
    
      public void GetRoleCollectionFromGroup(string groupName) {
         TextBuilder path = new TextBuilder();
         this.t();
         roles.Clear();
         this.G("GetRoleCollectionFromGroup", "directory/", path);
         this.f("groupName", groupName);
         this.d(this.V.t(), path.t() + "/GetRoleCollectionFromGroup/Roles/*/");
         return;
      }
    
      /// <summary>
      /// Handles the UserGroup and UserRole setting names. When request.H() is true, the current
      /// filter text is returned; otherwise request.n() is stored in the filter and an empty string
      /// is returned. Any other name goes to the base class.
      /// </summary>
      protected internal override string ResolveValue(SettingRequest request) {
         string result;
         bool other = !request.M("UserGroup");
         if (!other) {
            other = !request.H();
            if (!other) {
               result = groupFilter.t();
            }
            else {
               groupFilter.M(request.n());
               result = "";
            }
         }
         else {
            other = !request.M("UserRole");
            if (!other) {
               other = !request.H();
               if (!other) {
                  result = this.roleFilter.t();
               }
               else {
                  this.roleFilter.M(request.n());
                  result = "";
               }
            }
            else {
               result = base.ResolveValue(request);
            }
         }
         return result;
      }
      
      /// <summary>
      /// Read by RemoveUser, GetGroupCollection and GetUserCollection; 0 selects the site variants.
      /// </summary>
      private int scope;
      /// <summary>
      /// Entries are queued by the Add...Entry methods and read by index; the Get... collection
      /// calls clear the matching list first.
      /// </summary>
      private ItemList groups = new ItemList();
      private ItemList roles = new ItemList();
      private ItemList users = new ItemList();
      /// <summary>
      /// Set through the UserGroup and UserRole settings in ResolveValue; GetUserCollection prefers
      /// the group filter over the role filter.
      /// </summary>
      private TextBuilder groupFilter = new TextBuilder();
      private TextBuilder roleFilter = new TextBuilder();
      internal SiteContext host = null;
   }

}
