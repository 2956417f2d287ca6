/*
 * Implements rsb:restrict, and Nf decides whether the current caller may proceed. Attributes
 * supply comma-separated users, roles and tokens. Nf first checks the session's user name, roles
 * and token against them. It then raises authorize, authenticate (from Basic credentials or the
 * token) and authorize again through context.U, and on refusal with a session sets a 401 response
 * with a Basic challenge. With child elements (C is 1) qI runs them when access is allowed and the
 * registered SPg branch when it is not. Without children the element must sit directly under the
 * script root.
 */
namespace dyo150f {
    internal sealed class SHj : Srr, SrD {
        private SFv node;
        /// <summary>
        /// Overwritten by each authorize or authenticate result that Nf reads, so it reflects the
        /// last event that answered; x returns it and Q returns authInfo the same way.
        /// </summary>
        private string authResult;
        private Srr elseBranch;
        /// <summary>
        /// False only when visibility equals local under Sun.R.
        /// </summary>
        public bool E = true;
        /// <summary>
        /// 1 when the element has child elements; qI does nothing while it is 0.
        /// </summary>
        public int C = 0;
        private SPw roleExpr;
        private SPw userExpr;
        private SPw tokenExpr;
        /// <summary>
        /// These lists start empty and are replaced at the start of each Nf by the parsed attribute
        /// lists, when the matching expression exists.
        /// </summary>
        private SbO users;
        private SbO roles;
        private SbO tokens;
        private string authInfo;

