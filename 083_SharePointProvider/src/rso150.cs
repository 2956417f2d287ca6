/*
 * Wraps a set of directory web-service operations on groups, roles and users, along with an output
 * sink and a per-entry state record. DirectoryClient keeps three ItemLists. The Refresh and List
 * methods clear one list, send a request, fill the list from the response and report each row to
 * an optional IDirectoryListener. The Add and Update methods walk the current list and send one
 * request per entry. Most requests follow the same order: base.r, then B with the operation name,
 * "directory/" and a fresh XmlBuilder, then the named parameters, then l with ajj.S().
 * DirectorySyncOutput routes output to a SoapClientBase, and DirectoryEntryState holds entry
 * fields behind a modified flag.
 */
using System;
using System.Web;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Data.Odbc;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Configuration.Install;
using System.Xml.XPath;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Management;
using System.Security.Principal;

namespace SharePointProvider
{
	/// <summary>
	/// Output sink that hands all writing to the SoapClientBase given at construction instead of
	/// writing anything itself.
	/// </summary>
	internal sealed class DirectorySyncOutput : OutputSinkBase
	{
        private SoapClientBase target;

		/// <summary>
		/// The first base argument is always null here; output goes through target instead.
		/// </summary>
		public DirectorySyncOutput(SoapClientBase client, object context): base(null, context)
		{
            target = client;
			afm = true;
		}

		//***********************************************************************

		/**
		 *
		 * API methods to do logging
		 *
		 */
		public override void WriteText(string text)
		{
            // Forwards with no null check, unlike WriteSeparator and WriteFooter, so a null target
            // throws NullReferenceException here and in WriteBinary.
            target.WriteText(text);
			return;
		}
        
		public override void WriteBinary(byte[] data, string label, string format, string extra, bool[] flags)
        {
            target.WriteBinary(data, label, format, extra, flags);
			return;
		}
        
        public override void WriteSeparator(int mode)
		{
			// Nothing is written unless target exists and target.G() returns true.
			if (target != null && target.G())
			{
				string separator = "\r\n==============================================================\r\n";
				// The byte form is built on every call, even when the text branch is taken or no
				// branch runs.
				byte[] separatorBytes = TextEncoder.II(separator);

				// Mode 0 writes the separator as text when d() is positive, and mode 1 writes it
				// as bytes when I() is positive; any other mode writes nothing.
				if (mode == 0 && target.d() > 0)
				{
                    target.G(separator);
				}
				else if (mode == 1 && target.I() > 0)
				{
                    target.P(separatorBytes, separatorBytes.Length);
				}
			}
		}
        
        public override void WriteFooter(int mode)
		{
			if (target != null && target.G())
			{
				// Only 0 selects the text footer from dp(); every other mode value, not just 1,
				// writes the byte footer.
				if (mode == 0)
				{
                    target.G(dp());
				}
				else
				{
                    // lJ() is called twice, once for the data and once for its length.
                    target.P(lJ(), lJ().Length);
				}
			}
		}
    }

    /// <summary>
    /// Directory client holding local copies of groups, roles and users, which callers fill or read
    /// between calls to the Refresh, Add, Update and Remove methods.
    /// </summary>
    internal sealed class DirectoryClient : SoapClientBase
    {
        /// <summary>
        /// Only the value 0 is tested; 0 picks the Site form of an operation and any other value
        /// picks the Web form.
        /// </summary>
        private int mode;
        private ItemList groups = new ItemList();
        private ItemList roles = new ItemList();
        private ItemList users = new ItemList();
        private XmlBuilder scratch = new XmlBuilder();
        /// <summary>
        /// userGroup and userRole are filled only through ResolveName and decide which source
        /// RefreshUsers queries.
        /// </summary>
        private XmlBuilder userGroup = new XmlBuilder();
        private XmlBuilder userRole = new XmlBuilder();
        internal IDirectoryListener listener = null; //so we can log to IDirectoryListener

        public DirectoryClient(object owner, object context) : base(owner, context)
        {
            // The owner becomes the listener only if it implements IDirectoryListener; otherwise
            // every report and write method below does nothing.
            if (owner is IDirectoryListener)
            {
                listener = (IDirectoryListener)owner;
            }
           
            // A ServiceException from base.B() is caught and ignored, so construction completes
            // even when that call fails.
            try
            {
                base.B();
            }
            catch (ServiceException)
            {
            }
        }

