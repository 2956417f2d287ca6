/*
 * Sends Xero write requests, routes stored-procedure operations to handler classes, and copies
 * connection and query attributes between attribute sets. LAC turns paired xmlRequestPath and
 * xmlRequestPathValue inputs into an XML body and sends it with PUT for INSERT or POST for UPDATE
 * and DELETE. LAN picks a handler from the Operation input, fills its parameters with LAG.N's copy
 * of connection settings and then its nz hook, and passes both to context.pX. LAW overrides LAN's
 * hooks to rename OAuth inputs and results. LAk registers settings and type-name mappings once, in
 * its static constructor.
 */
using System;

namespace dxo150O {
    internal class LAC : LAL, UZ {
			/// <summary>
			/// Builds the description as one rsb:info string, line by line; the LAL.J, LAL.s and
			/// LAL.W pieces appear in the output at the position of their call.
			/// </summary>
			public string Ip() {
					LNm info = new LNm();
					info.nD("<rsb:info                            desc='Performs an INSERT (put) on the desired Xero object.' >");
					info.nD( LAL.J );
					info.nD( LAL.s );
					info.nD("<input name='Resource'               desc='The API resource of Xero, used in the URL.' required=true />");
					info.nD("<input name='xmlRequestPath#'        desc='Collection of XML request paths to be renamed, each path must have an xmlRequestPathValue matching it.' />");
					info.nD("<input name='xmlRequestPathValue#'   desc='Collection of XML request path values (the attribute value of the xmlRequestPath), each value must have an xmlRequestPath matching it.' />");
					info.nD("<input name='Operation'              desc='The type of operation you wish to perform when submitting the Xero data.' values='INSERT,UPDATE,DELETE' required=true />");
					info.nD("<input name='XeroAppAuthentication'  desc='The type of application authentication to be used when connecting to Xero.' values='PUBLIC,PRIVATE,PARTNER' default='PUBLIC' />");
					info.nD( LAL.W );
					info.nD("<output name='*'                     desc='Entities may be returned with many values.' />");
					info.nD("</rsb:info>");
					string result = info.ToString();
					return result;
			}

        public void mK(LVW context) {
            // cdv and F keep the context and resource on the instance; F is read again below to
            // build the path prefix.
            cdv = context;
            F = LmJ.Mg(context.HS("Resource"), "");
            string path, url;
            LsJ builder;
            int index;
            string prefix, body;
            LsO request;
            string response, operation;
            if (LmJ.jW(F)) {
                throw new CodedException("XeroOpsSendData", "Resource must be set.");
            }
            // url is LAL.Q followed by the resource; the DELETE branch appends "/" and the
            // ResourceId.
            url = LAL.Q + F;
            builder = new LsJ();
            builder.GG(false);
            // Equal counts let the loop below pair each path with the value at the same index;
            // with three paths and two values this throws before any request is built.
            if (context.Hj("xmlRequestPath") != context.Hj("xmlRequestPathValue")) {
                throw new CodedException("XeroOpsSendData", "You must specify an xmlRequestPath for each xmlRequestPathValue, and vice versa.");
            }
            // DELETE ignores the supplied values: only the first path containing "Status" is
            // written, with the value "DELETED", and the loop breaks after it.
            if (LNG.b(context.HS("Operation"), "DELETE")) {
                if (!LmJ.jW(context.HS("ResourceId"))) {
                    url += "/" + context.HS("ResourceId");
                } else {
                    throw new CodedException("XeroOpsSendData", "ResourceId must be set.");
                }
                for (index = 0; index < context.Hj("xmlRequestPath"); index++) {
                    if (context.vH("xmlRequestPath", index).Contains("Status")) {
                        path = context.vH("xmlRequestPath", index);
                        // With F = "Invoices" the prefix is "/Response/Invoices" (18 characters);
                        // the path "/Response/Invoices/Invoice/Status" starts with it, so LNG.F
                        // receives that path and 18.
                        prefix = "/Response/" + F;
                        if (path.StartsWith(prefix)) {
                            path = LNG.F(path, prefix.Length);
                        }
                        builder.R(path, "DELETED");
                        break;
                    }
                }
            } else {
                // Every pair is written, in index order.
                for (index = 0; index < context.Hj("xmlRequestPath"); index++) {
                    path = context.vH("xmlRequestPath", index);
                    prefix = "/Response/" + F;
                    if (path.StartsWith(prefix)) {
                        path = LNG.F(path, prefix.Length);
                    }
                    builder.R(path, context.vH("xmlRequestPathValue", index));
                }
            }
            body = builder.ToString();
            request = new LsO(context.Hv());
            request.Q(url);
            request.E("application/xml");
            request.x("UTF-8");
            // The body is trimmed before it goes to LAs.R.
            request.A(LAs.R(body.Trim()));
            response = "";
            operation = context.HS("Operation");
            try {
                    // INSERT goes through Ia with "PUT" and is sent with P(); UPDATE and DELETE go
                    // through Ia with "POST" and are sent with V().
                    if (LNG.b(operation, "INSERT")) {
                        request.U(Ia(url, "PUT"));
                        response = request.P();
                    } else if (LNG.b(operation, "UPDATE") || LNG.b(operation, "DELETE")) {
                        request.U(Ia(url, "POST"));
                        response = request.V();
                    } else {
                        // This throw sits inside the try, so an unknown operation reaches the
                        // catch and h like any other CodedException.
                        throw new CodedException("XeroOpsSendData", "Invalid operation type specified.");
                    }
            } catch (CodedException ex) {
                // When a CodedException is caught, response keeps its empty starting value.
                h(context, ex.N(), request.N());
            } finally {
                // This runs after both success and failure; c() is called only when F() returns
                // false.
                if (!request.F()) {
                        request.c();
                }
            }
            // These outputs are written after the try, so they follow a caught CodedException as
            // well as a completed send.
            context.vn("success", "true");
            context.vn("responseXml", response);
            context.Hn();
        }
    }

