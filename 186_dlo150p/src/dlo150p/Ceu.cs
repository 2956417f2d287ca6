/*
 * Implements rsb:restrict, which decides whether the current request may proceed. With child
 * elements it guards its body: it runs the children on success and otherwise runs an optional CJf
 * fallback registered through jU. Without children it must sit directly under the script (a Caf),
 * and its check is reached only through S. S tries the listed users, roles and tokens, then an
 * authorize event, then authentication followed by a second authorize event. A failed request is
 * marked with status 401 and a Basic challenge.
 */
using System;
using System.Web;

namespace dlo150p
{
	sealed class Ceu: Cot, CaP
	{
		private Cxe element;
		private Cot fallback;
		private CJa roleExpr = null;
		private CJa userExpr = null;
		private CJa tokenExpr = null;
		/// <summary>
		/// These lists start empty and are replaced on an S call only when the matching attribute
		/// is present.
		/// </summary>
		private ObjectList users = new ObjectList();
		private ObjectList roles = new ObjectList();
		private ObjectList tokens = new ObjectList();
		/// <summary>
		/// False when visibility is 'local'; any other visibility value leaves it true.
		/// </summary>
		public bool J = true;
		/// <summary>
		/// Set to 1 when the element has children (block form) and 0 otherwise; jO acts only in
		/// block form.
		/// </summary>
		public int x = 0;
		private String authMessage = "";
		private String authDetail = "";

		public Ceu(Cxe node)
		{
			element = node;
			fallback = null;
			ObjectList children = element.w();
			if ( children != null && children.t() > 0 )
			{
				this.x = 1;
			}
			if ( this.x == 0 )
			{
				ChG.S(node.t());
				if ( !(node.t().N is Caf) )
				{
					throw new Cad("rsb:restrict", "rsb:restrict can only appear at the top of the script.", node);
				}
			}
			ListEnumerator attrs = node.cpf.L();
			while ( attrs.jW() )
			{
				Cxh attr = (Cxh) attrs.ji();
				String name = attr.r();
				String value = attr.X();
				// Any attribute name starting with 'user', in any letter case, sets the user list
				// expression, and a later one replaces an earlier one.
				if ( name.ToLower().StartsWith("user") )
				{
					userExpr = new CJa(value, element);
				}
				else
				{
					if ( Cuo.S(name, "role") )
					{
						roleExpr = new CJa(value, element);
					}
					else
					{
						if ( Cuo.S(name, "authtoken") )
						{
							this.tokenExpr = new CJa(value, element);
						}
						else
						{
							if ( Cuo.S(name, "visibility") )
							{
								J = !Cuo.S(value, "local");
							}
							else
							{
								throw new Cad("rsb:restrict", "Unknown attribute " + name + ".", node);
							}
						}
					}
				}
			}
		}

		public void jO(ChJ context)
		{
			if ( this.x == 1 )
			{
				if ( S(context) )
				{
					ObjectList children = element.w();
					ListEnumerator items = children.L();
					while ( items.jW() )
					{
						Cxe child = (Cxe) items.ji();
						Cot op = (Cot) child.N;
						if ( op != null )
						{
							op.jO(context);
						}
					}
				}
				else
				{
					if ( fallback != null )
					{
						fallback.jO(context);
					}
				}
			}
		}