        public void SetMode(int value) 
        {
            this.mode = value;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a later Refresh or List call clears and
        /// refills the same object a caller already holds.
        /// </summary>
        public ItemList GetGroups()
        {
            return groups;
        }

        public ItemList GetRoles()
        {
            return roles;
        }

        public ItemList GetUsers()
        {
            return users;
        }
        
        /// <summary>
        /// Sends one AddGroup request per entry in groups, in list order, after first checking
        /// three fields of that entry.
        /// </summary>
        public void AddGroups()
        {
            XmlBuilder oOwnerType = new XmlBuilder();
            XmlBuilder oGroupName = new XmlBuilder();

            for (int i = 0; i < this.groups.S(); i++)
            {
                ListRequestSettings oGroupInfo = (ListRequestSettings)this.groups.o(i);
                
                // Each of the three checks reloads the same builder and throws code 909 when P()
                // is 0; the description from GetListName is not checked.
                oGroupName.v(oGroupInfo.GetFolderPath());
                if (oGroupName.P() == 0)
                {
                    throw new ServiceException(909, "The OwnerLogin provided is invalid.");
                }
                
                oGroupName.v(oGroupInfo.GetSiteUrl());
                if (oGroupName.P() == 0)
                {
                    throw new ServiceException(909, "The DefaultLogin provided is invalid.");
                }

                oGroupName.v(oGroupInfo.GetViewName());
                if (oGroupName.P() == 0)
                {
                    throw new ServiceException(909, "The group name provided is invalid.");
                }

              
                // base.r() runs again for every entry, so each request is built anew.
                base.r();

                B("AddGroup", "directory/", oOwnerType);

                d("groupName", oGroupInfo.GetViewName());
                d("ownerIdentifier", oGroupInfo.GetFolderPath());
                // A GetCurrentRow() of 0 sends "User"; any other value sends "Group".
                d("ownerType", oGroupInfo.GetCurrentRow() == 0 ? "User" : "Group");
                d( "defaultUserLoginName", oGroupInfo.GetSiteUrl());
                d( "description", oGroupInfo.GetListName());

                // A failure is rethrown with the zero-based entry index. For example, if the third
                // entry fails, the message reads "Index: 2, Error: " followed by the original
                // text. Earlier entries have already been sent, and later ones are not tried.
                try
                {
                    this.l(ajj.S());
                }
                catch (ServiceException e)
                {
                    XmlBuilder oErrorMessage = new XmlBuilder();
                    oErrorMessage.B("Index: ");oErrorMessage.a(i);oErrorMessage.B(", Error: "); oErrorMessage.B(e.Message);
                    throw new ServiceException(909, oErrorMessage.S());
                }
            }
            // n() is reached only when every entry has been sent without an exception.
            n();
            return;
        }

        /// <summary>
        /// Sends one AddRoleDef request per entry in roles, with the same index-tagged error rewrap
        /// as AddGroups.
        /// </summary>
        public void AddRoles()
        {
            XmlBuilder oOwnerType = new XmlBuilder();

            for (int i = 0; i < this.roles.S(); i++)
            {
                SyncState oRoleInfo = (SyncState)this.roles.o(i);

                base.r();

                B("AddRoleDef", "directory/", oOwnerType);

                d("roleName", oRoleInfo.GetTitle());
                d("description", oRoleInfo.GetSummary());

                XmlBuilder oPermissionMask = new XmlBuilder();
                // The long from GetVersion is turned into the permissionMask text through a fresh
                // builder.
                oPermissionMask.o(oRoleInfo.GetVersion());
                d( "permissionMask", oPermissionMask.S());

                try
                {
                    this.l(ajj.S());
                }
                catch (ServiceException e)
                {
                    XmlBuilder oErrorMessage = new XmlBuilder();
                    oErrorMessage.B("Index: ");oErrorMessage.a(i);oErrorMessage.B(", Error: "); oErrorMessage.B(e.Message);
                    throw new ServiceException(909, oErrorMessage.S());
                }
            }
            n();
            return;
        }

        /// <summary>
        /// Sends all entries in users to the named group as a single AddUserCollectionToGroup
        /// request carrying an XML document.
        /// </summary>
        public void AddUsersToGroup(string groupName)
        {
            XmlBuilder oOwnerType = new XmlBuilder();
            XmlBuilder oUsersInfo = new XmlBuilder();

            // With an empty users list the document is just "<Users xmlns=''></Users>", and the
            // request is still sent.
            oUsersInfo.B("<Users xmlns=''>");

            for (int i = 0; i < this.users.S(); i++)
            {
                UserInfo oUserInfo = (UserInfo)this.users.o(i);

                // SecurityElement.Escape replaces XML special characters in each value, so quotes
                // or angle brackets in a name cannot break the single-quoted attributes.
                oUsersInfo.B("<User Name='");oUsersInfo.B(System.Security.SecurityElement.Escape(oUserInfo.h()));
                oUsersInfo.B("'  LoginName='"); oUsersInfo.B(System.Security.SecurityElement.Escape(oUserInfo.r()));
                oUsersInfo.B("'  Email='"); oUsersInfo.B(System.Security.SecurityElement.Escape(oUserInfo.K()));
                oUsersInfo.B("'  Notes='"); oUsersInfo.B(System.Security.SecurityElement.Escape(oUserInfo.Q()));
                oUsersInfo.B("'/>");
            }
            oUsersInfo.B("</Users>");

            //***********************************************************

            base.r();

            B("AddUserCollectionToGroup", "directory/", oOwnerType);

            d( "groupName", groupName);
            // Unlike the scalar parameters, the XML document is passed through h rather than d.
            h( "usersInfoXml", oUsersInfo.S());

            // There is no try block here, so a ServiceException from l reaches the caller
            // unchanged, without an index.
            this.l(ajj.S());
            return;
        }

        /// <summary>
        /// Same document build as AddUsersToGroup, but sent as AddUserCollectionToRole with a
        /// roleName parameter.
        /// </summary>
        public void AddUsersToRole(string roleName)
        {
            XmlBuilder oOwnerType = new XmlBuilder();
            XmlBuilder oUsersInfo = new XmlBuilder();

            oUsersInfo.B("<Users xmlns=''>");

            for (int i = 0; i < this.users.S(); i++)
            {
                UserInfo oUserInfo = (UserInfo)this.users.o(i);

                oUsersInfo.B("<User Name='");
                oUsersInfo.B(System.Security.SecurityElement.Escape(oUserInfo.h()));
                oUsersInfo.B("'  LoginName='");
                oUsersInfo.B(System.Security.SecurityElement.Escape(oUserInfo.r()));
                oUsersInfo.B("'  Email='");
                oUsersInfo.B(System.Security.SecurityElement.Escape(oUserInfo.K()));
                oUsersInfo.B("'  Notes='");
                oUsersInfo.B(System.Security.SecurityElement.Escape(oUserInfo.Q()));
                oUsersInfo.B("'/>");
            }
            oUsersInfo.B("</Users>");

            base.r();

            B("AddUserCollectionToRole", "directory/", oOwnerType);

            d("roleName", roleName);
            h("usersInfoXml", oUsersInfo.S());

            this.l(ajj.S());
            return;
        }

        /// <summary>
        /// Single request with only the group name; the groups list is not changed.
        /// </summary>
        public void RemoveGroup(string groupName)
        {
            XmlBuilder oOwnerType = new XmlBuilder();

            base.r();

            B("RemoveGroup", "directory/", oOwnerType);

            d("groupName", groupName);

            this.l(ajj.S());
            return;
        }

        public void RemoveRole(string roleName)
        {
            XmlBuilder oOwnerType = new XmlBuilder();

            base.r();

            B("RemoveRole", "directory/", oOwnerType);

            d("roleName", roleName);

            this.l(ajj.S());
            return;
        }

        public void RemoveUserFromSiteOrWeb(string userLoginName)
        {
            XmlBuilder oOwnerType = new XmlBuilder();

            // Mode 0 sends RemoveUserFromSite; any other mode sends RemoveUserFromWeb.
            String sMethod = (this.mode == 0 ? "RemoveUserFromSite" : "RemoveUserFromWeb");

            base.r();

            B(sMethod, "directory/", oOwnerType);

            d("userLoginName", userLoginName);

            this.l(ajj.S());
            return;
        }

        /// <summary>
        /// Takes both names as arguments; the local lists are not read or changed.
        /// </summary>
        public void RemoveUserFromGroup(string groupName, string userLoginName)
        {
            XmlBuilder oOwnerType = new XmlBuilder();

            base.r();

            B("RemoveUserFromGroup", "directory/", oOwnerType);
            
            d("groupName", groupName);
            d("userLoginName", userLoginName);

            this.l(ajj.S());
            return;
        }

        public void RemoveUserFromRole(string roleName, string userLoginName)
        {
            XmlBuilder oOwnerType = new XmlBuilder();

            base.r();

            B("RemoveUserFromRole", "directory/", oOwnerType);

            d("roleName", roleName);
            d("userLoginName", userLoginName);

            this.l(ajj.S());
            return;
        }

        /// <summary>
        /// Replaces the groups list with the response to GetGroupCollectionFromSite or
        /// GetGroupCollectionFromWeb, reporting each group to the listener.
        /// </summary>
        public void RefreshGroups()
        {
            XmlBuilder oOwnerType = new XmlBuilder();
            XmlBuilder oErrorMessage = new XmlBuilder();
            

            String sMethod = (this.mode == 0 ? "GetGroupCollectionFromSite" : "GetGroupCollectionFromWeb");

            base.r();
            // The list is cleared before the request, so if l throws, groups is left empty instead
            // of holding stale entries.
            this.groups.Clear();

            B(sMethod, "directory/", oOwnerType);

            this.l(ajj.S());
           
            // The path text is the text of oOwnerType, then "/", the operation name and "/Groups",
            // and it is passed to Q before E() supplies the count.
            oErrorMessage.v(oOwnerType.S());
            oErrorMessage.B("/");
            oErrorMessage.B(sMethod);
            oErrorMessage.B("/Groups");
            Q(oErrorMessage.S());

            int iNumGroups = E();

            for (int i = 0; i < iNumGroups; i++)
            {
                oErrorMessage.v(oOwnerType.S());
                oErrorMessage.B("/");
                oErrorMessage.B(sMethod);
                // Positions are one-based, so for i = 0 the text ends in "/Groups/[1]".
                oErrorMessage.B("/Groups/[");
                oErrorMessage.a(i + 1);
                oErrorMessage.B("]");

                Q(oErrorMessage.S());

                ListRequestSettings oGroupInfo = new ListRequestSettings();
                this.groups.Add(oGroupInfo);

                // The entry just added is fetched back through x and filled in place.
                oGroupInfo = (ListRequestSettings)this.groups.x();

                oGroupInfo.SetFilter(this.kB("ID"));
                oGroupInfo.SetViewName(this.kB("Name"));
                oGroupInfo.SetListName(this.kB("Description"));

                // Description, ID and Name are read again for the listener, and empty strings are
                // passed for the last two arguments.
                EmitGroupRow(this.kB("Description"), 
                    this.kB("ID"), 
                    this.kB("Name"), 
                    "","");
            }

            n();
            return;
        }

        /// <summary>
        /// Replaces the roles list with the response to GetRolesAndPermissionsForSite; there is no
        /// Web form, so mode is not used.
        /// </summary>
        public void RefreshRoles()
        {
            XmlBuilder oOwnerType = new XmlBuilder();
            XmlBuilder oErrorMessage = new XmlBuilder();
            
            String sMethodName = "GetRolesAndPermissionsForSite";
            
            base.r();
            this.roles.Clear();

            B(sMethodName, "directory/", oOwnerType);
          
            this.l(ajj.S());
           
            oErrorMessage.v(oOwnerType.S());
            oErrorMessage.B("/GetRolesAndPermissionsForSite/Roles/");
            Q(oErrorMessage.S());

            int iNumRoles = E();

            for (int i = 0; i < iNumRoles; i++)
            {
                oErrorMessage.v(oOwnerType.S());
                oErrorMessage.B("/GetRolesAndPermissionsForSite/Roles/[");
                oErrorMessage.a(i + 1);
                oErrorMessage.B("]");

                Q(oErrorMessage.S());

                SyncState oRoleInfo = new SyncState();
                this.roles.Add(oRoleInfo);

                oRoleInfo = (SyncState)this.roles.x();

                oRoleInfo.SetDetail(this.kB("ID"));
                oRoleInfo.SetTitle(this.kB("Name"));
                oRoleInfo.SetSummary(this.kB("Description"));
                // The hidden flag is true when l returns 0 for "True" and the Hidden value.
                oRoleInfo.SetFinal(this.l("True", this.kB("Hidden")) == 0);
                oRoleInfo.SetContent(this.kB("Type"));
                // When k returns 0 for "FullMask" and the BasePermissions text, the mask is stored
                // as -1, which as a long has all 64 bits set. Otherwise it is the value d returns
                // for that text.
                oRoleInfo.SetVersion((long)(k("FullMask", this.kB("BasePermissions")) == 0 ? -1 : ((TextComparer)this).d(this.kB("BasePermissions"))));

                AddRoleRow( oRoleInfo.GetSummary(), oRoleInfo.IsFinal(), oRoleInfo.GetDetail(), oRoleInfo.GetTitle(), oRoleInfo.GetVersion(), oRoleInfo.GetContent());                
            }

            n();
            return;
        }

        /// <summary>
        /// Replaces the users list. The source is chosen in a fixed order: a non-empty userGroup
        /// wins, then a non-empty userRole, and otherwise the site or web depending on mode.
        /// </summary>
        public void RefreshUsers()
        {
            XmlBuilder oErrorMessage = new XmlBuilder();
            XmlBuilder oOwnerType = new XmlBuilder();

            String sMethodName = null;

            base.r();
            this.users.Clear();

            if (this.userGroup.P() > 0)
            {
                sMethodName = ("GetUserCollectionFromGroup");
                // The group or role name parameter is added before B here, while in the other
                // requests parameters follow B.
                d("groupName", this.userGroup.S());
            }
            else if (this.userRole.P() > 0)
            {
                sMethodName = ("GetUserCollectionFromRole");
                d("roleName", this.userRole.S());
            }
            else
            {
                sMethodName = (this.mode == 0 ? "GetUserCollectionFromSite" : "GetUserCollectionFromWeb");
            }
            
            B(sMethodName, "directory/", oOwnerType);
            
            this.l(ajj.S());
           
            oErrorMessage.v(oOwnerType.S());
            oErrorMessage.B("/");
            oErrorMessage.B(sMethodName);
            oErrorMessage.B("/Users");
            Q(oErrorMessage.S());

            int iNumUsers = E();

            for (int i = 0; i < iNumUsers; i++)
            {
                oErrorMessage.v(oOwnerType.S());
                oErrorMessage.B("/");
                oErrorMessage.B(sMethodName);
                oErrorMessage.B("/Users/[");
                oErrorMessage.a(i + 1);
                oErrorMessage.B("]");

                Q(oErrorMessage.S());

                UserInfo oUserInfo = new UserInfo();
                this.users.Add(oUserInfo);

                oUserInfo = (UserInfo)this.users.x();

                oUserInfo.m(this.kB("ID"));
                oUserInfo.E(this.kB("Sid"));
                oUserInfo.d(this.kB("Name"));
                oUserInfo.x(this.kB("LoginName"));
                oUserInfo.U(this.kB("Email"));
                oUserInfo.h(this.kB("Notes"));
                // Both flags are true only when l returns 0 for "True" and the attribute text.
                oUserInfo.j(this.l("True", this.kB("IsSiteAdmin")) == 0);
                oUserInfo.G(this.l("True", this.kB("IsDomainGroup")) == 0);

                // The getter results are passed in the order of AddUserRow's parameters: email,
                // id, isDomainGroup, isSiteAdmin, loginName, name, notes, sid.
                AddUserRow( oUserInfo.K(), oUserInfo.v(), oUserInfo.G(), oUserInfo.m(), oUserInfo.r(), oUserInfo.h(), oUserInfo.Q(), oUserInfo.P());
            }

            n();
            return;
        }

        /// <summary>
        /// Sends one UpdateGroupInfo request per entry in groups, with the same index-tagged error
        /// rewrap as AddGroups.
        /// </summary>
        public void UpdateGroups()
        {
            XmlBuilder oOwnerType = new XmlBuilder();

            for (int i = 0; i < this.groups.S(); i++)
            {
                ListRequestSettings oGroupInfo = (ListRequestSettings)this.groups.o(i);

                base.r();

                B("UpdateGroupInfo", "directory/", oOwnerType);

                d( "oldGroupName", oGroupInfo.GetViewName());
                // The old name is always GetViewName. The new name is GetUserName, unless h
                // returns 0 for it, in which case the old name is sent again.
                d( "groupName", ((TextComparer)this).h(oGroupInfo.GetUserName()) == 0 ? oGroupInfo.GetViewName() : oGroupInfo.GetUserName());
                d( "ownerIdentifier", oGroupInfo.GetFolderPath());
                d( "ownerType", oGroupInfo.GetCurrentRow() == 0 ? "User" : "Group");
                d( "description", oGroupInfo.GetListName());

                try
                {
                    this.l(ajj.S());
                }
                catch (ServiceException e)
                {
                    XmlBuilder oErrorMessage = new XmlBuilder();
                    oErrorMessage.B("Index: ");oErrorMessage.a(i);oErrorMessage.B(", Error: "); oErrorMessage.B(e.Message);
                    throw new ServiceException(909, oErrorMessage.S());
                }
            }
            n();
            return;
        }

        /// <summary>
        /// Sends one UpdateRoleDefInfo per entry in roles. GetTitle is the old name, and GetAuthor
        /// is the new one unless h returns 0 for it.
        /// </summary>
        public void UpdateRoles()
        {
            XmlBuilder oOwnerType = new XmlBuilder();

            for (int i = 0; i < this.roles.S(); i++)
            {
                SyncState oRoleInfo = (SyncState)this.roles.o(i);

                base.r();

                B("UpdateRoleDefInfo", "directory/", oOwnerType);

                d( "oldRoleName", oRoleInfo.GetTitle());
                d( "roleName", ((TextComparer)this).h(oRoleInfo.GetAuthor()) == 0 ? oRoleInfo.GetTitle() : oRoleInfo.GetAuthor());
                d( "description", oRoleInfo.GetSummary());

                XmlBuilder oPermissionMask = new XmlBuilder();
                oPermissionMask.o(oRoleInfo.GetVersion());
                d( "permissionMask", oPermissionMask.S());

                try
                {
                    this.l(ajj.S());
                }
                catch (ServiceException e)
                {
                    XmlBuilder oErrorMessage = new XmlBuilder();
                    oErrorMessage.B("Index: ");oErrorMessage.a(i);oErrorMessage.B(", Error: "); oErrorMessage.B(e.Message);
                    throw new ServiceException(909, oErrorMessage.S());
                }
            }
            n();
            return;
        }

        /// <summary>
        /// Sends one UpdateUserInfo per entry in users, with the login name as the key and the
        /// name, email and notes as the new values.
        /// </summary>
        public void UpdateUsers()
        {
            XmlBuilder oOwnerType = new XmlBuilder();

            for (int i = 0; i < this.users.S(); i++)
            {
                UserInfo oUserInfo = (UserInfo)this.users.o(i);

                base.r();

                B("UpdateUserInfo", "directory/", oOwnerType);

                d( "userLoginName", oUserInfo.r());
                d( "userName", oUserInfo.h());
                d( "userEmail", oUserInfo.K());
                d( "userNotes", oUserInfo.Q());

                try
                {
                    this.l(ajj.S());
                }
                catch (ServiceException e)
                {
                    XmlBuilder oErrorMessage = new XmlBuilder();
                    oErrorMessage.B("Index: ");oErrorMessage.a(i);oErrorMessage.B(", Error: "); oErrorMessage.B(e.Message);
                    throw new ServiceException(909, oErrorMessage.S());
                }
            }
            n();
            return;
        }

        /// <summary>
        /// Replaces the groups list with only the groups returned for one login name, reporting
        /// each to the listener; a later AddGroups or UpdateGroups then works on these entries.
        /// </summary>
        public void ListGroupsForUser(string userLoginName)
        {
            XmlBuilder oOwnerType = new XmlBuilder();
            XmlBuilder oErrorMessage = new XmlBuilder();

            base.r();
            this.groups.Clear();

            B("GetGroupCollectionFromUser", "directory/", oOwnerType);

            d( "userLoginName", userLoginName);

            this.l(ajj.S());

            oErrorMessage.v(oOwnerType.S());
            // This path ends with "/Groups/", and each row path appends "[n]" with a one-based n,
            // as in RefreshGroups.
            oErrorMessage.B("/GetGroupCollectionFromUser/Groups/");
            Q(oErrorMessage.S());

            int iNumGroups = E();

            for (int i = 0; i < iNumGroups; i++)
            {
                oErrorMessage.v(oOwnerType.S());
                oErrorMessage.B("/GetGroupCollectionFromUser/Groups/[");
                oErrorMessage.a(i + 1);
                oErrorMessage.B("]");

                Q(oErrorMessage.S());


                ListRequestSettings oGroupInfo = new ListRequestSettings();
                this.groups.Add(oGroupInfo);

                oGroupInfo = (ListRequestSettings)this.groups.x();

                oGroupInfo.SetFilter(this.kB("ID"));
                oGroupInfo.SetViewName(this.kB("Name"));
                oGroupInfo.SetListName(this.kB("Description"));

                EmitGroupRow(this.kB("Description"), 
                    this.kB("ID"), 
                    this.kB("Name"), 
                    "","");
            }
            n();
            return;
        }

        /// <summary>
        /// Replaces the roles list with the roles returned for one login name, parsed the same way
        /// as in RefreshRoles, including the -1 FullMask case.
        /// </summary>
        public void ListRolesForUser(string userLoginName)
        {
            XmlBuilder oOwnerType = new XmlBuilder();
            XmlBuilder oErrorMessage = new XmlBuilder();

            base.r();
            this.roles.Clear();

            B("GetRoleCollectionFromUser", "directory/", oOwnerType);
            
            d( "userLoginName", userLoginName);

            this.l(ajj.S());

            oErrorMessage.v(oOwnerType.S());
            oErrorMessage.B("/GetRoleCollectionFromUser/Roles/");
            Q(oErrorMessage.S());

            int iNumRoles = E();

            for (int i = 0; i < iNumRoles; i++)
            {
                oErrorMessage.v(oOwnerType.S());
                oErrorMessage.B("/GetRoleCollectionFromUser/Roles/[");
                oErrorMessage.a(i + 1);
                oErrorMessage.B("]");

                Q(oErrorMessage.S());


                SyncState oRoleInfo = new SyncState();
                this.roles.Add(oRoleInfo);

                oRoleInfo = (SyncState)this.roles.x();

                oRoleInfo.SetDetail(this.kB("ID"));
                oRoleInfo.SetTitle(this.kB("Name"));
                oRoleInfo.SetSummary(this.kB("Description"));
                oRoleInfo.SetFinal(this.l("True", this.kB("Hidden")) == 0);
                oRoleInfo.SetContent(this.kB("Type"));
                oRoleInfo.SetVersion((long)(k("FullMask", this.kB("BasePermissions")) == 0 ? -1 : ((TextComparer)this).d(this.kB("BasePermissions"))));


                AddRoleRow(oRoleInfo.GetSummary(), oRoleInfo.IsFinal(), oRoleInfo.GetDetail(), oRoleInfo.GetTitle(), oRoleInfo.GetVersion(), oRoleInfo.GetContent());
            }
            n();
            return;
        }

        /// <summary>
        /// The listener methods below all do nothing when no listener was found in the constructor.
        /// </summary>
        public void EmitGroupRow(String description, String id, String name, String detail, String extra)
        {
            if (this.listener != null)
            {
                this.listener.V(description, id, name, detail, extra);
            }
        }

        public void AddRoleRow(String description, bool hidden, String id, String name, long permissionMask, String type)
        {
            if (this.listener != null)
            {
                this.listener.f(description, hidden, id, name, permissionMask, type);
            }
        }

        public void AddUserRow(String email, String id, bool isDomainGroup, bool isSiteAdmin, String loginName, String name, String notes, String sid)
        {
            if (this.listener != null)
            {
                this.listener.J(email, id, isDomainGroup, isSiteAdmin, loginName, name, notes, sid);
            }
        }

        /// <summary>
        /// Overrides the base report hook so that messages reach the listener; without a listener
        /// they are dropped.
        /// </summary>
        public override void ReportMessage(int code, string message)
        {
            if (this.listener != null)
            {
                this.listener.C(code, message); 
            }
        }

        public override void WriteBinary(byte[] data, string label, string format, string extra, bool[] flags)
        {
            if (this.listener != null)
            {
                this.listener.s(data, label, format, extra, flags);
            }
        }

        public override void WriteText(string text)
        {
            if (this.listener != null)
            {
                this.listener.Oq(text);
            }
        }

        /// <summary>
        /// Intercepts the "UserGroup" and "UserRole" names. When parameters.S() is true, it returns
        /// the stored text. Otherwise it stores parameters.c() and returns an empty string. Every
        /// other name is handled by the base class.
        /// </summary>
        protected internal override string ResolveName(QueryParameters parameters)
        {
            string result;
            if (parameters.P("UserGroup"))
            {
                if (parameters.S())
                {
                    result = this.userGroup.S();
                }
                else
                {
                    // The stored value persists across calls and makes RefreshUsers query that
                    // group, and it takes precedence over any stored role.
                    this.userGroup.v(parameters.c());
                    result = "";
                }
            }
            else if (parameters.P("UserRole"))
            {
                if (parameters.S())
                {
                    result = this.userRole.S();
                }
                else
                {
                    this.userRole.v(parameters.c());
                    result = "";
                }
            }
            else
            {
                result = base.ResolveName(parameters);
            }
            return result;
        }
    }

