using System;
using System.Security;
using System.Security.Principal;


namespace XmlDataProvider
{
  /// <summary>
  /// Wrapper for the user and group directory web service
  /// </summary>
  internal class DirectoryClient : SharePointOnlineClient
  {
    /// <summary>
    /// A value of 0 selects the Site variants of the service methods (RemoveUserFromSite,
    /// GetGroupCollectionFromSite, GetUserCollectionFromSite), and any other value selects the Web
    /// variants. Nothing in this class assigns it, so within this class it stays 0.
    /// </summary>
    int scope = 0; // 0 - Site,  1 - Web
    /// <summary>
    /// Constructor
    /// </summary>
    public DirectoryClient() : this(null, null)
    {
    }
    /// <summary>
    /// Constructor
    /// </summary>
    public DirectoryClient(Object host) : this(host, null)
    {
    }
    ItemList groups = new ItemList();
    ItemList roles = new ItemList();
    ItemList users = new ItemList();
    /// <summary>
    /// Filters used by LoadUserCollection. In this class they are written and read only through
    /// HandleRequest, under the property names "UserGroup" and "UserRole".
    /// </summary>
    private XmlBuilder userGroup = new XmlBuilder();
    private XmlBuilder userRole = new XmlBuilder();
    internal ServiceHost Host = null;
    /// <summary>
    /// Constructor
    /// </summary>
    public DirectoryClient(Object host, Object context) : base(context)
    {
      // A host of any other type, or null, leaves Host null without raising an error.
      if (host is ServiceHost) Host = (ServiceHost)host;
      // Instance field initializers run before the base constructor, so the lists and builders
      // already exist when Initialize runs.
      base.Initialize();
    }
    /// <summary>
    /// Начало формирования списка групп
    /// </summary>
    public void AddGroupEntry()
    {
      // The new entry goes to the end of the list, and the index-based setters below are then used
      // to fill it.
      groups.Add(new GroupInfo());
    }
    public void SetOwnerIdentifier(int index, string value)
    {
      ((GroupInfo)groups.P(index)).F(value);
    }
    public void SetGroupName(int index, string value)
    {
      ((GroupInfo)groups.P(index)).a(value);
    }
    public void SetDefaultLogin(int index, string value)
    {
      ((GroupInfo)groups.P(index)).j(value);
    }
    public void SetDescription(int index, string value)
    {
      ((GroupInfo)groups.P(index)).L(value);
    }
    public void SetNewGroupName(int index, string value)
    {
      ((GroupInfo)groups.P(index)).S(value);
    }
    public void SetOwnerType(int index, int value)
    {
      ((GroupInfo)groups.P(index)).I(value);
    }
    public string GetDefaultLogin(int index)
    {
      string value = ((GroupInfo)groups.P(index)).H();
      return value;
    }
    public string GetDescription(int index)
    {
      string value = ((GroupInfo)groups.P(index)).d();
      return value;
    }
    public string GetGroupName(int index)
    {
      string value = ((GroupInfo)groups.P(index)).x();
      return value;
    }
    public string GetOwnerIdentifier(int index)
    {
      string value = ((GroupInfo)groups.P(index)).M();
      return value;
    }
    public int GetOwnerType(int index)
    {
      int value = ((GroupInfo)groups.P(index)).V();
      return value;
    }
    /// <summary>
    /// Sends one AddGroup request per listed group. The groups are validated and sent one at a time
    /// rather than as a batch.
    /// </summary>
    public void SubmitNewGroups()
    {
      XmlBuilder envelope = new XmlBuilder();
      XmlBuilder check = new XmlBuilder();
      // If the group at index 2 fails, the groups at indexes 0 and 1 have already been sent by
      // then.
      for (int index = 0; index < groups.K(); index++)
      {
        GroupInfo group = (GroupInfo)groups.T(index);
        // The three checks run just before this group's request and throw code 909 directly,
        // without the "Index:" prefix that service errors get below. Description and owner type
        // are not checked.
        check.w(group.M());
        if (check.M() == 0)
        {
          throw new DirectoryException(909, "The OwnerLogin provided is invalid.");
        }
        check.w(group.H());
        if (check.M() == 0)
        {
          throw new DirectoryException(909, "The DefaultLogin provided is invalid.");
        }
        check.w(group.x());
        if (check.M() == 0)
        {
          throw new DirectoryException(909, "The group name provided is invalid.");
        }
        // Each request applies credentials and then rebuilds the envelope in the shared envelope
        // builder. Every request method in this class keeps this order.
        ApplyCredentials();
        BuildSoapEnvelope("AddGroup", "directory/", envelope);
        AddEncodedParameter("groupName", group.x());
        AddEncodedParameter("ownerIdentifier", group.M());
        // An owner type of 0 is sent as "User", and any other value, for example 1 or -1, is sent
        // as "Group".
        AddEncodedParameter("ownerType", (group.V() == 0 ? "User" : "Group"));
        AddEncodedParameter("defaultUserLoginName", group.H());
        AddEncodedParameter("description", group.d());
        // A DirectoryException from the service is rethrown with code 909 and the item index
        // prepended. For example, index 3 with the message "Group exists" becomes "Index: 3,
        // Error: Group exists". Exceptions of other types pass through unchanged.
        try { CallWebServiceWithUrls(UserGroupEndpoint.P(), "Envelope/Body"); }
        catch (DirectoryException ex) { XmlBuilder message = new XmlBuilder();message.F("Index: "); message.q(index);message.F(", Error: "); message.F(ex.Message); throw new DirectoryException(909, message.P()); }
      }
    }
    public void AddRoleEntry()
    {
      roles.Add(new RoleDefInfo());
    }
    public void SetRoleName(int index, string value)
    {
      ((RoleDefInfo)roles.P(index)).x(value);
    }
    public void SetNewRoleName(int index, string value)
    {
      ((RoleDefInfo)roles.P(index)).B(value);
    }
    public void SetRoleDescription(int index, string value)
    {
      ((RoleDefInfo)roles.P(index)).w(value);
    }
    public void SetPermissionMask(int index, long value)
    {
      ((RoleDefInfo)roles.P(index)).u(value);
    }
    public string GetRoleName(int index)
    {
      string value = ((RoleDefInfo)roles.P(index)).n();
      return value;
    }
    public string GetRoleDescription(int index)
    {
      string value = ((RoleDefInfo)roles.P(index)).w();
      return value;
    }
    public long GetPermissionMask(int index)
    {
      long value = ((RoleDefInfo)roles.P(index)).P();
      return value;
    }
    /// <summary>
    /// Sends one AddRoleDef request per listed role, with no local validation of the name. Failures
    /// are rewrapped with the index in the same way as for groups.
    /// </summary>
    public void SubmitNewRoles()
    {
      XmlBuilder envelope = new XmlBuilder();
      for (int index = 0; index < roles.K(); index++)
      {
        RoleDefInfo role = (RoleDefInfo)roles.T(index);
        ApplyCredentials();
        BuildSoapEnvelope("AddRoleDef", "directory/", envelope);
        AddEncodedParameter("roleName", role.n());
        AddEncodedParameter("description", role.w());
        // Each role's mask goes through its own fresh XmlBuilder before it is added as the
        // permissionMask parameter.
        XmlBuilder mask = new XmlBuilder();
        mask.T(role.P());
        AddEncodedParameter("permissionMask", mask.P());
        try { CallWebServiceWithUrls(UserGroupEndpoint.P(), "Envelope/Body/*/"); }
        catch (DirectoryException ex) { XmlBuilder message = new XmlBuilder();message.F("Index: "); message.q(index);message.F(", Error: "); message.F(ex.Message); throw new DirectoryException(909, message.P()); }
      }
    }
    /// <summary>
    /// начало формирования коллекции пользователей
    /// </summary>
    public void AddUserEntry()
    {
      users.Add(new UserInfo());
    }
    public void SetUserName(int index, string value)
    {
      ((UserInfo)users.P(index)).S(value);
    }
    public void SetEmail(int index, string value)
    {
      ((UserInfo)users.P(index)).K(value);
    }
    public void SetNotes(int index, string value)
    {
      ((UserInfo)users.P(index)).u(value);
    }
    public void SetLoginName(int index, string value)
    {
      ((UserInfo)users.P(index)).R(value);
    }
    public string GetUserName(int index)
    {
      string value = ((UserInfo)users.P(index)).P();
      return value;
    }
    public string GetLoginName(int index)
    {
      string value = ((UserInfo)users.P(index)).F();
      return value;
    }
    public string GetEmail(int index)
    {
      string value = ((UserInfo)users.P(index)).K();
      return value;
    }
    public string GetNotes(int index)
    {
      string value = ((UserInfo)users.P(index)).q();
      return value;
    }
    /// <summary>
    /// Sends the whole user list in a single AddUserCollectionToGroup request, so either the whole
    /// request fails or none of it does, and no index appears in an error.
    /// </summary>
    public void AddUsersToGroup(string groupName)
    {
      XmlBuilder envelope = new XmlBuilder();
      XmlBuilder usersXml = new XmlBuilder();
      // With an empty user list the fragment is just "<Users xmlns=''></Users>", and it is still
      // sent.
      usersXml.F("<Users xmlns=''>");
      for (int index = 0; index < users.K(); index++)
      {
        UserInfo user = (UserInfo)users.T(index);
        usersXml.F("<User Name='");
        // SecurityElement.Escape replaces &, <, >, " and ' with entities. For example, O'Brien
        // becomes O&apos;Brien, so a value cannot close the single-quoted attribute early.
        usersXml.F(SecurityElement.Escape(user.P()));
        usersXml.F("'  LoginName='");
        usersXml.F(SecurityElement.Escape(user.F()));
        usersXml.F("'  Email='");
        usersXml.F(SecurityElement.Escape(user.K()));
        usersXml.F("'  Notes='");
        usersXml.F(SecurityElement.Escape(user.q()));
        usersXml.F("'/>");
      }
      usersXml.F("</Users>");
      ApplyCredentials();
      BuildSoapEnvelope("AddUserCollectionToGroup", "directory/", envelope);
      AddEncodedParameter("groupName", groupName);
      // The fragment is passed through AddParameter, not the AddEncodedParameter used for the
      // plain values, and each attribute was escaped above.
      this.AddParameter("usersInfoXml", usersXml.P());
      CallWebService(this.UserGroupEndpoint.P());
    }
    /// <summary>
    /// Builds the same users fragment as AddUsersToGroup but targets a role through
    /// AddUserCollectionToRole. Changes to the fragment format have to be made in both methods.
    /// </summary>
    public void AddUsersToRole(string roleName)
    {
      XmlBuilder envelope = new XmlBuilder();
      XmlBuilder usersXml = new XmlBuilder();
      usersXml.F("<Users xmlns=''>");
      for (int index = 0; index < users.K(); index++)
      {
        UserInfo user = (UserInfo)users.T(index);
        usersXml.F("<User Name='");
        usersXml.F(SecurityElement.Escape(user.P()));
        usersXml.F("'  LoginName='");
        usersXml.F(SecurityElement.Escape(user.F()));
        usersXml.F("'  Email='");
        usersXml.F(SecurityElement.Escape(user.K()));
        usersXml.F("'  Notes='");
        usersXml.F(SecurityElement.Escape(user.q()));
        usersXml.F("'/>");
      }
      usersXml.F("</Users>");
      ApplyCredentials();
      BuildSoapEnvelope("AddUserCollectionToRole", "directory/", envelope);
      AddEncodedParameter("roleName", roleName);
      this.AddParameter("usersInfoXml", usersXml.P());
      CallWebService(this.UserGroupEndpoint.P());
    }
    public void RemoveGroup(string groupName)
    {
      XmlBuilder envelope = new XmlBuilder();
      ApplyCredentials();
      BuildSoapEnvelope("RemoveGroup", "directory/", envelope);
      AddEncodedParameter("groupName", groupName);
      // RemoveGroup calls CallWebServiceWithUrls with "Envelope/Body", while RemoveRole and the
      // user removals call CallWebService.
      CallWebServiceWithUrls(UserGroupEndpoint.P(), "Envelope/Body");
    }
    public void RemoveRole(string roleName)
    {
      XmlBuilder envelope = new XmlBuilder();
      ApplyCredentials();
      BuildSoapEnvelope("RemoveRole", "directory/", envelope);
      AddEncodedParameter("roleName", roleName);
      CallWebService(this.UserGroupEndpoint.P());
    }
    public void RemoveUserFromSiteOrWeb(string userLoginName)
    {
      XmlBuilder envelope = new XmlBuilder();
      // With the scope field at 0 this sends RemoveUserFromSite, and otherwise RemoveUserFromWeb.
      string method = (scope == 0 ? "RemoveUserFromSite" : "RemoveUserFromWeb");
      ApplyCredentials();
      BuildSoapEnvelope(method, "directory/", envelope);
      AddEncodedParameter("userLoginName", userLoginName);
      CallWebService(this.UserGroupEndpoint.P());
    }
    public void RemoveUserFromGroup(string groupName, string userLoginName)
    {
      XmlBuilder envelope = new XmlBuilder();
      ApplyCredentials();
      BuildSoapEnvelope("RemoveUserFromGroup", "directory/", envelope);
      AddEncodedParameter("groupName", groupName);
      AddEncodedParameter("userLoginName", userLoginName);
      CallWebService(this.UserGroupEndpoint.P());
    }
    public void RemoveUserFromRole(string roleName, string userLoginName)
    {
      XmlBuilder envelope = new XmlBuilder();
      ApplyCredentials();
      BuildSoapEnvelope("RemoveUserFromRole", "directory/", envelope);
      AddEncodedParameter("roleName", roleName);
      AddEncodedParameter("userLoginName", userLoginName);
      CallWebService(this.UserGroupEndpoint.P());
    }
    /// <summary>
    /// Clears the groups before the request, so if the call throws, the previously loaded entries
    /// are already gone.
    /// </summary>
    public void LoadGroupCollection()
    {
      XmlBuilder envelope = new XmlBuilder();
      string method = (scope == 0 ? "GetGroupCollectionFromSite" : "GetGroupCollectionFromWeb");
      ApplyCredentials();
      groups.Clear();
      BuildSoapEnvelope(method, "directory/", envelope);
      CallWebServiceWithUrls(UserGroupEndpoint.P(), envelope.P() + "/" + method + "/Groups/*/");
    }
    public void LoadRolesAndPermissions()
    {
      XmlBuilder envelope = new XmlBuilder();
      ApplyCredentials();
      // Roles are cleared before the request, so a failed call leaves the list empty.
      roles.Clear();
      BuildSoapEnvelope("GetRolesAndPermissionsForSite", "directory/", envelope);
      CallWebServiceWithUrls(UserGroupEndpoint.P(), envelope.P() + "/GetRolesAndPermissionsForSite/Roles/*/");
    }
    /// <summary>
    /// Chooses the source of users by precedence. A non-empty UserGroup filter wins over UserRole,
    /// and if neither is set the scope picks Site or Web.
    /// </summary>
    public void LoadUserCollection()
    {
      XmlBuilder envelope = new XmlBuilder();
      string method = null;
      ApplyCredentials();
      users.Clear();
      // Setting both filters through HandleRequest still queries only the group, because the role
      // branch is reached only when the group filter is empty.
      if (userGroup.M() > 0) { method = "GetUserCollectionFromGroup"; AddEncodedParameter("groupName", userGroup.P()); }
      else if (userRole.M() > 0) { method = "GetUserCollectionFromRole"; AddEncodedParameter("roleName", userRole.P()); }
      else//Site
      {
        method = (scope == 0 ? "GetUserCollectionFromSite" : "GetUserCollectionFromWeb");
      }
      BuildSoapEnvelope(method, "directory/", envelope);
      CallWebServiceWithUrls(UserGroupEndpoint.P(), envelope.P() + "/" + method + "/Users/*/");
    }
    /// <summary>
    /// Sends UpdateGroupInfo for every listed group, whether or not it changed locally. The name
    /// read by x() is sent as oldGroupName, so it must still hold the name the service knows.
    /// </summary>
    public void UpdateGroups()
    {
      XmlBuilder envelope = new XmlBuilder();
      for (int index = 0; index < groups.K(); index++)
      {
        GroupInfo group = (GroupInfo)groups.T(index);
        ApplyCredentials();
        BuildSoapEnvelope("UpdateGroupInfo", "directory/", envelope);
        AddEncodedParameter("oldGroupName", group.x());
        // Renaming is optional. If y() is empty, for example x()="Editors" and y()="", then
        // groupName is also "Editors" and only the other fields are updated.
        AddEncodedParameter("groupName", group.y().Length == 0 ? group.x() : group.y());
        AddEncodedParameter("ownerIdentifier", group.M());
        AddEncodedParameter("ownerType", group.V() == 0 ? "User" : "Group");
        AddEncodedParameter("description", group.d());
        try { CallWebServiceWithUrls(UserGroupEndpoint.P(), "Envelope/Body"); }
        catch (DirectoryException ex) { XmlBuilder message = new XmlBuilder();message.F("Index: "); message.q(index);message.F(", Error: "); message.F(ex.Message); throw new DirectoryException(909, message.P()); }
      }
    }
    /// <summary>
    /// Sends UpdateRoleDefInfo for every listed role. The name read by n() identifies the existing
    /// role.
    /// </summary>
    public void UpdateRoles()
    {
      XmlBuilder envelope = new XmlBuilder();
      for (int index = 0; index < roles.K(); index++)
      {
        RoleDefInfo role = (RoleDefInfo)roles.T(index);
        ApplyCredentials();
        BuildSoapEnvelope("UpdateRoleDefInfo", "directory/", envelope);
        AddEncodedParameter("oldRoleName", role.n());
        // An empty G() keeps the role name unchanged, just as an empty y() does for groups.
        AddEncodedParameter("roleName", role.G().Length == 0 ? role.n() : role.G());
        AddEncodedParameter("description", role.w());
        XmlBuilder mask = new XmlBuilder();
        mask.T(role.P());
        AddEncodedParameter("permissionMask", mask.P());
        // Here CallWebService is used, unlike UpdateGroups, but errors are wrapped with the index
        // in the same way.
        try { CallWebService(this.UserGroupEndpoint.P()); }
        catch (DirectoryException ex) { XmlBuilder message = new XmlBuilder();message.F("Index: "); message.q(index);message.F(", Error: "); message.F(ex.Message); throw new DirectoryException(909, message.P()); }
      }
    }
    /// <summary>
    /// Users are identified by login name, and that name is sent unchanged, so this method cannot
    /// rename a login.
    /// </summary>
    public void UpdateUsers()
    {
      XmlBuilder envelope = new XmlBuilder();
      for (int index = 0; index < users.K(); index++)
      {
        UserInfo user = (UserInfo)users.T(index);
        ApplyCredentials();
        BuildSoapEnvelope("UpdateUserInfo", "directory/", envelope);
        AddEncodedParameter("userLoginName", user.F());
        AddEncodedParameter("userName", user.P());
        AddEncodedParameter("userEmail", user.K());
        AddEncodedParameter("userNotes", user.q());
        try { CallWebService(this.UserGroupEndpoint.P()); }
        catch (DirectoryException ex) { XmlBuilder message = new XmlBuilder();message.F("Index: "); message.q(index);message.F(", Error: "); message.F(ex.Message); throw new DirectoryException(909, message.P()); }
      }
    }
    /// <summary>
    /// Replaces the groups list with the groups of one user. The list is cleared first, so a failed
    /// call leaves it empty.
    /// </summary>
    public void LoadGroupsForUser(string userLoginName)
    {
      XmlBuilder envelope = new XmlBuilder();
      ApplyCredentials();
      groups.Clear();
      BuildSoapEnvelope("GetGroupCollectionFromUser", "directory/", envelope);
      AddEncodedParameter("userLoginName", userLoginName);
      CallWebServiceWithUrls(UserGroupEndpoint.P(), envelope.P() + "/GetGroupCollectionFromUser/Groups/*/");
    }
    /// <summary>
    /// Replaces the roles list with the roles of one user, clearing it before the request.
    /// </summary>
    public void LoadRolesForUser(string userLoginName)
    {
      XmlBuilder envelope = new XmlBuilder();
      ApplyCredentials();
      roles.Clear();
      BuildSoapEnvelope("GetRoleCollectionFromUser", "directory/", envelope);
      AddEncodedParameter("userLoginName", userLoginName);
      CallWebServiceWithUrls(UserGroupEndpoint.P(), envelope.P() + "/GetRoleCollectionFromUser/Roles/*/");
    }
    /// <summary>
    /// Replaces the roles list with the roles of one group, clearing it before the request.
    /// </summary>
    public void LoadRolesForGroup(string groupName)
    {
      XmlBuilder envelope = new XmlBuilder();
      ApplyCredentials();
      roles.Clear();
      BuildSoapEnvelope("GetRoleCollectionFromGroup", "directory/", envelope);
      AddEncodedParameter("groupName", groupName);
      CallWebServiceWithUrls(UserGroupEndpoint.P(), envelope.P() + "/GetRoleCollectionFromGroup/Roles/*/");
    }
    /// <summary>
    /// Handles the two filter properties here and passes every other property to the base class.
    /// </summary>
    protected internal override string HandleRequest(PropertyContext context)
    {
      string result;
      // Depending on context.j(), the filter is either returned or overwritten with context.u().
      // An overwrite returns an empty string, and the new value takes effect on the next
      // LoadUserCollection.
      if (context.V("UserGroup")) { if (context.j()) { result = userGroup.P(); } else { userGroup.w(context.u()); result = ""; } }
      else if (context.V("UserRole")) { if (context.j()) { result = userRole.P(); } else { userRole.w(context.u()); result = ""; } }
      else
      {
        result = base.HandleRequest(context);
      }
      return result;
    }
  }//class


