/*
 * Drives group, role and user operations under "directory/", each named in its call to Y. Most
 * write methods walk the groups, roles or users collection and repeat u(), Y, the base.k
 * name/value pairs and p(W.J()) once per item, rethrowing iEi failures as code 909 with the item
 * index. Fetch methods clear a collection, run one operation, take the item count from base.t()
 * after u(path), then fill one new object per item from J(field) and report it to the owning iLS
 * through V, S or J. scope and the UserGroup/UserRole filters set through xc choose which
 * operation variant runs.
 */
using System;
using System.ComponentModel;
namespace draleRex
{
    internal sealed class iLi : iLR
    {
        /// <summary>
        /// 0 selects the ...FromSite and RemoveUserFromSite operations; any other value selects the
        /// ...FromWeb ones.
        /// </summary>
        private int scope;
        /// <summary>
        /// Write methods read these three collections and fetch methods clear and refill them; d, r
        /// and i hand out these same instances.
        /// </summary>
        private iPC groups = new iPC();
        private iPC roles = new iPC();
        private iPC users = new iPC();
        private inB buffer = new inB();
        /// <summary>
        /// Filled only through xc for the UserGroup property; when its q() is above 0 it overrides
        /// both roleFilter and scope in Y().
        /// </summary>
        private inB groupFilter = new inB();
        /// <summary>
        /// Consulted by Y() only when groupFilter does not apply.
        /// </summary>
        private inB roleFilter = new inB();

        /// <summary>
        /// Set when the owner passed to the constructor is an iLS; every callback below forwards to
        /// it and does nothing when it is null.
        /// </summary>
        internal iLS dko = null;

        public iLi(Object owner, Object context) : base(owner, context)
        {
            if (owner is iLS)
                dko = (iLS)owner;
            // An iEi thrown by Rh() is swallowed so the object is still constructed; other
            // exception types propagate.
            try
            {
                Rh();
            }
            catch (iEi)
            {
            }
        }

        public void u(int value)
        {
            scope = value;
        }

        public iPC d()
        {
            return groups;
        }

        public iPC r()
        {
            return roles;
        }

        public iPC i()
        {
            return users;
        }

        /// <summary>
        /// All three values are checked per group just before that group's own operation, so a bad
        /// entry at index 2 stops the loop after entries 0 and 1 have already gone through p, and
        /// nothing after it runs.
        /// </summary>
        public void w()
        {
            inB path = new inB();
            inB check = new inB();
            int index;

            for (index = 0; index < groups.k(); ++index)
            {
                iLU group = (iLU)groups.p(index);
                check.p(group.l());
                if (check.q() == 0)
                    throw new iEi(909, "The OwnerLogin provided is invalid.");

                check.p(group.i());
                if (check.q() == 0)
                    throw new iEi(909, "The DefaultLogin provided is invalid.");

                check.p(group.N());
                if (check.q() == 0)
                    throw new iEi(909, "The group name provided is invalid.");

                u();
                // Y receives the operation name, the "directory/" prefix and path; every method in
                // this class passes the same prefix.
                Y("AddGroup", "directory/", path);
                base.k("groupName", group.N());
                base.k("ownerIdentifier", group.l());
                // o() of 0 sends "User"; any other value sends "Group".
                base.k("ownerType", group.o() == 0 ? "User" : "Group");
                base.k("defaultUserLoginName", group.i());
                base.k("description", group.X());

                try
                {
                    p(W.J());
                }
                catch (iEi error)
                {
                    // The iEi is replaced, not wrapped: a failure on the third group, for example,
                    // becomes code 909 with the text "Index: 2, Error: " followed by the original
                    // message, and the original exception object is dropped.
                    inB message = new inB();
                    message.H("Index: ");
                    message.Y(index);
                    message.H(", Error: ");
                    message.H(error.Message);
                    throw new iEi(909, message.J());
                }
            }
            ((iKy)this).o();
        }

        /// <summary>
        /// Unlike w(), roles are not checked before their operations, so empty names or
        /// descriptions are passed on as they are.
        /// </summary>
        public void q()
        {
            inB path = new inB();
            int index;

            for (index = 0; index < roles.k(); ++index)
            {
                iLh role = (iLh)roles.p(index);
                u();
                Y("AddRoleDef", "directory/", path);
                base.k("roleName", role.p());
                base.k("description", role.b());
                inB mask = new inB();
                // The value from role.l() goes through a fresh inB, and the text J() gives back
                // becomes permissionMask.
                mask.i(role.l());
                base.k("permissionMask", mask.J());

                try
                {
                    p(W.J());
                }
                catch (iEi error)
                {
                    inB message = new inB();
                    message.H("Index: ");
                    message.Y(index);
                    message.H(", Error: ");
                    message.H(error.Message);
                    throw new iEi(909, message.J());
                }
            }
            ((iKy)this).o();
        }