		public bool S(ChJ context)
		{
			bool granted = false;
			// Each comma-separated list is evaluated against the current context on every call.
			if ( userExpr != null )
			{
				users = Cff.Iy(userExpr.J(context), ",");
			}
			if ( roleExpr != null )
			{
				roles = Cff.Iy(roleExpr.J(context), ",");
			}
			if ( this.tokenExpr != null )
			{
				tokens = Cff.Iy(this.tokenExpr.J(context), ",");
			}
			CJB request = Cmv.I();
			String user = null;
			String token = null;
			// Token sources, first non-null wins: request.w().E(Cfv.f), then the '@'-prefixed
			// Cfv.v value through N, then an '@' path segment, and finally context.bxw.A.
			if ( request != null )
			{
				user = request.M();
				token = request.w().E(Cfv.f);
				if ( token == null )
				{
					token = request.w().N("@" + Cfv.v);
				}
				if ( token == null )
				{
					token = GetTokenFromPath(request.w());
				}
			}
			if ( token == null )
			{
				token = context.bxw.A;
			}
			// User names are compared with Cuo.S against each entry; the first match grants access
			// and skips the later lists.
			if ( users != null && user != null )
			{
				int i = 0;
				while ( i < users.t() )
				{
					String allowedUser = (String) users.u(i);
					if ( Cuo.S(user, allowedUser) )
					{
						granted = true;
						break;
					}
					i++;
				}
			}
			// Role checks need a known user and ask request.l about each role in turn.
			if ( roles != null && !(granted) && user != null )
			{
				int i = 0;
				while ( i < roles.t() )
				{
					String role = (String) roles.u(i);
					if ( request.l(role) )
					{
						granted = true;
						break;
					}
					i++;
				}
			}
			// Tokens are compared with case-sensitive String.Equals.
			if ( tokens != null && !(granted) && token != null )
			{
				int i = 0;
				while ( i < tokens.t() )
				{
					String allowedToken = (String) tokens.u(i);
					if ( token.Equals(allowedToken) )
					{
						granted = true;
						break;
					}
					i++;
				}
			}
			// Nothing matched locally, so an authorize event is raised with the user, the resource
			// path, a request or context value and the token. Access is granted when the first
			// result's Cfv.J attribute passes Cuo.S against 'true'.
			if ( !(granted) )
			{
				String resource = Cff.cj(element.cpk.cqh);
				String basePath = Cff.cj(context.bxw.O);
				// Cuo.c trims the resource at the base path's length only when the base path
				// occurs somewhere in it and is shorter.
				if ( resource.IndexOf(basePath) != -1 && basePath.Length < resource.Length )
				{
					resource = Cuo.c(resource, basePath.Length);
				}
				Cat authorizeItem = new Cat("AUTHORIZE_EVENT_ITEM");
				authorizeItem.Oj(Cfv.S, user);
				authorizeItem.Oj(Cfv.n, "");
				if ( request != null )
				{
					authorizeItem.Oj(Cfv.a, request.w().V());
				}
				else
				{
					authorizeItem.Oj(Cfv.a, context.Q().m(""));
				}
				authorizeItem.Oj(Cfv.o, resource);
				authorizeItem.Oj(Cfv.v, token);
				ObjectList results = context.l.A("authorize", authorizeItem);
				if ( results != null && results.t() > 0 )
				{
					Chu result = (Chu) results.e(0);
					String allowed = result.GetAttr(Cfv.J);
					this.authMessage = result.GetAttr(Cfv.h);
					this.authDetail = result.GetAttr(Cfv.e);
					if ( allowed != null && Cuo.S(allowed, "true") )
					{
						granted = true;
					}
				}
				if ( !(granted) )
				{
					String password = "";
					String userName = user;
					String scheme = "";
					if ( request != null )
					{
						// A 'Basic' Authorization header overrides the user name. Its second
						// space-separated part goes through Cff.K and is split at ':' into user
						// name and password. Other schemes keep only the scheme name.
						Cat headers = context.K("");
						String authHeader = headers.m("Authorization");
						if ( authHeader != null && authHeader.Length > 0 )
						{
							String[] parts = Cuo.J(authHeader, " ");
							if ( parts.Length > 1 )
							{
								scheme = parts[0];
								String credentials = parts[1];
								if ( scheme.ToLower().Equals("basic") )
								{
									credentials = Cff.K(credentials);
									userName = Cuo.J(credentials, ":")[0];
									password = Cuo.J(credentials, ":")[1];
								}
							}
						}
					}
					// Authentication is attempted only with a non-empty user name or token.
					if ( ( userName != null && userName.Length > 0 ) || ( token != null && token.Length > 0 ) )
					{
						Cat authenticateItem = new Cat("AUTHENTICATE_EVENT_ITEM");
						authenticateItem.Oj(Cfv.S, userName);
						authenticateItem.Oj(Cfv.C, password);
						authenticateItem.Oj(Cfv.P, scheme);
						authenticateItem.Oj(Cfv.v, token);
						ObjectList authResults = context.l.A("authenticate", authenticateItem);
						if ( authResults != null && authResults.t() > 0 )
						{
							Chu authResult = (Chu) authResults.e(0);
							String authenticated = authResult.GetAttr(Cfv.J);
							this.authMessage = authResult.GetAttr(Cfv.h);
							this.authDetail = authResult.GetAttr(Cfv.e);
							// On success the user is read again from the request, and taken from
							// the event result when the request still has none.
							if ( authenticated != null && Cuo.S(authenticated, "true") )
							{
								if ( request != null )
								{
									user = request.M();
								}
								if ( user == null || user.Length == 0 )
								{
									user = authResult.GetAttr(Cfv.S);
								}
							}
						}
					}
					// This second authorize event is for the possibly newly authenticated user;
					// unlike the first, it carries no token.
					if ( ( user != null && user.Length > 0 ) || ( token != null && token.Length > 0 ) )
					{
						authorizeItem = new Cat("AUTHORIZE_EVENT_ITEM");
						authorizeItem.Oj(Cfv.S, user);
						authorizeItem.Oj(Cfv.n, "");
						if ( request != null )
						{
							authorizeItem.Oj(Cfv.a, request.w().V());
						}
						else
						{
							authorizeItem.Oj(Cfv.a, context.Q().m(""));
						}
						authorizeItem.Oj(Cfv.o, resource);
						results = context.l.A("authorize", authorizeItem);
						if ( results != null && results.t() > 0 )
						{
							Chu retryResult = (Chu) results.e(0);
							String retryAllowed = retryResult.GetAttr(Cfv.J);
							this.authMessage = retryResult.GetAttr(Cfv.h);
							this.authDetail = retryResult.GetAttr(Cfv.e);
							if ( retryAllowed != null && Cuo.S(retryAllowed, "true") )
							{
								granted = true;
							}
						}
					}
				}
			}
			// Only requests get the 401 status and the challenge header, which are stored in the
			// context's items.
			if ( !(granted) && request != null )
			{
				Cat responseHeaders = context.K("");
				responseHeaders.Ob("WWW-Authenticate", "Basic realm=\"MelmeTro AppServer\"");
				Cat response = context.K("_response");
				response.Ob("statuscode", "401");
				response.Ob("statusdescription", "Unauthorized.");
			}
			return granted;
		}

		/// <summary>
		/// Returns the message from the last authorize or authenticate result that S saw; it is
		/// empty before any.
		/// </summary>
		public string g()
		{
			String message = null;
			message = this.authMessage;
			return message;
		}

		public string B()
		{
			String detail = null;
			detail = this.authDetail;
			return detail;
		}

		/// <summary>
		/// Only CJf children become the fallback.
		/// </summary>
		public void jU(Cxe node)
		{
			if ( node.N is CJf )
			{
				element.L(node);
				fallback = (CJf) node.N;
			}
		}

		private String GetTokenFromPath(CJt uri)
		{
			String token = null;
			String fullPath = uri.D();
			String basePath = uri.W();
			String rest = Cuo.c(fullPath, basePath.Length);
			if ( rest.Length > 1 )
			{
				String[] segments = Cuo.J(rest, "/");
				int i = 0;
				while ( i < segments.Length )
				{
					String segment = segments[i];
					if ( segment.StartsWith("@") && segment.Length > 1 )
					{
						token = Cuo.c(segment, 1);
						break;
					}
					i++;
				}
			}
			return token;
		}
	}
}