  /// <summary>
  /// The changed flag starts true, and every setter except SetForced sets it directly. Nothing in
  /// this class clears it, so IsChanged stays true.
  /// </summary>
  internal class QueryOptions : ICloneable
  {
    private bool changed = true;
    private XmlBuilder name = new XmlBuilder();
    private XmlBuilder title = new XmlBuilder();
    private bool sortAscending = false;
    private int rowLimit = 0;
    private XmlBuilder filter = new XmlBuilder();
    private bool showHidden = false;
    private bool readOnly = false;
    private bool enabled = true;
    private bool allowAnonymous = false;
    private bool forced = false;
    private int startIndex = 0;

    private XmlBuilder notes = new XmlBuilder();
    private XmlBuilder description = new XmlBuilder();

    public QueryOptions() { }
    public bool IsChanged() { bool result = changed; return result; }
    public string GetName() { string result = name.P(); return result; }
    public string GetTitle() { string result = title.P(); return result; }
    public bool IsSortAscending() { bool result = sortAscending; return result; }
    public string GetFilter() { string result = filter.P(); return result; }
    public bool IsShowHidden() { bool result = showHidden; return result; }
    public string GetNotes() { string result = notes.P(); return result; }
    public bool IsReadOnly() { bool result = readOnly; return result; }
    public bool IsAllowAnonymous() { bool result = allowAnonymous; return result; }
    public int GetStartIndex() { int result = startIndex; return result; }
    public bool IsForced() { bool result = forced; return result; }
    public void SetName(string value)
    {
      // Name and title are held in builders, so Clone has to copy them explicitly to avoid sharing
      // them.
      changed = true;
      name.w(value);
    }
    public void SetTitle(string value)
    {
      changed = true;
      title.w(value);
    }
    public void SetRowLimit(int value)
    {
      changed = true; rowLimit = value;
    }
    public void SetFilter(string value)
    {
      changed = true; filter.w(value);
    }
    public void SetShowHidden(bool value)
    {
      changed = true; showHidden = value;
    }
    public void SetReadOnly(bool value)
    {
      changed = true; readOnly = value;
    }
    public void SetAllowAnonymous(bool value)
    {
      changed = true; allowAnonymous = value;
    }
    public void SetForced(bool value)
    {
      // The forced flag becomes true whatever value is passed. For example, SetForced(false)
      // leaves forced true and allowAnonymous false, and it marks the options changed through
      // SetAllowAnonymous.
      forced = true;
      SetAllowAnonymous(value);
    }
    public void SetEnabled(bool value)
    {
      changed = true; enabled = value;
    }
    public void SetStartIndex(int value)
    {
      changed = true;
      startIndex = value;
    }
    public void SetDescription(string value)
    {
      changed = true; description.w(value);
    }
    /// <summary>
    /// Возвращает копию объекта
    /// </summary>
    public object Clone()
    {
      // MemberwiseClone copies the bool and int fields but would share the builders. Each builder
      // is therefore replaced with a copy, so that later Set calls on the clone leave the
      // original's text untouched.
      QueryOptions result = (QueryOptions)MemberwiseClone();
      result.name = CopyBuilder(name);
      result.title = CopyBuilder(title);
      result.filter = CopyBuilder(filter);
      result.notes = CopyBuilder(notes);
      result.description = CopyBuilder(description);
      return result;
    }
    /// <summary>
    /// Creates a new builder filled from the source, so the two instances are never the same
    /// object.
    /// </summary>
    private static XmlBuilder CopyBuilder(XmlBuilder source)
    {
      XmlBuilder copy = new XmlBuilder();
      copy.w(source.P());
      return copy;
    }
  }