        /// <summary>
        /// Builds a single XML document holding every user in the collection, so all of them are
        /// added in one request. Values are XML-escaped before they are appended to the markup.
        /// </summary>
        public void e(string groupName)
        {
            inB path = new inB();
            inB xml = new inB();
            xml.H("<Users xmlns=''>");
            int index;

            for (index = 0; index < this.users.k(); index++)
            {
                iLE user = (iLE)this.users.p(index);
                xml.H("<User Name='");
                xml.H(System.Security.SecurityElement.Escape(user.C()));
                xml.H("'  LoginName='");
                xml.H(System.Security.SecurityElement.Escape(user.m()));
                xml.H("'  Email='");
                xml.H(System.Security.SecurityElement.Escape(user.t()));
                xml.H("'  Notes='");
                xml.H(System.Security.SecurityElement.Escape(user.N()));
                xml.H("'/>");
            }
            xml.H("</Users>");
            // All users go in one operation, so an empty users collection still passes an empty
            // Users element, and a failure reaches the caller as the raw iEi without an item
            // index.
            u();
            Y("AddUserCollectionToGroup", "directory/", path);
            base.k("groupName", groupName);
            BP("usersInfoXml", xml.J());
            p(W.J());
        }

        /// <summary>
        /// Builds the same escaped Users markup as e(string) but targets a role through
        /// AddUserCollectionToRole; it likewise skips the index wrapping and the ((iKy)this).o()
        /// call.
        /// </summary>
        public void m(string roleName)
        {
            inB path = new inB();
            inB xml = new inB();
            xml.H("<Users xmlns=''>");
            int index;

            for (index = 0; index < this.users.k(); ++index)
            {
                iLE user = (iLE)this.users.p(index);
                xml.H("<User Name='");
                xml.H(System.Security.SecurityElement.Escape(user.C()));
                xml.H("'  LoginName='");
                xml.H(System.Security.SecurityElement.Escape(user.m()));
                xml.H("'  Email='");
                xml.H(System.Security.SecurityElement.Escape(user.t()));
                xml.H("'  Notes='");
                xml.H(System.Security.SecurityElement.Escape(user.N()));
                xml.H("'/>");
            }
            xml.H("</Users>");
            u();
            Y("AddUserCollectionToRole", "directory/", path);
            base.k("roleName", roleName);
            BP("usersInfoXml", xml.J());
            p(W.J());
        }

        /// <summary>
        /// Single-item removals run one operation with the given name and have no try/catch, so
        /// failures reach the caller unchanged.
        /// </summary>
        public void q(string groupName)
        {
            inB path = new inB();
            u();
            Y("RemoveGroup", "directory/", path);
            base.k("groupName", groupName);
            p(W.J());
        }

        public void N(string roleName)
        {
            inB path = new inB();
            u();
            Y("RemoveRole", "directory/", path);
            base.k("roleName", roleName);
            p(W.J());
        }

        public void S(string userLoginName)
        {
            inB path = new inB();
            // scope decides between the Site and the Web removal variant.
            string method = scope == 0 ? "RemoveUserFromSite" : "RemoveUserFromWeb";
            u();
            Y(method, "directory/", path);
            base.k("userLoginName", userLoginName);
            p(W.J());
        }

        public void H(string groupName, string userLoginName)
        {
            inB path = new inB();
            u();
            Y("RemoveUserFromGroup", "directory/", path);
            base.k("groupName", groupName);
            base.k("userLoginName", userLoginName);
            p(W.J());
        }

        public void k(string roleName, string userLoginName)
        {
            inB path = new inB();
            u();
            Y("RemoveUserFromRole", "directory/", path);
            base.k("roleName", roleName);
            base.k("userLoginName", userLoginName);
            p(W.J());
        }

