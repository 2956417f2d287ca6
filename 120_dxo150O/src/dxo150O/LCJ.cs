/*
 * Implements an rsb:restrict element: it decides whether the current request may go on and, if so,
 * runs the element's children, otherwise a registered fallback handler. The constructor parses the
 * user, role, authtoken and visibility attributes. E evaluates the attribute expressions on each
 * call into comma-separated allow lists. It checks them against the session user, the session
 * roles and a token found in several places. If these lists grant nothing, E raises authorize and,
 * if needed, authenticate events through a.X, and accepts the first result whose allowed attribute
 * is "true". The info and data of the latest result are kept for V and w.
 */
using EvdeFen.ADO;
using EvdeFen.ADO.action;
using EvdeFen.ADO.config;
using EvdeFen.ADO.config.providerconfig;
using EvdeFen.ADO.data;
using EvdeFen.ADO.forms;
using EvdeFen.ADO.formview;
using EvdeFen.ADO.integration;
using EvdeFen.ADO.properties;
using EvdeFen.ADO.version;
using System;
using System.Net;
using System.Windows.Forms;
namespace dxo150O
{
    using dxo15620;
    internal sealed class LCJ : Lxs, LVV
    {
        private Lkm node;
        private Lxs fallback;
        public bool O = true;
        /// <summary>
        /// 1 when the element has children, which Hl then guards. 0 means the element stands alone
        /// and must sit directly under the script root; for it, Hl does nothing.
        /// </summary>
        public int h = 0;
        private LfN roleExpr = null;
        private LfN userExpr = null;
        private LfN tokenExpr = null;
        /// <summary>
        /// The allow lists are rebuilt from their expressions on each E call. A list whose
        /// attribute was absent stays empty and grants nothing.
        /// </summary>
        private LGY allowedUsers = new LGY();
        private LGY allowedRoles = new LGY();
        private LGY allowedTokens = new LGY();
        /// <summary>
        /// Info and data from the latest authorize or authenticate result, returned by V and w.
        /// </summary>
        private string resultInfo = "";
        private string resultData = "";
        public LCJ(Lkm a)
        {
            this.node = a;
            this.fallback = null;
            LGY children = this.node.Y();
            LGU attributes;
            Lkk attribute;
            string name;
            string value;
            bool skip = children == null || !(children.R() > 0);
            if (!skip)
            {
                this.h = 1;
            }
            skip = !(this.h == 0);
            if (!skip)
            {
                // A restrict element without children is accepted only when its parent's handler
                // is an LVC, the script root.
                LOq.R(a.w());
                skip = a.w().u is LVC;
                if (!skip)
                {
                    throw new LVE("rsb:restrict", "rsb:restrict can only appear at the top of the script.", a);
                }
            }
            attributes = a.cbb.b();
            while (attributes.He())
            {
                attribute = (Lkk)attributes.HX();
                name = attribute.O();
                value = attribute.g();
                // user is matched as a case-insensitive prefix, so users also sets userExpr. The
                // other attribute names are compared with LNG.b.
                skip = !name.ToLower().StartsWith("user");
                if (!skip)
                {
                    this.userExpr = new LfN(value, this.node);
                }
                else
                {
                    skip = !LNG.b(name, "role");
                    if (!skip)
                    {
                        this.roleExpr = new LfN(value, this.node);
                    }
                    else
                    {
                        skip = !LNG.b(name, "authtoken");
                        if (!skip)
                        {
                            this.tokenExpr = new LfN(value, this.node);
                        }
                        else
                        {
                            skip = !LNG.b(name, "visibility");
                            if (!skip)
                            {
                                // Any visibility value other than local leaves O true.
                                this.O = !LNG.b(value, "local");
                            }
                            else
                            {
                                // An unknown attribute makes script parsing fail instead of being
                                // ignored.
                                throw new LVE("rsb:restrict", "Unknown attribute " + name + ".", a);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the guarded children when E grants access, otherwise the fallback set by He, if
        /// there is one.
        /// </summary>
        public void Hl(LOW a)
        {
            LGY children;
            LGU enumerator;
            Lkm child;
            Lxs handler;
            bool skip = !(this.h == 1);
            if (!skip)
            {
                skip = !this.E(a);
                if (!skip)
                {
                    children = this.node.Y();
                    enumerator = children.b();
                    while (enumerator.He())
                    {
                        child = (Lkm)enumerator.HX();
                        handler = (Lxs)child.u;
                        skip = handler == null;
                        if (!skip)
                        {
                            handler.Hl(a);
                        }
                    }
                }
                else
                {
                    skip = this.fallback == null;
                    if (!skip)
                    {
                        this.fallback.Hl(a);
                    }
                }
            }
        }
        /// <summary>
        /// Checks in stages and stops at the first one that grants access: user list, role list,
        /// token list, an authorize event, then Basic or token authentication followed by a second
        /// authorize. Without a session, user stays null, so the user and role stages are skipped
        /// and no Basic header is read.
        /// </summary>
        public bool E(LOW a)
        {
            bool authorized = false;
            LfA session;
            string user;
            string token;
            int index;
            string allowedUser;
            string allowedRole;
            string allowedToken;
            string resource;
            string root;
            LVs authorizeItem;
            LGY results;
            LOJ result;
            string allowed;
            string password;
            string userName;
            string scheme;
            LVs headers;
            string header;
            string[] parts;
            string credentials;
            int colon;
            LVs authenticateItem;
            LVs response;
            // Each expression is evaluated against a and split on commas; for example "alice,bob"
            // gives two entries.
            bool skip = this.userExpr == null;
            if (!skip)
            {
                this.allowedUsers = LDC.Z(this.userExpr.d(a), ",");
            }
            skip = this.roleExpr == null;
            if (!skip)
            {
                this.allowedRoles = LDC.Z(this.roleExpr.d(a), ",");
            }
            skip = this.tokenExpr == null;
            if (!skip)
            {
                this.allowedTokens = LDC.Z(this.tokenExpr.d(a), ",");
            }
            session = LBO.N();
            user = null;
            token = null;
            skip = session == null;
            if (!skip)
            {
                user = session.E();
                // The token is taken from the first source that yields one: request value LDO.I,
                // then the request's H lookup of "@" plus LDO.B, then an @ segment of the path,
                // then a.I.bfc.
                token = session.f().w(LDO.I);
                skip = !(token == null);
                if (!skip)
                {
                    token = session.f().H("@" + LDO.B);
                }
                skip = !(token == null);
                if (!skip)
                {
                    token = this.ExtractToken(session.f());
                }
            }
            skip = !(token == null);
            if (!skip)
            {
                token = a.I.bfc;
            }
            skip = this.allowedUsers == null || user == null;
            if (!skip)
            {
                for (index = 0; index < this.allowedUsers.R(); index++)
                {
                    allowedUser = (string)this.allowedUsers.c(index);
                    skip = !LNG.b(user, allowedUser);
                    if (!skip)
                    {
                        authorized = true;
                        break;
                    }
                }
            }
            skip = this.allowedRoles == null || authorized || user == null;
            if (!skip)
            {
                for (index = 0; index < this.allowedRoles.R(); index++)
                {
                    allowedRole = (string)this.allowedRoles.c(index);
                    // Roles are checked through session.H. session is non-null here, because user
                    // is only ever set from it.
                    skip = !session.H(allowedRole);
                    if (!skip)
                    {
                        authorized = true;
                        break;
                    }
                }
            }
            skip = this.allowedTokens == null || authorized || token == null;
            if (!skip)
            {
                for (index = 0; index < this.allowedTokens.R(); index++)
                {
                    allowedToken = (string)this.allowedTokens.c(index);
                    // Tokens must match exactly under string Equals.
                    skip = !token.Equals(allowedToken);
                    if (!skip)
                    {
                        authorized = true;
                        break;
                    }
                }
            }
            skip = authorized;
            if (!skip)
            {
                // The resource is made relative to the root a.I.R when the root occurs in it and
                // is shorter: resource "/app/a/b" with root "/app" becomes "/a/b".
                resource = LDC.FA(this.node.m.ccg);
                root = LDC.FA(a.I.R);
                skip = resource.IndexOf(root) == -1 || !(root.Length < resource.Length);
                if (!skip)
                {
                    resource = LNG.F(resource, root.Length);
                }
                // The first authorize item carries the user, which is null when unknown, an empty
                // LDO.K value, a request value taken from the session or else from a.R(), the
                // resource and the token.
                authorizeItem = new LVs("AUTHORIZE_EVENT_ITEM");
                authorizeItem.vT(LDO.t, user);
                authorizeItem.vT(LDO.K, "");
                skip = session == null;
                if (!skip)
                {
                    authorizeItem.vT(LDO.c, session.f().Y());
                }
                else
                {
                    authorizeItem.vT(LDO.c, a.R().g(""));
                }
                authorizeItem.vT(LDO.A, resource);
                authorizeItem.vT(LDO.B, token);
                // Only the first result counts. Access is granted when its LDO.F attribute matches
                // "true", and its info and data are kept even when it refuses.
                results = a.X.g("authorize", authorizeItem);
                skip = results == null || !(results.R() > 0);
                if (!skip)
                {
                    result = (LOJ)results.i(0);
                    allowed = result.GetAttr(LDO.F);
                    this.resultInfo = result.GetAttr(LDO.j);
                    this.resultData = result.GetAttr(LDO.g);
                    skip = allowed == null || !LNG.b(allowed, "true");
                    if (!skip)
                    {
                        authorized = true;
                    }
                }
                skip = authorized;
                if (!skip)
                {
                    password = "";
                    userName = user;
                    scheme = "";
                    skip = session == null;
                    if (!skip)
                    {
                        // The Authorization header is read only when there is a session. "Basic
                        // abc" splits into scheme Basic and credentials abc, which LDC.g decodes.
                        // Decoded "alice:pw" gives user alice and password pw, split at the first
                        // colon. Text without a colon becomes the whole user name.
                        headers = a.N("");
                        header = headers.g("Authorization");
                        skip = header == null || !(header.Length > 0);
                        if (!skip)
                        {
                            parts = LNG.N(header, " ");
                            skip = parts.Length <= 1;
                            if (!skip)
                            {
                                scheme = parts[0];
                                credentials = parts[1];
                                // Other schemes keep the session user and an empty password, but
                                // scheme still holds their name.
                                skip = !scheme.ToLower().Equals("basic");
                                if (!skip)
                                {
                                    credentials = LDC.g(credentials);
                                    colon = credentials == null ? -1 : credentials.IndexOf(':');
                                    skip = colon == -1;
                                    if (!skip)
                                    {
                                        userName = LNG.M(credentials, 0, colon);
                                        password = LNG.F(credentials, colon + 1);
                                    }
                                    else
                                    {
                                        userName = credentials;
                                    }
                                }
                            }
                        }
                    }
                    // Authentication is tried only when there is a non-empty user name or token.
                    skip = (userName == null || userName.Length <= 0) && (token == null || !(token.Length > 0));
                    if (!skip)
                    {
                        authenticateItem = new LVs("AUTHENTICATE_EVENT_ITEM");
                        authenticateItem.vT(LDO.t, userName);
                        authenticateItem.vT(LDO.P, password);
                        authenticateItem.vT(LDO.U, scheme);
                        authenticateItem.vT(LDO.B, token);
                        results = a.X.g("authenticate", authenticateItem);
                        skip = results == null || !(results.R() > 0);
                        if (!skip)
                        {
                            result = (LOJ)results.i(0);
                            allowed = result.GetAttr(LDO.F);
                            this.resultInfo = result.GetAttr(LDO.j);
                            this.resultData = result.GetAttr(LDO.g);
                            skip = allowed == null || !LNG.b(allowed, "true");
                            if (!skip)
                            {
                                skip = session == null;
                                if (!skip)
                                {
                                    user = session.E();
                                }
                                // After a successful authentication the user is read again from
                                // the session. The result's LDO.t attribute is used only if the
                                // user is still empty.
                                skip = user != null && user.Length != 0;
                                if (!skip)
                                {
                                    user = result.GetAttr(LDO.t);
                                }
                            }
                        }
                    }
                    // The second authorize runs when a user or a token is present. Unlike the
                    // first one, its item carries no token.
                    skip = (user == null || user.Length <= 0) && (token == null || !(token.Length > 0));
                    if (!skip)
                    {
                        authorizeItem = new LVs("AUTHORIZE_EVENT_ITEM");
                        authorizeItem.vT(LDO.t, user);
                        authorizeItem.vT(LDO.K, "");
                        skip = session == null;
                        if (!skip)
                        {
                            authorizeItem.vT(LDO.c, session.f().Y());
                        }
                        else
                        {
                            authorizeItem.vT(LDO.c, a.R().g(""));
                        }
                        authorizeItem.vT(LDO.A, resource);
                        results = a.X.g("authorize", authorizeItem);
                        skip = results == null || !(results.R() > 0);
                        if (!skip)
                        {
                            result = (LOJ)results.i(0);
                            allowed = result.GetAttr(LDO.F);
                            this.resultInfo = result.GetAttr(LDO.j);
                            this.resultData = result.GetAttr(LDO.g);
                            skip = allowed == null || !LNG.b(allowed, "true");
                            if (!skip)
                            {
                                authorized = true;
                            }
                        }
                    }
                }
            }
            // A refused request that has a session gets a Basic challenge header and a 401 status
            // on the _response item.
            skip = authorized || session == null;
            if (!skip)
            {
                headers = a.N("");
                headers.vS("WWW-Authenticate", "Basic realm=\"MelmeTro AppServer\"");
                response = a.N("_response");
                response.vS("statuscode", "401");
                response.vS("statusdescription", "Unauthorized.");
            }
            return authorized;
        }
        public string V()
        {
            string value = this.resultInfo;
            return value;
        }
        public string w()
        {
            string value = this.resultData;
            return value;
        }
        /// <summary>
        /// An LfC child is registered as the fallback that Hl runs when access is refused. Other
        /// children are ignored here.
        /// </summary>
        public void He(Lkm a)
        {
            bool skip = !(a.u is LfC);
            if (!skip)
            {
                this.node.V(a);
                this.fallback = (LfC)a.u;
            }
        }
        private string ExtractToken(Lfs request)
        {
            string token = null;
            string fullPath = request.U();
            string basePath = request.d();
            string rest = LNG.F(fullPath, basePath.Length);
            bool skip = rest.Length <= 1;
            if (!skip)
            {
                string[] segments = LNG.N(rest, "/");
                foreach (string segment in segments)
                {
                    skip = !segment.StartsWith("@") || !(segment.Length > 1);
                    if (!skip)
                    {
                        token = LNG.F(segment, 1);
                        break;
                    }
                }
            }
            return token;
        }
    }
}