    internal class LAG {
			/// <summary>
			/// Reads the "_connection" attribute set from the language service and copies each
			/// listed setting into target when jW is false for its value. Some keys are renamed on
			/// the way, such as OAuthLaunchBrowserCmd to launch_browser_cmd and Resource to
			/// resource; the rest keep their names. LmJ.Og receives both sets only after every copy
			/// is done.
			/// </summary>
			public static void N(LVW context, LOJ target) {
					LxV languageService = (LxV)context.Hr("language.service");
					LOJ connection = languageService.HH("_connection");
					if (!LmJ.jW(connection.GetAttr("Resource"))) {
						target.SetAttr("resource", connection.GetAttr("Resource"));
					}
					if (!LmJ.jW(connection.GetAttr("RepeatElement"))) {
						target.SetAttr("repeatelement", connection.GetAttr("RepeatElement"));
					}
					if (!LmJ.jW(connection.GetAttr("XeroAppAuthentication"))) {
						target.SetAttr("XeroAppAuthentication", connection.GetAttr("XeroAppAuthentication"));
					}
					if (!LmJ.jW(connection.GetAttr("ConnectionObject"))) {
						target.SetAttr("connectionobject", connection.GetAttr("ConnectionObject"));
					}
					if (!LmJ.jW(connection.GetAttr("IncludeArchived"))) {
						target.SetAttr("includeArchived", connection.GetAttr("IncludeArchived"));
					}
					if (!LmJ.jW(connection.GetAttr("OAuthAccessToken"))) {
						target.SetAttr("OAuthAccessToken", connection.GetAttr("OAuthAccessToken"));
					}
					if (!LmJ.jW(connection.GetAttr("OAuthAccessTokenSecret"))) {
						target.SetAttr("OAuthAccessTokenSecret", connection.GetAttr("OAuthAccessTokenSecret"));
					}
					if (!LmJ.jW(connection.GetAttr("OAuthClientId"))) {
						target.SetAttr("OAuthClientId", connection.GetAttr("OAuthClientId"));
					}
					if (!LmJ.jW(connection.GetAttr("OAuthClientSecret"))) {
						target.SetAttr("OAuthClientSecret", connection.GetAttr("OAuthClientSecret"));
					}
					if (!LmJ.jW(connection.GetAttr("OAuthRefreshToken"))) {
						target.SetAttr("OAuthRefreshToken", connection.GetAttr("OAuthRefreshToken"));
					}
					if (!LmJ.jW(connection.GetAttr("OAuthLaunchBrowserCmd"))) {
						target.SetAttr("launch_browser_cmd", connection.GetAttr("OAuthLaunchBrowserCmd"));
					}
					if (!LmJ.jW(connection.GetAttr("CertificateStore"))) {
						target.SetAttr("CertificateStore", connection.GetAttr("CertificateStore"));
					}
					if (!LmJ.jW(connection.GetAttr("CertificateStoreType"))) {
						target.SetAttr("CertificateStoreType", connection.GetAttr("CertificateStoreType"));
					}
					if (!LmJ.jW(connection.GetAttr("CertificateStorePassword"))) {
						target.SetAttr("CertificateStorePassword", connection.GetAttr("CertificateStorePassword"));
					}
					if (!LmJ.jW(connection.GetAttr("CertificateSubject"))) {
						target.SetAttr("CertificateSubject", connection.GetAttr("CertificateSubject"));
					}
					if (!LmJ.jW(connection.GetAttr("UseManagedSecurityAPI"))) {
                target.SetAttr("usemanagedsecurityapi", connection.GetAttr("UseManagedSecurityAPI"));
            }
            LmJ.Og(target, connection);
        }
    }