        public void F()
        {
            inB path = new inB();
            inB xpath = new inB();
            string method = scope == 0 ? "GetGroupCollectionFromSite" : "GetGroupCollectionFromWeb";
            u();
            // Clearing first means that after a successful call groups holds only the entries read
            // by this call.
            groups.Clear();
            Y(method, "directory/", path);
            p(W.J());
            // xpath is rebuilt from the path given to Y on every use, so each item path starts
            // from the same prefix instead of growing.
            xpath.p(path.J());
            xpath.H("/");
            xpath.H(method);
            xpath.H("/Groups");
            u(xpath.J());
            // The count comes from base.t() after u() is pointed at the /Groups path, and it
            // bounds the loop below.
            int count = base.t();
            int index;

            for (index = 0; index < count; index++)
            {
                xpath.p(path.J());
                xpath.H("/");
                xpath.H(method);
                // Item positions start at 1: with a count of 3, indexes 0 to 2 read .../Groups/[1]
                // through .../Groups/[3].
                xpath.H("/Groups/[");
                xpath.Y(index + 1);
                xpath.H("]");
                u(xpath.J());
                iLU created = new iLU();
                groups.Add(created);
                // Fields are set on the object taken back through groups.t() after Add, and the
                // same J reads are repeated to feed the owner callback.
                iLU group = (iLU)groups.t();
                group.Y(J("ID"));
                group.t(J("Name"));
                group.g(J("Description"));
                // The last two callback arguments are empty strings for groups.
                V(J("Description"), J("ID"), J("Name"), "", "");
            }
            ((iKy)this).o();
        }

        public void t()
        {
            inB path = new inB();
            inB xpath = new inB();
            u();
            roles.Clear();
            Y("GetRolesAndPermissionsForSite", "directory/", path);
            p(W.J());
            xpath.p(path.J());
            // The count path here ends with a slash, unlike the one built in F().
            xpath.H("/GetRolesAndPermissionsForSite/Roles/");
            u(xpath.J());
            int count = base.t();
            int index;

            for (index = 0; index < count; ++index)
            {
                xpath.p(path.J());
                xpath.H("/GetRolesAndPermissionsForSite/Roles/[");
                xpath.Y(index + 1);
                xpath.H("]");
                u(xpath.J());
                iLh created = new iLh();
                roles.Add(created);
                iLh role = (iLh)roles.t();
                inB permissions = new inB();
                role.d(J("ID"));
                role.H(J("Name"));
                role.b(J("Description"));
                // Hidden is true only when J("True", J("Hidden")) returns 0; the same test sets
                // IsSiteAdmin and IsDomainGroup for users.
                role.X(J("True", J("Hidden")) == 0);
                role.t(J("Type"));
                permissions.p(J("BasePermissions"));
                // When permissions.k("FullMask") is true the mask is stored as -1L, a long with
                // every bit set, instead of the number from permissions.X().
                role.k(permissions.k("FullMask") ? -1L : permissions.X());
                S(role.b(), role.o(), role.i(), role.p(), role.l(), role.F());
            }
            ((iKy)this).o();
        }

        public void Y()
        {
            inB path = new inB();
            inB xpath = new inB();
            string method = null;
            u();
            users.Clear();
            // Choice order: groupFilter wins when its q() is above 0, then roleFilter, and scope
            // picks Site or Web only when neither applies. Example: groupFilter "Team" with
            // roleFilter "Readers" runs GetUserCollectionFromGroup with groupName "Team" and
            // ignores the role.
            if (groupFilter.q() > 0)
            {
                method = "GetUserCollectionFromGroup";
                // Here the filter parameter is passed after u() but before Y, while the other
                // methods pass parameters after Y.
                base.k("groupName", groupFilter.J());
            }
            else if (roleFilter.q() > 0)
            {
                method = "GetUserCollectionFromRole";
                base.k("roleName", roleFilter.J());
            }
            else
                method = scope == 0 ? "GetUserCollectionFromSite" : "GetUserCollectionFromWeb";
            Y(method, "directory/", path);
            p(W.J());
            xpath.p(path.J());
            xpath.H("/");
            xpath.H(method);
            xpath.H("/Users");
            u(xpath.J());
            int count = base.t();
            int index;

            for (index = 0; index < count; index++)
            {
                xpath.p(path.J());
                xpath.H("/");
                xpath.H(method);
                xpath.H("/Users/[");
                xpath.Y(index + 1);
                xpath.H("]");
                u(xpath.J());
                iLE created = new iLE();
                users.Add(created);
                iLE user = (iLE)users.t();
                user.C(J("ID"));
                user.J(J("Sid"));
                user.A(J("Name"));
                user.d(J("LoginName"));
                user.i(J("Email"));
                user.p(J("Notes"));
                user.e(J("True", J("IsSiteAdmin")) == 0);
                user.k(J("True", J("IsDomainGroup")) == 0);
                // J's parameters are email, id, isDomainGroup, isSiteAdmin, loginName, name, notes
                // and sid, and it hands them unchanged to dko.O.
                J(user.t(), user.H(), user.F(), user.o(), user.m(), user.C(), user.N(), user.A());
            }
            ((iKy)this).o();
        }