        public SHj(SFv element) {
            this.node = null;
            this.roleExpr = null;
            this.userExpr = null;
            this.tokenExpr = null;
            this.users = new SbO();
            this.roles = new SbO();
            this.tokens = new SbO();
            this.authResult = "";
            this.authInfo = "";
            this.node = element;
            this.elseBranch = null;
            SbO children = this.node.v();
            Sue attrs;
            SFA attr;
            string name;
            string value;
            bool skip = children == null || !(children.w() > 0);
            if (!skip) {
                this.C = 1;
            }
            // In the childless form, SHS.S is applied to the parent, which must be the script root
            // (its handler an Srg).
            skip = !(this.C == 0);
            if (!skip) {
                SHS.S(element.D());
                skip = element.D().chr is Srg;
                if (!skip) {
                    throw new SrY("rsb:restrict", "rsb:restrict can only appear at the top of the script.", element);
                }
            }
            attrs = element.X.B();
            while (attrs.qf()) {
                attr = (SFA)attrs.qV();
                name = attr.K();
                value = attr.E();
                // Any attribute whose lower-cased name starts with user sets the user list, so
                // user and users both work, and the last such attribute wins. The other names are
                // compared with Sun.R.
                skip = !name.ToLower().StartsWith("user");
                if (!skip) {
                    this.userExpr = new SPw(value, this.node);
                } else {
                    skip = !Sun.R(name, "role");
                    if (!skip) {
                        this.roleExpr = new SPw(value, this.node);
                    } else {
                        skip = !Sun.R(name, "authtoken");
                        if (!skip) {
                            this.tokenExpr = new SPw(value, this.node);
                        } else {
                            skip = !Sun.R(name, "visibility");
                            if (!skip) {
                                this.E = !Sun.R(value, "local");
                            } else {
                                throw new SrY("rsb:restrict", "Unknown attribute " + name + ".", element);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a refusal runs the SPg branch; with C at 0 neither the children nor that branch
        /// runs.
        /// </summary>
        public void qI(SiM context) {
            SbO children;
            Sue items;
            SFv child;
            Srr runner;
            bool skip = !(this.C == 1);
            if (!skip) {
                skip = !this.Nf(context);
                if (!skip) {
                    children = this.node.v();
                    items = children.B();
                    while (items.qf()) {
                        child = (SFv)items.qV();
                        runner = (Srr)child.chr;
                        skip = runner == null;
                        if (!skip) {
                            runner.qI(context);
                        }
                    }
                } else {
                    skip = this.elseBranch == null;
                    if (!skip) {
                        this.elseBranch.qI(context);
                    }
                }
            }
        }

        public bool Nf(SiM context) {
            bool allowed = false;
            SiK session;
            string userName;
            string authToken;
            int i;
            string allowedUser;
            string allowedRole;
            string allowedToken;
            string scriptPath;
            string basePath;
            SPr authorizeItem;
            SbO results;
            Sij result;
            string success;
            string password;
            string loginUser;
            string scheme;
            SPr headers;
            string authHeader;
            string[] parts;
            string credentials;
            SPr authenticateItem;
            SPr response;
            bool returned;
            // Expressions are evaluated against the current context on every call and split on
            // commas by Stg.Nx; a,b gives two entries.
            bool skip = this.userExpr == null;
            if (!skip) {
                this.users = Stg.Nx(this.userExpr.H(context), ",");
            }
            skip = this.roleExpr == null;
            if (!skip) {
                this.roles = Stg.Nx(this.roleExpr.H(context), ",");
            }
            skip = this.tokenExpr == null;
            if (!skip) {
                this.tokens = Stg.Nx(this.tokenExpr.H(context), ",");
            }
            // The token comes from the first source that yields one: the request's StL.q value,
            // then its @-prefixed StL.o value through y, then an @ segment in the path, and
            // finally context.B.N, which is also used when there is no session.
            session = SML.H();
            userName = null;
            authToken = null;
            skip = session == null;
            if (!skip) {
                userName = session.d();
                authToken = session.U().d(StL.q);
                skip = !(authToken == null);
                if (!skip) {
                    authToken = session.U().y("@" + StL.o);
                }
                skip = !(authToken == null);
                if (!skip) {
                    authToken = this.TokenFromPath(session.U());
                }
            }
            skip = !(authToken == null);
            if (!skip) {
                authToken = context.B.N;
            }
            // The first name that matches the session user under Sun.R allows access. Roles are
            // tried only if that fails and a user is known, and tokens only after both; token
            // comparison is exact and case-sensitive.
            skip = this.users == null || userName == null;
            if (!skip) {
                for (i = 0; i < this.users.w(); i++) {
                    allowedUser = (string)this.users.E(i);
                    skip = !Sun.R(userName, allowedUser);
                    if (!skip) {
                        allowed = true;
                        break;
                    }
                }
            }
            skip = this.roles == null || allowed || userName == null;
            if (!skip) {
                for (i = 0; i < this.roles.w(); i++) {
                    allowedRole = (string)this.roles.E(i);
                    skip = !session.o(allowedRole);
                    if (!skip) {
                        allowed = true;
                        break;
                    }
                }
            }
            skip = this.tokens == null || allowed || authToken == null;
            if (!skip) {
                for (i = 0; i < this.tokens.w(); i++) {
                    allowedToken = (string)this.tokens.E(i);
                    skip = !authToken.Equals(allowedToken);
                    if (!skip) {
                        allowed = true;
                        break;
                    }
                }
            }
            // Nothing matched locally, so the decision is passed to event handlers.
            skip = allowed;
            if (!skip) {
                // When the base path occurs in the script path and is shorter, that many leading
                // characters are cut. Example, with values Stg.XK leaves unchanged: /app/api/x
                // with base /app/ becomes api/x.
                scriptPath = Stg.XK(this.node.m.cir);
                basePath = Stg.XK(context.B.bjb);
                skip = scriptPath.IndexOf(basePath) == -1 || !(basePath.Length < scriptPath.Length);
                if (!skip) {
                    scriptPath = Sun.E(scriptPath, basePath.Length);
                }
                authorizeItem = new SPr("AUTHORIZE_EVENT_ITEM");
                authorizeItem.hb(StL.e, userName);
                authorizeItem.hb(StL.K, "");
                skip = session == null;
                if (!skip) {
                    authorizeItem.hb(StL.s, session.U().o());
                } else {
                    authorizeItem.hb(StL.s, context.o().R(""));
                }
                authorizeItem.hb(StL.m, scriptPath);
                authorizeItem.hb(StL.o, authToken);
                // Only the first result of the authorize event counts. Its StL.B attribute must
                // equal true under Sun.R to allow access, and the result's StL.A and StL.p values
                // are kept either way.
                results = context.U.u("authorize", authorizeItem);
                skip = results == null || !(results.w() > 0);
                if (!skip) {
                    result = (Sij)results.n(0);
                    success = result.GetAttr(StL.B);
                    this.authResult = result.GetAttr(StL.A);
                    this.authInfo = result.GetAttr(StL.p);
                    skip = success == null || !Sun.R(success, "true");
                    if (!skip) {
                        allowed = true;
                    }
                }
                skip = allowed;
                if (!skip) {
                    // Basic credentials are read only when a session exists. The Authorization
                    // header is split on spaces, and for scheme basic in any case the second part
                    // goes through Stg.XB and is split at colons into user and password. Without
                    // usable credentials, the session user name and an empty password are sent.
                    password = "";
                    loginUser = userName;
                    scheme = "";
                    skip = session == null;
                    if (!skip) {
                        headers = context.j("");
                        authHeader = headers.R("Authorization");
                        skip = authHeader == null || !(authHeader.Length > 0);
                        if (!skip) {
                            parts = Sun.x(authHeader, " ");
                            skip = parts.Length <= 1;
                            if (!skip) {
                                scheme = parts[0];
                                credentials = parts[1];
                                skip = !scheme.ToLower().Equals("basic");
                                if (!skip) {
                                    credentials = Stg.XB(credentials);
                                    loginUser = Sun.x(credentials, ":")[0];
                                    password = Sun.x(credentials, ":")[1];
                                }
                            }
                        }
                    }
                    // authenticate is raised only when there is a login user or a token. On
                    // success the user name is refreshed from the session and, if still empty,
                    // taken from the result's StL.e value.
                    skip = (loginUser == null || loginUser.Length <= 0) && (authToken == null || !(authToken.Length > 0));
                    if (!skip) {
                        authenticateItem = new SPr("AUTHENTICATE_EVENT_ITEM");
                        authenticateItem.hb(StL.e, loginUser);
                        authenticateItem.hb(StL.H, password);
                        authenticateItem.hb(StL.j, scheme);
                        authenticateItem.hb(StL.o, authToken);
                        results = context.U.u("authenticate", authenticateItem);
                        skip = results == null || !(results.w() > 0);
                        if (!skip) {
                            result = (Sij)results.n(0);
                            success = result.GetAttr(StL.B);
                            this.authResult = result.GetAttr(StL.A);
                            this.authInfo = result.GetAttr(StL.p);
                            skip = success == null || !Sun.R(success, "true");
                            if (!skip) {
                                skip = session == null;
                                if (!skip) {
                                    userName = session.d();
                                }
                                skip = userName != null && userName.Length != 0;
                                if (!skip) {
                                    userName = result.GetAttr(StL.e);
                                }
                            }
                        }
                    }
                    // The second authorize carries the possibly new user name but, unlike the
                    // first, no StL.o token value.
                    skip = (userName == null || userName.Length <= 0) && (authToken == null || !(authToken.Length > 0));
                    if (!skip) {
                        authorizeItem = new SPr("AUTHORIZE_EVENT_ITEM");
                        authorizeItem.hb(StL.e, userName);
                        authorizeItem.hb(StL.K, "");
                        skip = session == null;
                        if (!skip) {
                            authorizeItem.hb(StL.s, session.U().o());
                        } else {
                            authorizeItem.hb(StL.s, context.o().R(""));
                        }
                        authorizeItem.hb(StL.m, scriptPath);
                        results = context.U.u("authorize", authorizeItem);
                        skip = results == null || !(results.w() > 0);
                        if (!skip) {
                            result = (Sij)results.n(0);
                            success = result.GetAttr(StL.B);
                            this.authResult = result.GetAttr(StL.A);
                            this.authInfo = result.GetAttr(StL.p);
                            skip = success == null || !Sun.R(success, "true");
                            if (!skip) {
                                allowed = true;
                            }
                        }
                    }
                }
            }
            // A refusal with a session sets the WWW-Authenticate header and a 401 status on the
            // _response item; without a session, Nf only returns false.
            skip = allowed || session == null;
            if (!skip) {
                headers = context.j("");
                headers.JZ("WWW-Authenticate", "Basic realm=\"MelmeTro AppServer\"");
                response = context.j("_response");
                response.JZ("statuscode", "401");
                response.JZ("statusdescription", "Unauthorized.");
            }
            returned = allowed;
            return returned;
        }

        public string x() {
            string result = this.authResult;
            return result;
        }

        public string Q() {
            string result = this.authInfo;
            return result;
        }

        /// <summary>
        /// Only a child whose handler is SPg is registered, through node.F, as the branch run on
        /// refusal; a later one replaces an earlier one.
        /// </summary>
        public void qm(SFv child) {
            bool skip = !(child.chr is SPg);
            if (!skip) {
                this.node.F(child);
                this.elseBranch = (SPg)child.chr;
            }
        }

        private string TokenFromPath(Sir request) {
            string token = null;
            string fullPath = request.M();
            string basePath = request.X();
            string rest = Sun.E(fullPath, basePath.Length);
            string[] segments;
            string segment;
            string found;
            bool skip = rest.Length <= 1;
            if (!skip) {
                segments = Sun.x(rest, "/");
                for (int i = 0; i < segments.Length; i++) {
                    segment = segments[i];
                    skip = !segment.StartsWith("@") || !(segment.Length > 1);
                    if (!skip) {
                        token = Sun.E(segment, 1);
                        break;
                    }
                }
            }
            found = token;
            return found;
        }
    }
}