	/// <summary>
	/// Record of one directory entry's fields with a modified flag. Each setter except SetEmail
	/// marks the record modified.
	/// </summary>
	internal sealed class DirectoryEntryState : System.ICloneable
	{
        private bool modified;
        private bool active;
		private XmlBuilder name = new XmlBuilder();
		private XmlBuilder loginName = new XmlBuilder();
		private XmlBuilder description = new XmlBuilder();
		private XmlBuilder owner = new XmlBuilder();
		private XmlBuilder extraText = new XmlBuilder();
		private XmlBuilder email = new XmlBuilder();
        private bool locked, deleted, visible, ownerOnly, ownerOnlyExplicit;
		private int permissionMask, sortOrder;
        
        private XmlBuilder spareText = new XmlBuilder();
        
		public DirectoryEntryState()
		{
            // A new record starts as modified and visible, with every other flag false and both
            // numbers 0.
            this.modified = true;
			this.active = false;
            this.permissionMask = 0;
			this.locked = false;
			this.deleted = false;
			this.visible = true;
			this.ownerOnly = false;
            this.sortOrder = 0;
            this.ownerOnlyExplicit = false;
		}

		public string GetName()
		{
			string value = this.name.S();
			return value;
		}

		public string GetLoginName()
		{
			string value = this.loginName.S();
			return value;
		}