        public void k()
        {
            inB path = new inB();
            int index;

            for (index = 0; index < groups.k(); ++index)
            {
                iLU group = (iLU)groups.p(index);
                u();
                Y("UpdateGroupInfo", "directory/", path);
                // Each group is identified by its current name N() as oldGroupName.
                base.k("oldGroupName", group.N());
                // When ((iKy)this).H(group.m()) returns 0 the current name N() is sent again, so
                // groupName equals oldGroupName; otherwise m() is sent as the new name.
                base.k("groupName", ((iKy)this).H(group.m()) == 0 ? group.N() : group.m());
                base.k("ownerIdentifier", group.l());
                base.k("ownerType", group.o() == 0 ? "User" : "Group");
                base.k("description", group.X());

                try
                {
                    p(W.J());
                }
                catch (iEi error)
                {
                    inB message = new inB();
                    message.H("Index: ");
                    message.Y(index);
                    message.H(", Error: ");
                    message.H(error.Message);
                    throw new iEi(909, message.J());
                }
            }
            ((iKy)this).o();
        }

        public void V()
        {
            inB path = new inB();
            int index;

            for (index = 0; index < roles.k(); ++index)
            {
                iLh role = (iLh)roles.p(index);
                u();
                Y("UpdateRoleDefInfo", "directory/", path);
                base.k("oldRoleName", role.p());
                // Same rule for roles: if H(role.Y()) returns 0, roleName repeats role.p(),
                // otherwise role.Y() is used.
                base.k("roleName", ((iKy)this).H(role.Y()) == 0 ? role.p() : role.Y());
                base.k("description", role.b());
                inB mask = new inB();
                mask.i(role.l());
                base.k("permissionMask", mask.J());

                try
                {
                    p(W.J());
                }
                catch (iEi error)
                {
                    inB message = new inB();
                    message.H("Index: ");
                    message.Y(index);
                    message.H(", Error: ");
                    message.H(error.Message);
                    throw new iEi(909, message.J());
                }
            }
            ((iKy)this).o();
        }

        /// <summary>
        /// Users are matched by login m(); name, email and notes are sent for each user in the
        /// collection.
        /// </summary>
        public void N()
        {
            inB path = new inB();
            int index;

            for (index = 0; index < users.k(); ++index)
            {
                iLE user = (iLE)users.p(index);
                u();
                Y("UpdateUserInfo", "directory/", path);
                base.k("userLoginName", user.m());
                base.k("userName", user.C());
                base.k("userEmail", user.t());
                base.k("userNotes", user.N());

                try
                {
                    p(W.J());
                }
                catch (iEi error)
                {
                    inB message = new inB();
                    message.H("Index: ");
                    message.Y(index);
                    message.H(", Error: ");
                    message.H(error.Message);
                    throw new iEi(909, message.J());
                }
            }
            ((iKy)this).o();
        }

        /// <summary>
        /// Refills groups with the groups of one user; the count path ends with a slash, as in t().
        /// </summary>
        public void w(string userLoginName)
        {
            inB path = new inB();
            inB xpath = new inB();
            u();
            groups.Clear();
            Y("GetGroupCollectionFromUser", "directory/", path);
            base.k("userLoginName", userLoginName);
            p(W.J());
            xpath.p(path.J());
            xpath.H("/GetGroupCollectionFromUser/Groups/");
            u(xpath.J());
            int count = base.t();
            int index;

            for (index = 0; index < count; index++)
            {
                xpath.p(path.J());
                xpath.H("/GetGroupCollectionFromUser/Groups/[");
                xpath.Y(index + 1);
                xpath.H("]");
                u(xpath.J());
                iLU created = new iLU();
                groups.Add(created);
                iLU group = (iLU)groups.t();
                group.Y(J("ID"));
                group.t(J("Name"));
                group.g(J("Description"));
                V(J("Description"), J("ID"), J("Name"), "", "");
            }
            ((iKy)this).o();
        }

