/*
 * Implements a restrict directive that decides whether the current request may go on. It is built
 * either from a parsed script node or from plain user, role and file strings. With child nodes it
 * acts as a guarded block whose body, or an attached else block, runs only when D approves.
 * Without children it must sit at the top of the script, and on refusal it writes an
 * authentication challenge and a 401 or 403 status. D checks the request method, then the listed
 * users, roles and tokens, then falls back to lookup and login calls through a connection, keeping
 * the last status and detail for M and o. The same settings can also be emitted as code by aK or
 * J, and each of the two accepts only one of the two forms.
 */
using System;
using System.Security.Principal;

namespace rg210O
{
 internal sealed class Oex : OAf, OAH {
  private OPD node;
  private OAf elseBlock;
  private string keywordName = null;
  /// <summary>
  /// Q starts true, and a visibility attribute compared by Omm.D against local sets it false; it is
  /// passed on in the emitted constructor arguments.
  /// </summary>
  public bool Q = true;
  /// <summary>
  /// Holds 1 when the node has children (block form) and 0 otherwise; this decides which of ai, aK
  /// and J do any work and whether D may write a challenge.
  /// </summary>
  public int a = 0;
  private OPJ roleExpression = null;
  private OPJ userExpression = null;
  private OPJ authTokenExpression = null;
  private OPJ authSchemeExpression = null;
  private OPJ methodExpression = null;
  /// <summary>
  /// Last status and detail reported by a lookup or login call in D, read back through M and o;
  /// both stay empty when no call returns a result.
  /// </summary>
  private string resultStatus = "";
  private string resultDetail = "";
  private string filePath = null;

  public Oex(OPD b) {
   node = b;
   keywordName = F.R(b);
   filePath = node.s.O;
   elseBlock = null;
   Oms children = node.p();
   if (children != null && children.J() > 0) {
    a = 1;
   }
   // In the single-line form the parent's handler must be an OeV, so a restrict without children
   // is rejected anywhere but the top of the script.
   if (a == 0) {
    OLV.M(b.H());
    if (!(b.H().euf is OeV)) {
     throw new OAg(sE(), (sE() + " can only appear at the top of the script."), b);
    }
   }
   OmV attributes = b.F.V();
   while (attributes.hv()) {
    OkU attribute = (OkU) attributes.hE();
    string name = attribute.A();
    string value = attribute.n();
    // The user attribute is matched by prefix, so any attribute name starting with user, in any
    // case, sets the user expression; any name not handled below throws.
    if (name.ToLower().StartsWith("user")) {
     userExpression = new OPJ(value, node);
    } else if (Omm.D(name, "role")) {
     roleExpression = new OPJ(value, node);
    } else if (Omm.D(name, "authtoken")) {
     authTokenExpression = new OPJ(value, node);
    } else if (Omm.D(name, "visibility")) {
     Q = !Omm.D(value, "local");
    } else if (Omm.D(name, "authscheme")) {
     authSchemeExpression = new OPJ(value, node);
    } else if (Omm.D(name, "method")) {
     methodExpression = new OPJ(value, node);
    } else {
     throw new OAg(sE(), ("Unknown attribute " + name + "."), b);
    }
   }
  }

  /// <summary>
  /// Built without a node, so node stays null and a stays 0; only non-empty user and role strings
  /// become expressions.
  /// </summary>
  public Oex(string b, string d, string e) {
   if (!Ore.A(b)) {
    userExpression = new OPJ(b, ((OPD) null));
   }
   if (!Ore.A(d)) {
    roleExpression = new OPJ(d, ((OPD) null));
   }
   filePath = e;
  }

  /// <summary>
  /// Only the block form runs anything here; children whose node has no handler are skipped.
  /// </summary>
  public void ai(OCJ b) {
   if (a == 1) {
    if (D(b)) {
     OmV children = node.p().V();
     while (children.hv()) {
      OPD child = (OPD) children.hE();
      OAf handler = (OAf) child.euf;
      if (handler != null) {
       handler.ai(b);
      }
     }
    } else if (elseBlock != null) {
     elseBlock.ai(b);
    }
   }
  }