		public string GetDescription()
		{
			string value = this.description.S();
			return value;
		}

		public bool IsActive()
		{
			bool value = this.active;
			return value;
		}

		public string GetOwner()
		{
			string value = this.owner.S();
			return value;
		}

		public bool IsLocked()
		{
			bool value = this.locked;
			return value;
		}

		public string GetEmail()
		{
			string value = this.email.S();
			return value;
		}

		public bool IsDeleted()
		{
            bool value = this.deleted;
			return value;
		}

		public bool IsVisible()
		{
            bool value = this.visible;
			return value;
		}

		public bool IsOwnerOnly()
		{
            bool value = this.ownerOnly;
			return value;
		}

		public void SetName(string value)
		{
            this.modified = true;
            this.name.v(value);
			return;
		}

		public void SetLoginName(string value)
		{
            this.modified = true;
            this.loginName.v(value);
			return;
		}

		public void SetDescription(string value)
		{
            this.modified = true;
            this.description.v(value);
			return;
		}

		public void SetActive(bool value)
		{
            this.modified = true;
            this.active = value;
			return;
		}

		public void SetPermissionMask(int value)
		{
            this.modified = true;
            this.permissionMask = value;
			return;
		}

		public void SetOwner(string value)
		{
            this.modified = true;
            this.owner.v(value);
			return;
		}