    internal class LAN : UZ, BU {
			/// <summary>
			/// M is the context saved by mK, which mI later uses to call Hn.
			/// </summary>
			protected internal LVW M;
			/// <summary>
			/// Operation name saved by mK; LAW.nW reads it to decide whether to copy authtoken.
			/// </summary>
			protected internal string S;
			/// <summary>
			/// Handler chosen by mK and passed to context.pX.
			/// </summary>
			protected internal UZ P;
			public string Ip() {
					LNm info = new LNm();
					info.nD("<rsb:info                     desc='Performs the desired stored procedure, setting up the connection first.'>");
					info.nD("<input name='*'               desc='Inputs may vary for various operations.' />");
					info.nD("<output name='id'             desc='Id of the returned entity.' />");
					info.nD("<output name='*'              desc='Entities may be returned with many values.' />");
					info.nD("</rsb:info>");
					string result = info.ToString();
					return result;
			}

			/// <summary>
			/// An unmapped operation throws before any connection settings are copied. The match
			/// uses LNG.b, as does the DELETE test in LAC.
			/// </summary>
			public void mK(LVW context) {
					S = "";
					M = context;
					LOJ parameters = context.HH();
					// The caller's inputs are copied in first; the connection settings from LAG.N
					// are set afterwards.
					parameters.CopyFrom(context.Hv());
					S = context.HS("Operation");
					if (LNG.b(S, "xeroAuth")) {
						this.P = new LBZ();
					} else if (LNG.b(S, "xeroGetUserAuthorizationURL")) {
						this.P = new LAx();
					} else if (LNG.b(S, "xeroReceiveData")) {
							this.P = new LAO();
					} else if (LNG.b(S, "xeroListAttach")) {
							this.P = new LAV();
					} else if (LNG.b(S, "xeroGetAttach")) {
							this.P = new LAD();
					} else if (LNG.b(S, "xeroPostAttach")) {
							this.P = new LAf();
					} else {
						throw new CodedException("XeroAdoStoredProcedures", "The operation [" + S + "] has not been mapped.");
					}
					// LAG.N runs before nz, so a subclass hook can read connection settings;
					// LAW.nz, for example, reads OAuthRefreshToken, which LAG.N may have copied
					// from the connection.
					LAG.N(context, parameters);
					nz(parameters);
					// This instance is passed along with the handler and its parameters.
					context.pX(this.P, parameters, this);
			}

			/// <summary>
			/// Runs the nW hook on the result, then calls Hn on M, so mK must have set M on this
			/// instance first.
			/// </summary>
			public void mI(LOJ result) {
					nW(result);
					M.Hn();
			}

			/// <summary>
			/// Empty defaults; a subclass overrides them to rename result or parameter attributes.
			/// </summary>
			protected internal virtual void nW(LOJ result) { }
			protected internal virtual void nz(LOJ parameters) { }
		}

		internal class LAW : LAN {
			/// <summary>
			/// Renames friendly input names to the keys the handlers read, upper-casing the values
			/// of AuthMode, ApprovalPrompt, ResponseType and AccessType.
			/// </summary>
			protected internal override void nz(LOJ parameters) {
					string authMode;
					if (!LmJ.jW(parameters.GetAttr("AuthMode"))) {
						parameters.SetAttr("authmode", parameters.GetAttr("AuthMode").ToUpper());
					}
					if (!LmJ.jW(parameters.GetAttr("CallbackURL"))) {
						parameters.SetAttr("redirect_uri", parameters.GetAttr("CallbackURL"));
					}
					if (!LmJ.jW(parameters.GetAttr("ApprovalPrompt"))) {
						parameters.SetAttr("approval_prompt", parameters.GetAttr("ApprovalPrompt").ToUpper());
					}
					if (!LmJ.jW(parameters.GetAttr("ResponseType"))) {
						parameters.SetAttr("response_type", parameters.GetAttr("ResponseType").ToUpper());
					}
					if (!LmJ.jW(parameters.GetAttr("AccessType"))) {
						parameters.SetAttr("access_type", parameters.GetAttr("AccessType").ToUpper());
					}
					// This check runs after access_type is set from AccessType, so it wins:
					// AccessType "online" with AuthMode "app" first gives "ONLINE", then "OFFLINE"
					// once authmode matches APP.
					if (!LmJ.jW(parameters.GetAttr("authmode"))) {
						authMode = parameters.GetAttr("authmode");
						if (LNG.b(authMode, "APP")) {
							parameters.SetAttr("access_type", "OFFLINE");
						}
					}
					if (!LmJ.jW(parameters.GetAttr("OAuthRefreshToken"))) {
						parameters.SetAttr("refreshToken", parameters.GetAttr("OAuthRefreshToken"));
					}
				}