  /// <summary>
  /// Keeps names and values in two separate lists that are addressed by the same index. Clone uses
  /// MemberwiseClone only, so a clone shares both list instances with the original.
  /// </summary>
  internal sealed class ParallelNameTable : ICloneable
  {
    StringList names = new StringList();
    StringList values = new StringList();
    public string NameAt(int index)
    {
      string result;
      // Any index outside the range, including negative ones, returns an empty string instead of
      // throwing. For example, NameAt(-1) is "".
      if ((index > -1) && (index < names.x())) { result = names.H(index); }
      else { result = ""; }
      return result;
    }
    public string ValueAt(int index)
    {
      string result;
      // The value range is checked against the values list on its own, so a value index beyond the
      // list's end also yields "".
      if ((index > -1) && (index < values.x())) { result = values.H(index); }
      else { result = ""; }
      return result;
    }
    public int Count()
    {
      // The count is taken from the names list only, so it does not reflect the values list if the
      // two differ in length.
      int result = names.x();
      return result;
    }
    public void Reset()
    {
     // Both lists are reset together so that names and values stay aligned by index.
     names.M();
     values.M();
    }
    /// <summary>
    /// Возвращает копию объекта
    /// </summary>
    public object Clone() { object result = MemberwiseClone(); return result; }
  }//class
}//namesp