		public void SetLocked(bool value)
		{
            this.modified = true;
            this.locked = value;
			return;
		}

		public void SetEmail(string value)
		{
            this.modified = this.GetLength(value) == 0;
            this.email.v(value);
			return;
		}

		public void SetDeleted(bool value)
		{
            this.modified = true;
            this.deleted = value;
			return;
		}

		public void SetOwnerOnly(bool value)
		{
            this.modified = true;
            this.ownerOnly = value;
			return;
		}

		/// <summary>
		/// ownerOnlyExplicit is set to true whatever the value, and SetOwnerOnly then also marks
		/// the record modified.
		/// </summary>
		public void SetOwnerOnlyExplicit(bool value)
		{
            this.ownerOnlyExplicit = true;
            this.SetOwnerOnly(value);
			return;
		}

		public void SetVisible(bool value)
		{
            this.modified = true;
            this.visible = value;
			return;
		}

		public void SetSortOrder(int value)
		{
            this.modified = true;
            this.sortOrder = value;
			return;
		}

		/// <summary>
		/// Throws NullReferenceException for a null value, since it reads Length directly.
		/// </summary>
		public int GetLength(string value)
		{
			int length = value.Length;
			return length;
		}
		/// <summary>
		/// MemberwiseClone copies the bool and int fields, but every XmlBuilder field is a
		/// reference shared by the original and the copy.
		/// </summary>
		public object Clone()
		{
			object copy = this.MemberwiseClone();
			return copy;
		}
	}
}