			protected internal override void nW(LOJ result) {
					// authtoken is copied to AuthToken only for the xeroGetUserAuthorizationURL
					// operation, but "xero:authtoken" is cleared for every operation; the other
					// attributes are always both copied and cleared.
					if (!LmJ.jW(result.GetAttr("authtoken"))) {
						if (LNG.b(S, "xeroGetUserAuthorizationURL")) {
							result.SetAttr("AuthToken", result.GetAttr("authtoken"));
						}
						result.ClearAttrs("xero:authtoken");
					}
					if (!LmJ.jW(result.GetAttr("authkey"))) {
						result.SetAttr("AuthKey", result.GetAttr("authkey"));
						result.ClearAttrs("xero:authkey");
					}
					if (!LmJ.jW(result.GetAttr("refresh_token"))) {
						result.SetAttr("OAuthRefreshToken", result.GetAttr("refresh_token"));
						result.ClearAttrs("xero:refresh_token");
					}
					if (!LmJ.jW(result.GetAttr("expires_in"))) {
						result.SetAttr("ExpiresIn", result.GetAttr("expires_in"));
						result.ClearAttrs("xero:expires_in");
					}
					if (!LmJ.jW(result.GetAttr("url"))) {
						result.SetAttr("URL", result.GetAttr("url"));
						result.ClearAttrs("xero:url");
					}
				}
		}

    internal class LAk {
        /// <summary>
        /// N, S, D, G and V are only given their starting values here; none is set in the static
        /// constructor.
        /// </summary>
        public static bool N = false;
        public static bool S = false;
        public static string[] D = null;
        public static string[] G = null;
        public static LGs<string, System.Type> O = new LGs<string, System.Type>();
        public static LGs<string, System.Type> V = null;
        /// <summary>
        /// Static field initializers run before this body, so O already exists when L is called,
        /// and b's "= null" initializer runs before b is assigned here rather than undoing it.
        /// </summary>
        static LAk() {
            b = new AO();
            sB.U(new LAi());
            b.s("UseOAuth=*");
            b.s("UseOAuthForSchemaQuery=false");
            b.s("ReplicationTimeCheckColumn=UpdatedDateUTC");
            // Each key maps to the handler type for that kind of operation: LAY, LAW for OAuth, or
            // LAN for stored procedures.
            O.L("MELMETRO.XEROADOOPS.XERO", typeof(LAY));
            O.L("MELMETRO.XEROADOOPS.OAUTH", typeof(LAW));
            O.L("MELMETRO.XEROADOOPS.STOREDPROCEDURES", typeof(LAN));
        }
        public static AO b = null;
    }

    internal class LAm {
			/// <summary>
			/// Copies each named attribute from source to target when jW is false for its value,
			/// with two special names. For names {"order", "limit", "Top"}: OrderBy becomes Order;
			/// Limit becomes MaxOutputItems and Offset becomes OutputOffset, both passed through
			/// LmJ.Mg with "", but only when Limit is set; Top is copied under the same name.
			/// </summary>
			public static void M(LOJ source, LOJ target, string[] names) {
        string value;
        foreach (string name in names) {
          if (LNG.b(name, "order")) {
            if (!LmJ.jW(source.GetAttr("OrderBy"))) {
              target.SetAttr("Order", source.GetAttr("OrderBy"));
            }
          } else if (LNG.b(name, "limit")) {
            if (!LmJ.jW(source.GetAttr("Limit"))) {
              target.SetAttr("MaxOutputItems", LmJ.Mg(source.GetAttr("Limit"), ""));
              target.SetAttr("OutputOffset", LmJ.Mg(source.GetAttr("Offset"), ""));
            }
          } else {
            value = source.GetAttr(name);
            if (!LmJ.jW(value)) {
              target.SetAttr(name, value);
            }
          }
        }
      }
    }
}