        /// <summary>
        /// Refills roles for one user, reading each role exactly as t() does, FullMask and Hidden
        /// rules included.
        /// </summary>
        public void Y(string userLoginName)
        {
            inB path = new inB();
            inB xpath = new inB();
            u();
            roles.Clear();
            Y("GetRoleCollectionFromUser", "directory/", path);
            base.k("userLoginName", userLoginName);
            p(W.J());
            xpath.p(path.J());
            xpath.H("/GetRoleCollectionFromUser/Roles/");
            u(xpath.J());
            int count = base.t();
            int index;

            for (index = 0; index < count; index++)
            {
                xpath.p(path.J());
                xpath.H("/GetRoleCollectionFromUser/Roles/[");
                xpath.Y(index + 1);
                xpath.H("]");
                u(xpath.J());
                iLh created = new iLh();
                roles.Add(created);
                iLh role = (iLh)roles.t();
                inB permissions = new inB();
                role.d(J("ID"));
                role.H(J("Name"));
                role.b(J("Description"));
                role.X(J("True", J("Hidden")) == 0);
                role.t(J("Type"));
                permissions.p(J("BasePermissions"));
                role.k(permissions.k("FullMask") ? -1L : permissions.X());
                S(role.b(), role.o(), role.i(), role.p(), role.l(), role.F());
            }
            ((iKy)this).o();
        }

        /// <summary>
        /// Same as Y(string) but for a group, sending groupName instead of userLoginName.
        /// </summary>
        public void i(string groupName)
        {
            inB path = new inB();
            inB xpath = new inB();
            u();
            roles.Clear();
            Y("GetRoleCollectionFromGroup", "directory/", path);
            base.k("groupName", groupName);
            p(W.J());
            xpath.p(path.J());
            xpath.H("/GetRoleCollectionFromGroup/Roles/");
            u(xpath.J());
            int count = base.t();
            int index;

            for (index = 0; index < count; index++)
            {
                xpath.p(path.J());
                xpath.H("/GetRoleCollectionFromGroup/Roles/[");
                xpath.Y(index + 1);
                xpath.H("]");
                u(xpath.J());
                iLh created = new iLh();
                roles.Add(created);
                iLh role = (iLh)roles.t();
                inB permissions = new inB();
                role.d(J("ID"));
                role.H(J("Name"));
                role.b(J("Description"));
                role.X(J("True", J("Hidden")) == 0);
                role.t(J("Type"));
                permissions.p(J("BasePermissions"));
                role.k(permissions.k("FullMask") ? -1L : permissions.X());
                S(role.b(), role.o(), role.i(), role.p(), role.l(), role.F());
            }
            ((iKy)this).o();
        }

        /// <summary>
        /// Without an iLS owner the values are dropped; the callbacks do not touch the collections.
        /// </summary>
        public void V(string description, string id, string name, string extraOne, string extraTwo)
        {
            if (dko != null)
                dko.WG(description, id, name, extraOne, extraTwo);
        }

        public void S(string description, bool hidden, string id, string name, long mask, string type)
        {
            if (dko != null)
                dko.c(description, hidden, id, name, mask, type);
        }

        public void J(string email, string id, bool isDomainGroup, bool isSiteAdmin, string loginName, string name, string notes, string sid)
        {
            if (dko != null)
                dko.O(email, id, isDomainGroup, isSiteAdmin, loginName, name, notes, sid);
        }

        /// <summary>
        /// Forwards code and text to the owner's IO and does nothing without an iLS owner.
        /// </summary>
        public override void yE(int code, string text)
        {
            if (dko != null)
                dko.IO(code, text);
        }

        protected internal override string xc(iEF property)
        {
            // The UserGroup and UserRole properties are handled here and never reach base.xc.
            if (property.C("UserGroup"))
            {
                // When property.Y() is true the stored filter is returned; otherwise property.i()
                // becomes the new filter and an empty string is returned.
                if (property.Y())
                    return groupFilter.J();
                else
                {
                    groupFilter.p(property.i());
                    return "";
                }
            }
            else if (property.C("UserRole"))
            {
                if (property.Y())
                    return roleFilter.J();
                else
                {
                    roleFilter.p(property.i());
                    return "";
                }
            }

            return base.xc(property);
        }
    }
}