  public bool D(OCJ b) {
   OCf context = OeU.hE();
   string requestMethod = context == null ? b.o().D("") : context.A().n();
   string allowedMethods = methodExpression == null ? null : methodExpression.c(b);
   if (allowedMethods != null) {
    bool methodAllowed = false;
    // The method list splits on commas, semicolons and whitespace. The loop stops at the first
    // entry that passes the wildcard check or the check against the request method, and with no
    // such entry the request is refused before identity is checked.
    string[] methods = Dft.z(allowedMethods, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true);
    if (methods != null && methods.Length > 0) {
     for (int n = 0; !methodAllowed && n < methods.Length; n++) {
      methodAllowed = (Dft.cT("*", methods[n]) || Dft.cU(requestMethod, methods[n]));
     }
    }
    if (!methodAllowed) {
     return false;
    }
   }
   bool authorized = false;
   string users = userExpression == null ? null : userExpression.c(b);
   string roles = roleExpression == null ? null : roleExpression.c(b);
   string[] roleList = SplitNames(roles);
   string[] tokens = authTokenExpression == null ? null : Dft.z(authTokenExpression.c(b), true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true);
   string user = null;
   string authToken = null;
   bool tokenFromUrl = false;
   // The token comes from the first request source that yields one, tried in this order. The
   // @-prefixed item sets tokenFromUrl only when that name appears past index 0 of the string from
   // q(), and a token found by S always sets it.
   if (context != null) {
    user = context.k();
    authToken = context.A().d(OrL.m);
    if (authToken == null) {
     authToken = context.A().d(OrL.O);
    }
    if (authToken == null) {
     authToken = context.A().d(OrL.G);
    }
    if (authToken == null) {
     authToken = context.A().n(("@" + OrL.x));
     tokenFromUrl = (context.A().q().IndexOf(("@" + OrL.x)) > 0);
    }
    if (authToken == null) {
     authToken = S(context);
     if (authToken != null) {
      tokenFromUrl = true;
     }
    }
   }
   // With no token from the request, the value from b.ewc is used instead.
   if (authToken == null) {
    authToken = b.ewc.eou;
   }
   // Listed users, then roles, then tokens are tried in turn, each only while the request is still
   // unauthorized; the user and role checks need a non-empty user.
   if (users != null && !Ore.A(user)) {
    authorized = Dft.cr(user, SplitNames(users));
   }
   if (roleList != null && !authorized && !Ore.A(user)) {
    foreach (string role in roleList) {
     if (context.W(role)) {
      authorized = true;
      break;
     }
    }
   }
   if (tokens != null && !authorized && !Ore.A(authToken)) {
    foreach (string token in tokens) {
     if (authToken.Equals(token)) {
      authorized = true;
      break;
     }
    }
   }
   // The remote calls run on a separate context built from b, whose copied ewc has M cleared.
   if (!authorized) {
    OCJ lookupContext = b.D(b.J(), b.ewi, b.ewm);
    lookupContext.ewc = Own.c(b.ewc);
    lookupContext.ewc.M = null;
    Okg connection = new Okr(lookupContext);
    string resourcePath = Ore.AG(filePath);
    string rootPath = Ore.AG(b.ewc.u);
    // The resource path is made relative to the root path only when the root occurs in it and is
    // shorter than it.
    if (resourcePath.IndexOf(rootPath) != -1 && rootPath.Length < resourcePath.Length) {
     resourcePath = Omm.w(resourcePath, rootPath.Length);
    }
    OLb[] results;
    OLb result;
    string success;
    // The first lookup runs only when OCU.ewt is set and a user is known, and it sends H as true.
    // If it does not approve, the user is dropped, so later steps rely on the Authorization header
    // or the token.
    if (!Dft.AF(OCU.ewt) && !Dft.AF(user)) {
     OLb input = connection.sW();
     input.@is(OrL.q, user);
     input.@is(OrL.n, "");
     input.@is(OrL.c, requestMethod);
     if (context != null) {
      input.@is(OrL.d, context.A().r());
     }
     input.@is(OrL.t, resourcePath);
     input.@is(OrL.x, authToken);
     input.@is(OrL.j, users);
     input.@is(OrL.Y, roles);
     input.@is(OrL.H, "true");
     results = connection.Gl(OCU.ewt, input, connection.sQ());
     if (results != null && results.Length > 0) {
      result = results[0];
      success = result.Fx(OrL.F);
      resultStatus = result.Fx(OrL.S);
      resultDetail = result.Fx(OrL.p);
      if (success != null && Omm.D(success, "true")) {
       authorized = true;
      }
     }
     if (!authorized) {
      user = null;
     }
    }
    if (!authorized) {
     string password = "";
     string loginUser = user;
     string scheme = "";
     if (context != null) {
      OPf headers = b.y("");
      string header = headers.D("Authorization");
      if (header != null && header.Length > 0) {
       // The header is split at spaces, and with at least two parts the first is the scheme. For
       // Basic, the value from Ore.Au is split at its first colon into user and password, and a
       // value with no colon keeps the whole string as the user with an empty password. Bearer
       // sends the literal user SSO with the credential as the password.
       string[] parts = Omm.M(header, " ");
       if (parts.Length > 1) {
        scheme = parts[0];
        string credentials = parts[1];
        if (scheme.ToLower().Equals("basic")) {
         loginUser = Ore.Au(credentials);
         int colon = loginUser.IndexOf(':');
         if (colon >= 0) {
          password = Omm.w(loginUser, (colon + 1));
          loginUser = Omm.H(loginUser, 0, colon);
         }
        } else if (scheme.ToLower().Equals("bearer")) {
         loginUser = "SSO";
         password = credentials;
        }
       }
      }
     }
     // Login runs only when OCU.ews is set and there is a user or a token. On success the user
     // becomes the context's user, which is replaced by the result's user when it is empty or when
     // Ore.c does not hold for the pair.
     if (!Dft.AF(OCU.ews) && !(Ore.A(loginUser) && Ore.A(authToken))) {
      OLb login = connection.sW();
      login.@is(OrL.q, loginUser);
      login.@is(OrL.r, password);
      login.@is(OrL.U, scheme);
      login.@is(OrL.x, authToken);
      login.@is(OrL.i, ("" + tokenFromUrl));
      results = connection.Gl(OCU.ews, login, connection.sQ());
      if (results != null && results.Length > 0) {
       result = results[0];
       success = result.Fx(OrL.F);
       resultStatus = result.Fx(OrL.S);
       resultDetail = result.Fx(OrL.p);
       if (success != null && Omm.D(success, "true")) {
        if (context != null) {
         user = context.k();
        }
        if (Ore.A(user)) {
         user = result.Fx(OrL.q);
        } else if (!Ore.c(user, result.Fx(OrL.q))) {
         user = result.Fx(OrL.q);
        }
       }
      }
     }
     // The second lookup repeats the first with H set to false and without the token field, and it
     // approves only on a true success value.
     if (!Dft.AF(OCU.ewt) && !(Ore.A(user) && Ore.A(authToken))) {
      OLb input = connection.sW();
      input.@is(OrL.q, user);
      input.@is(OrL.n, "");
      input.@is(OrL.c, requestMethod);
      if (context != null) {
       input.@is(OrL.d, context.A().r());
      }
      input.@is(OrL.t, resourcePath);
      input.@is(OrL.j, users);
      input.@is(OrL.Y, roles);
      input.@is(OrL.H, "false");
      results = connection.Gl(OCU.ewt, input, connection.sQ());
      if (results != null && results.Length > 0) {
       result = results[0];
       success = result.Fx(OrL.F);
       resultStatus = result.Fx(OrL.S);
       resultDetail = result.Fx(OrL.p);
       if (success != null && Omm.D(success, "true")) {
        authorized = true;
       }
      }
     }
    }
   }
   // The approved user is stored on the _rsb object taken from b.d.
   if (authorized && !Ore.A(user)) {
    OPe rsb = ((OPe) b.d.c("_rsb"));
    rsb.q = user;
   }
   // A challenge is sent only in the single-line form and only with a request context. The scheme
   // defaults to Basic, and each matching scheme adds its own WWW-Authenticate header; with no
   // user the status is 401, and with a known but refused user it is 403.
   if (a != 1 && !authorized && context != null) {
    OPf responseHeaders = b.y("");
    string challengeScheme = authSchemeExpression == null ? "Basic" : authSchemeExpression.c(b);
    if (Dft.cU(challengeScheme, "Basic")) {
     responseHeaders.ij("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
    }
    if (Dft.cU(challengeScheme, "NTLM")) {
     responseHeaders.ij("WWW-Authenticate", "NTLM");
    }
    if (Dft.cU(challengeScheme, "Negotiate")) {
     responseHeaders.ij("WWW-Authenticate", "Negotiate");
    }
    if (Dft.cU(challengeScheme, "Digest")) {
     responseHeaders.ij("WWW-Authenticate", "Digest");
    }
    OPf response = b.y("_response");
    if (Ore.A(user)) {
     response.ij("statuscode", "401");
     response.ij("statusdescription", "Unauthorized.");
     context.d().d(401, "Unauthorized.");
    } else {
     response.ij("statuscode", "403");
     response.ij("statusdescription", "Forbidden.");
     context.d().d(403, "Forbidden.");
    }
   }
   return authorized;
  }

  public string M() {
   return resultStatus;
  }

  public string o() {
   return resultDetail;
  }

  /// <summary>
  /// Only an OPm handler is kept as the else block; other nodes are ignored.
  /// </summary>
  public void am(OPD b) {
   if (b.euf is OPm) {
    node.L(b);
    elseBlock = (OPm) b.euf;
   }
  }

  /// <summary>
  /// Returns the text after @ in the first path segment past the base path that starts with @ and
  /// is longer than one character. It returns null for a null context, for a remainder of length
  /// one or less, and when no such segment exists; a lone @ segment is skipped.
  /// </summary>
  public static string S(OCf b) {
   if (b == null) {
    return null;
   }
   string token = null;
   string path = b.A().L();
   string basePath = b.A().v();
   string remainder = Omm.w(path, basePath.Length);
   if (remainder.Length > 1) {
    foreach (string segment in Omm.M(remainder, "/")) {
     if (segment.StartsWith("@") && segment.Length > 1) {
      token = Omm.w(segment, 1);
      break;
     }
    }
   }
   return token;
  }

  /// <summary>
  /// Names split on commas, semicolons, tabs and newlines but not on spaces, and empty input per
  /// Dft.AF gives null. When the input contains a backslash, each result from Dft.o is placed right
  /// after its name, so names and alternates take turns in the array.
  /// </summary>
  private static string[] SplitNames(string b) {
   if (Dft.AF(b)) {
    return null;
   }
   string[] names = Dft.z(b, true, new char[] { ',', ';', '\t', '\n' }, true, true);
   if (b.IndexOf('\\') < 0) {
    return names;
   }
   string[] alternates = Dft.o(b, true, new char[] { ',', ';', '\t', '\n' }, true, true, true);
   string[] result = new string[names.Length + alternates.Length];
   for (int h = 0; h < names.Length && h < alternates.Length; h++) {
    result[(h * 2)] = names[h];
    result[((h * 2) + 1)] = alternates[h];
   }
   return result;
  }

  public string sE() {
   return keywordName;
  }

  /// <summary>
  /// Handles the block form only; a target that is not an Ork gets just the keyword name.
  /// </summary>
  public void aK(OrA b) {
   if (a == 0) {
    throw new Dxx(OLf.M(sE(), "compile"), "The file RSBRestrictKeyWord only should be compiled via RSBRootKeyWord.");
   }
   if (b is Ork) {
    CompileBlock((Ork) b);
   } else {
    b.k(sE());
   }
  }

  /// <summary>
  /// Emits an if statement around the isAuthorized call of a constructed RSBRestrictKeyWord, then
  /// each child's code, an optional else branch and the closing brace. The argument order here must
  /// match the one in CompileInit.
  /// </summary>
  private void CompileBlock(Ork b) {
   if (node != null) {
    b.X(node).y();
   }
   b.R("if (");
   object[] arguments = new object[] { sE(), a, userExpression, roleExpression, authTokenExpression, Q, authSchemeExpression, methodExpression, "getFileBeingParsed()" };
   b.e("RSBRestrictKeyWord", arguments).R(".isAuthorized(");
   b.H().R(")) {").y().D();
   OmV children = node.p().V();
   while (children.hv()) {
    OPD child = (OPD) children.hE();
    OAf handler = (OAf) child.euf;
    if (handler != null) {
     handler.aK(b);
    }
   }
   if (elseBlock != null) {
    b.S().R("} else {").y().D();
    elseBlock.aK(b);
   }
   b.S().R("}").y();
  }

  /// <summary>
  /// Handles the single-line form only; for an Ork target it returns the emitted expression, and
  /// otherwise it returns null.
  /// </summary>
  public string J(OrA b) {
   if (a == 1) {
    throw new Dxx(OLf.M(sE(), "compile"), "The block RSBRestrictKeyWord only should not be compiled via compileInit.");
   }
   if (b is Ork) {
    return CompileInit((Ork) b);
   }
   b.k(sE());
   return null;
  }

  private string CompileInit(Ork b) {
   if (node != null) {
    b.X(node).y();
   }
   object[] arguments = new object[] { sE(), a, userExpression, roleExpression, authTokenExpression, Q, authSchemeExpression, methodExpression, "getFileBeingParsed()" };
   string result = b.J("RSBRestrictKeyWord", arguments);
   b.X();
   return result;
  }

  /// <summary>
  /// Replaces the file path that D uses to derive the resource path.
  /// </summary>
  public void A(string b) {
   filePath = b;
  }
  /// <summary>
  /// Descriptor holding the restrict keyword name together with its prefixed forms.
  /// </summary>
  internal static OLf F = new OLf("restrict", "rsb:restrict", "api:restrict", "arc:restrict", new string[0]);
 }
}
