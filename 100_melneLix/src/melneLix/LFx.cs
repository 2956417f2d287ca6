/*
 * Implements LDAP directory operations (modify, modify RDN, password reset and search) as handlers
 * whose WJ method takes an LTv request, creates an Hn object m bound to the handler, passes
 * request values to it, and reports the outcome back onto the request. The modify, modify-RDN and
 * password handlers write resultcode, result and a success flag taken from m.t() and m.j().
 * LdapAdoStoredProc picks one handler by the Operation name, copies connection settings onto a
 * result request through LdapConnectionAttributes, runs a preprocess hook, and then chains to the
 * handler or finishes directly. CreateTableFromSchemaProc overrides that hook to turn an
 * objectClass definition into a table script.
 */
using System;

namespace melneLix {
  ////////////////////////////////////////////////////////////
  // LdapModifyProc
  ////////////////////////////////////////////////////////////
  internal class LdapModifyProc
    : Lqz, Hy {
    /// <summary>
    /// Returns the descriptor for this operation; the trailing # on attrType, attrValue,
    /// attrEncoding and attrModOp marks the numbered inputs that WJ reads as attrType#1, attrType#2
    /// and so on.
    /// </summary>
    public String mb() {
      String info = "<rsb:info desc='Perform an LDAP modify operation on the entry specified by DN.'>" + j
        + "<input name=authdn        desc='The DN with which to bind to the server.  This DN should have permissions to modify attributes.' source=ldap_admindn required=true/>"
        + "<input name=password      desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true />"
        + "<input name=dn            desc='The DN of the entry to be modified on the server (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true />"
        + "<input name=attrType#     desc='The attribute type to be modified.' required=true />"
        + "<input name=attrValue#    desc='The new attribute value for the attribute specified in attribute type.'  required=true />"
        + "<input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true />"
        + "<input name=attrModOp#    desc='The modification to perform on the attribute specified in attrtype.  Accepted values are ADD, DELETE, or REPLACE.' values='ADD,DELETE,REPLACE' required=true  default='ADD'/>"
        + "<output name=success      desc='Indicates whether the attributes were modified successfully or not.'/>"
        + "</rsb:info>";
      return info;
    }

    /// <summary>
    /// Runs one modify request: each numbered attribute group is passed to m, then the dn goes to
    /// m.K and m.BB is called, and the outcome from m.t() and m.j() is written back onto req.
    /// </summary>
    public void WJ(LTv req) {
      ((Lqo)this).e = req;

      // A new Hn bound to this handler is created on every call, before any of the m calls below.
      this.m = new Hn(this);

      // The operation name is kept in cfv and passed to N; N and v both run before the attribute
      // loop starts.
      this.cfv = "modify";
      this.N(this.cfv);
      this.v();

      // Input groups are numbered from 1, while the indexes passed to m.B and m.E in the BASE64
      // branch are zero-based, hence attrModificationCount - 1.
      int attrModificationCount = 1;
      int ldapModOp;
      String attrModString;

      // The do-while handles index 1 unconditionally and then continues while attrType# for the
      // next index is non-null; with attrType#1 and attrType#2 present and attrType#3 null, it
      // runs twice.
      do {
        ldapModOp = 0;

        // The operation text is upper-cased, so add, Add and ADD all select code 0; DELETE gives 1
        // and REPLACE gives 2, and any other text leaves the code at the 0 set at the top of the
        // iteration.
        attrModString = req.Ol("attrModOp#" + attrModificationCount).ToUpper();
        if (attrModString.Equals("ADD"))
        {
          ldapModOp = 0;
        }
        else if (attrModString.Equals("DELETE"))
        {
          ldapModOp = 1;
        }
        else if (attrModString.Equals("REPLACE"))
        {
          ldapModOp = 2;
        }

        // The encoding match is exact and case-sensitive: only BASE64 takes the byte path, where
        // the value goes through Lfg.YO and is set by index; every other encoding, including UTF8,
        // uses the three-argument m.E with the raw string.
        if ("BASE64".Equals(req.Ol("attrEncoding#" + attrModificationCount)))
        {
          m.u(req.Ol("attrType#" + attrModificationCount));
          m.B(attrModificationCount - 1, Lfg.YO(req.Ol("attrValue#" + attrModificationCount)));
          m.E(attrModificationCount - 1, ldapModOp);
        }
        else
        {
          m.E(req.Ol("attrType#" + attrModificationCount), req.Ol("attrValue#" + attrModificationCount), ldapModOp);
        }
        attrModificationCount++;
      } while (req.Ol("attrType#" + attrModificationCount) != null);

      // The target dn is supplied only after every attribute group has been passed, and m.BB
      // follows it.
      m.K(req.Ol("dn"));
      m.BB();

      this.w();
      // Success is set only when m.t() returns 0; that same number is published as resultcode.
      if (m.t() == 0)
      {
        this.n = true;
      }

      // resultcode, result and success are stored before P runs and before the message below,
      // whose error branch reads resultcode and result back through req.Oe().GetAttr.
      req.mS("resultcode", "" + m.t());
      req.mS("result", m.j());
      req.mS("success", "" + n);
      this.P();

      if (n == true)
        req.mx("Entry modified successfully.", null);
      else
        req.mx("Error " + req.Oe().GetAttr("resultcode") + ": " + req.Oe().GetAttr("result"), null);
    }
  }

  ////////////////////////////////////////////////////////////
  // LdapModifyRdnProc
  ////////////////////////////////////////////////////////////
  internal class LdapModifyRdnProc
    : Lqz, Hy {
    /// <summary>
    /// Returns the descriptor for the rename; of its inputs, only dn and newRDN are read directly
    /// by WJ.
    /// </summary>
    public String mb() {
      String info = "<rsb:info desc='Perform an LDAP modify RDN operation on the entry specified by DN.'>" + j
        + "<input name=authdn      desc='The DN with which to bind to the server.  This DN should have permissions to modify.' source=ldap_admindn required=true/>"
        + "<input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true/>"
        + "<input name=dn          desc='The DN of the entry to perform an LDAP ModifyRDN operation on (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true/>"
        + "<input name=newRDN      desc='The new RDN for the entry specified by DN (ex: cn=RenamedEntry).' required=true/>"
        + "<output name=modified   desc='Boolean type response on whether or not the RDN was modified successfully.'/>"
        + "</rsb:info>";
      return info;
    }

    /// <summary>
    /// Uses the same setup as the modify handler but with the name modifyrdn, passing dn to m.K and
    /// newRDN to m.Et; no m.BB call follows here.
    /// </summary>
    public void WJ(LTv req) {
      ((Lqo)this).e = req;
      this.m = new Hn(this);

      this.cfv = "modifyrdn";
      this.N(this.cfv);
      this.v();

      m.K(req.Ol("dn"));
      m.Et(req.Ol("newRDN"));

      this.w();
      if (m.t() == 0)
      {
        this.n = true;
      }

      // The outcome is published under modified rather than success, matching the output named in
      // the descriptor.
      req.mS("resultcode", "" + m.t());
      req.mS("result", m.j());
      req.mS("modified", "" + n);
      this.P();

      // The failure text takes resultcode and result from req.Oe() after they have been stored
      // above, giving for example unsuccessful with code N: text.
      req.mx("The modification was " + (n?"successful":("unsuccessful with code " + req.Oe().GetAttr("resultcode") + ": " + req.Oe().GetAttr("result"))) + ".", null);
    } // call
  } // LdapModifyRdnProc

  ////////////////////////////////////////////////////////////
  // LdapSetPasswordProc
  ////////////////////////////////////////////////////////////
  internal class LdapSetPasswordProc
    : Lqz, Hy {
    /// <summary>
    /// Returns the descriptor for the password reset; LdapAdoStoredProc fills admindn and dn from
    /// adminuser and user before chaining to this handler.
    /// </summary>
    public String mb() {
      String info = "<rsb:info desc='Resets the password of a specific user specified by DN.  Use ChangePassword instead if the current password is to be authenticated first.  Note:  AD will require SSL for this to work.'>" + j
        + "<input name=admindn          desc='An Administrator account or DN with which to bind to the server.' source=ldap_admindn required=true/>"
        + "<input name=adminpassword    desc='An Administrator account password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true />"
        + "<input name=dn               desc='The DN of the account to be modified on the server (ex: Domain\\BobF or cn=Bob F,ou=Employees,dc=Domain).' required=true />"
        + "<input name=newpassword      desc='The new password for the user specified by dn.' required=true />"
        + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
        + "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>"
        + "<output name=success         desc='Indicates whether the attributes were modified successfully or not.'/>"
        + "</rsb:info>";
      return info;
    }

    /// <summary>
    /// Resets a password by giving m a single unicodePwd value at index 0 with operation code 2,
    /// the same code the modify handler uses for REPLACE, then supplying dn and calling m.BB.
    /// </summary>
    public void WJ(LTv req) {
      ((Lqo)this).e = req;
      this.m = new Hn(this);
      this.cfv = "setpassword";
      this.N(this.cfv);
      this.v();

      // The new password is wrapped in double quotes and encoded with Encoding.Unicode, which is
      // UTF-16 little-endian; for newpassword abc the text is five characters including the quotes
      // and yields ten bytes.
      String newPasswd = "\"" + req.Ol("newpassword") + "\"";
      byte[] pwdBytes = null;
      try {
        pwdBytes = System.Text.Encoding.Unicode.GetBytes(newPasswd);
      } catch (Exception) {
        // The message text passed here has a translation entry in LdapMessages, so it must keep
        // this exact wording.
        throw LdapMessages.Error("Ldap Reset Password Exception", "The password text can't be encoded to UTF-16LE bytes.");
      }
      // Attribute name, bytes and operation are given in that order against index 0, in the same
      // pattern as the BASE64 path of the modify loop.
      m.u("unicodePwd");
      m.t(0, pwdBytes);
      m.E(0, 2);
      m.K(req.Ol("dn"));
      m.BB();

      this.w();
      if (m.t() == 0)
      {
        this.n = true;
      }

      req.mS("resultcode", "" + m.t());
      req.mS("result", m.j());
      req.mS("success", "" + n);
      this.P();

      // The failure text uses the LDAP Code/Description template filled from m.t() and m.j(); both
      // this template and the success text have entries in LdapMessages.
      req.mx((n?"Password modified successfully":Lfg.fh("LDAP Code: {0}. Description: {1}", new string[] { "" + m.t(), m.j() })), null);
    }
  }

  ////////////////////////////////////////////////////////////
  // LdapSearchEntriesProc
  ////////////////////////////////////////////////////////////
  internal class LdapSearchEntriesProc
    : Lqz, Hy {
    /// <summary>
    /// Returns the descriptor for the search; the numbered pairs pushDataFormat#/pushDataFormatCol#
    /// and encodingType#/encodingCol# are checked as pairs in WJ.
    /// </summary>
    public String mb() {
      String info = "<rsb:info desc='Search the directory server using the base object specified in dn, using filter.'>" + j
        + "<input name=authdn             desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn />"
        + "<input name=password           desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password />"
        + "<input name=dn                 desc='The path on the server to perform the search operation on.  Leaving this attribute empty will cause the operation to do a DSE Search (Directory Specific Entries).' default='' />"
        + "<input name=filter             desc='The filter to use for searching.'  required=true default='objectClass=*'/>"
        + "<input name=sortAttributes     desc='The string of attribute names to sort on. Example: age -cn' />"
        + "<input name=limitAttributes#   desc='Limits search results so only the specified attributes will be returned.' />"
        + "<input name=returnValues       desc='Whether or not to return attribute values, or just the attribute name.' values='TRUE,FALSE' default='TRUE'/>"
        + "<input name=scope              desc='Controls the scope of LDAP search operations. Values can be BASEOBJECT, SINGLELEVEL, WHOLESUBTREE.' values='BASEOBJECT,SINGLELEVEL,WHOLESUBTREE' default='BASEOBJECT' required=true/>"
        + "<input name=pageSize           desc='The maximum number of results per page. This is done internally, and simply determines how many records get returned by the server at a time.  A value of 0 will attempt to get all the records back in a single page.' default='250' />"
        + "<input name=sizeLimit          desc='Maximum number of entries that can be returned by the next search operation.  A value of 0 means that no size limits are in effect for the search.' default='0'/>"
        + "<input name=timeLimit          desc='A time limit for the next search operation (in seconds).  A value of 0 means that no time limits are in effect for the search.' default='0'/>"
        + "<input name=pushDataFormat#    desc='The format to push the data in.' options='HASH,DELIMITED,BYCOLUMN'/>"
        + "<input name=pushDataFormatCol# desc='The corresponding columnName for the pushDataFormat.' />"
        + "<input name=encodingType#      desc='The encoding type of the corresponding encodingColumn' options='BASE64,UTF8' />"
        + "<input name=encodingCol#       desc='The encoding column of the corresponding encodingType' />"
        + "<input name=delimiter          desc='If pushing data as delimited, this sets the delimiter character' default=';' />"
        + "<output name=*                 desc='Attribute values.  If there is more than one value, the attribute names are followed by an index that specifies their position in the value list.'/>"
        + "<output name=dn                desc='The Distinguished Name of the entry.'/>"
        + "</rsb:info>";
      return info;
    }
    
    /// <summary>
    /// Configures and runs a search: dn, scope, per-column push formats and encodings, limits, sort
    /// order, returned attributes and the filter are passed to m or stored in fields, and m.EB
    /// receives the filter last, before h, w and P run.
    /// </summary>
    public void WJ(LTv req) {
      ((Lqo)this).e = req;

      this.m = new Hn(this);

      this.cfv = "search";
      this.N(this.cfv);
      this.v();

      m.K(req.Ol("dn"));

      /* SCOPE */
      String scopeString = Lfg.u(req.Ol("scope").ToLower(), "");
      if (scopeString.Equals("singlelevel"))
      {
        m.N(1);
      }
      else if (scopeString.Equals("wholesubtree"))
      {
        m.N(2);
      }
      else // default to the base object scope
      {
        m.N(0);
      }

      /* DELIM OPTIONS */
      if (req.OI("pushDataFormat") > 0)
      {
        // Push formats are built only when at least one is given, and the two numbered lists must
        // have equal OI values or the call throws before any format is stored.
        if (req.OI("pushDataFormat") != req.OI("pushDataFormatCol"))
        {
          throw LdapMessages.Error("LDAP Search Entries Exception", "pushDataFormat and pushDataFormatCol must be the same length.");
        }

        this.cfz = new LCq();

        for (int i = 0; i < req.OI("pushDataFormat"); i++)
        {
          // Column names are lower-cased before being passed as keys to cfz.B, with the matching
          // format as the value.
          cfz.B(req.mA("pushDataFormatCol", i).ToLower(), req.mA("pushDataFormat", i));
        }
      }

      /* Encoding OPTIONS */
      if (req.OI("encodingType") > 0)
      {
        if (req.OI("encodingType") != req.OI("encodingCol"))
        {
          throw LdapMessages.Error("LDAP Search Entries Exception", "encodingType and encodingCol must be the same length.");
        }

        this.M = new LCq();

        for (int i = 0; i < req.OI("encodingType"); i++)
        {
          // M is filled the same way as cfz, keyed by the lower-cased encodingCol with
          // encodingType as the value.
          this.M.B(req.mA("encodingCol", i).ToLower(), req.mA("encodingType", i));
        }
      }


      // All three limits are read through Lfg.c with the ldap:search context; sizeLimit is kept in
      // the cfw field, while the time limit and page size stay local and go to m.R and m.s.
      int timeLimit = Lfg.c(req, "timeLimit", "ldap:search");
      int pageSize = Lfg.c(req, "pagesize", "ldap:search");
      cfw = Lfg.c(req, "sizeLimit", "ldap:search");

      String sortAttrs = Lfg.u(req.Ol("sortAttributes"), "");
      String filter = Lfg.u(req.Ol("filter"), "");

      m.P(sortAttrs);
      m.R(timeLimit);
      m.s(pageSize);
      // returnValues goes through Lfg.o with true as its second argument, matching the descriptor
      // default of TRUE.
      m.i(Lfg.o(req.Ol("returnValues"), true));

      // The header call, one tab-terminated call per limitAttributes value and the closing empty
      // call build the attribute list passed to this.g at level 3; each value is also handed to
      // m.u.
      this.g("LDAP Search: LimitAttributes: ", 3, true, false, true);
      for (int i = 0; i < req.OI("limitAttributes"); i++)
      {
        m.u(req.mA("limitAttributes", i));
        this.g(req.mA("limitAttributes", i) + "\t", 3, false, false, false);
      }
      this.g("", 3, true, false, false);

      // The summary line echoes filter, sort, page size, size limit and time limit with the values
      // computed above, before m.EB receives the filter.
      this.g("LDAP Search: Filter='" + filter + "' Sort='" + sortAttrs + "' PageSize='" + pageSize + "' SearchSize='"  + cfw + "' TimeLimit='" + timeLimit + "'", 3, true, false, true);
      m.EB(filter);
      this.h();

      this.w();
      if (m.t() == 0)
      {
        this.n = true;
      }

      this.P();
    }

    internal LCf foundValues = new LCf();
  }

  ////////////////////////////////////////////////////////////
  // LdapConnectionAttributes
  ////////////////////////////////////////////////////////////
  internal class LdapConnectionAttributes {
    /// <summary>
    /// Copies connection settings from the _connection object of the language.service into
    /// queryRequest, each one only when Lfg.YB returns false for its value, under the lower-case
    /// names the handlers' descriptors use (User becomes authdn, Server becomes server, and so on).
    /// </summary>
    public static void CopyConnectionAttributes(LTv req, Lug queryRequest) {
      LDD sp = (LDD)req.OT("language.service");
      Lug connection = sp.On("_connection");

      if (!Lfg.YB(connection.GetAttr("User")))
      {
        queryRequest.SetAttr("authdn", connection.GetAttr("User"));
      }
      if (!Lfg.YB(connection.GetAttr("Password")))
      {
        queryRequest.SetAttr("password", connection.GetAttr("Password"));
      }
      if (!Lfg.YB(connection.GetAttr("Server")))
      {
        queryRequest.SetAttr("server", connection.GetAttr("Server"));
      }
      if (!Lfg.YB(connection.GetAttr("Port")))
      {
        queryRequest.SetAttr("port", connection.GetAttr("Port"));
      }
      if (!Lfg.YB(connection.GetAttr("Version")))
      {
        queryRequest.SetAttr("version", connection.GetAttr("Version"));
      }
      if (!Lfg.YB(connection.GetAttr("BaseDN")))
      {
        queryRequest.SetAttr("basedn", connection.GetAttr("BaseDN"));
      }
      if (!Lfg.YB(connection.GetAttr("Schema")))
      {
        queryRequest.SetAttr("schema", connection.GetAttr("Schema"));
      }
      if (!Lfg.YB(connection.GetAttr("PageSize")))
      {
        queryRequest.SetAttr("pagesize", connection.GetAttr("PageSize"));
      }
      if (!Lfg.YB(connection.GetAttr("Scope")))
      {
        // Scope is written with its capital S, unlike the other copied names.
        queryRequest.SetAttr("Scope", connection.GetAttr("Scope"));
      }
      if (!Lfg.YB(connection.GetAttr("FollowReferrals")))
      {
        queryRequest.SetAttr("followreferrals", connection.GetAttr("FollowReferrals"));
      }

      if (!Lfg.YB(connection.GetAttr("UseManagedSecurityAPI")))
      {
        // UseManagedSecurityAPI is normalised through Lfg.o with a false fallback and written as
        // the upper-cased Lfg.YF text rather than copied as given.
        bool useManagedSecAPI = Lfg.o(connection.GetAttr("UseManagedSecurityAPI"), false);
        queryRequest.SetAttr("usemanagedsecurityAPI", Lfg.YF(useManagedSecAPI).ToUpper());
      }

      if (!Lfg.YB(connection.GetAttr("AuthMechanism")))
      {
        queryRequest.SetAttr("authmechanism", connection.GetAttr("AuthMechanism"));
      }

      if (!Lfg.YB(connection.GetAttr("ConnectionObject")))
      {
        queryRequest.SetAttr("connectionobject", connection.GetAttr("ConnectionObject"));
      }

      //Copy all Directory Dependent Attributes
      Lfg.fv(queryRequest, connection);
    }
  }

  ////////////////////////////////////////////////////////////
  // LdapAdoStoredProc
  ////////////////////////////////////////////////////////////
  internal class LdapAdoStoredProc
    : Hy
    , qa {
    /// <summary>
    /// Returns a descriptor with wildcard inputs and outputs, since the inputs depend on which
    /// operation is dispatched.
    /// </summary>
    public String mb() {
      Lvy sb = new Lvy();
      sb.VS("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>");
      sb.VS("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.VS("<output name='id'             desc='Id of the returned entity.' />");
      sb.VS("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.VS("</rsb:info>");

      return sb.ToString();
    }

    /// <summary>
    /// Dispatches by the Operation value: the matching handler is created, connection settings are
    /// copied onto the result request, adminuser and user are mapped to admindn and dn, and
    /// preprocess runs before the call either finishes directly or chains to the handler with this
    /// as the third argument.
    /// </summary>
    public void WJ(LTv request) {
      // spName and req are reset on each call; req must be set before preprocess, because the
      // CreateTableFromSchemaProc override writes its Script through this.req.
      spName = "";
      req = request;
      Lug resultRequest = request.Om();  // Using the result request here, since the requests differ.
      resultRequest.CopyFrom(request.OJ());

      spName = request.Ol("Operation");

      // Operation names are compared with LvS.v in this order; an unmatched name throws before any
      // attribute is copied, with the name filling the {0} of a message that has a translation in
      // LdapMessages.
      if (LvS.v(spName, "ldapAuthenticate"))
      {
        sp2ChainTo = new LxL();
      }
      else if (LvS.v(spName, "ldapChangePassword"))
      {
        sp2ChainTo = new LxD();
      }
      else if (LvS.v(spName, "CreateTableFromSchema"))
      {
        sp2ChainTo = new CreateTableFromSchemaProc();
      }
      else if (LvS.v(spName, "ldapSearchEntries"))
      {
        sp2ChainTo = new LdapSearchEntriesProc();
      }
      else if (LvS.v(spName, "ldapResetPassword"))
      {
        sp2ChainTo = new LdapSetPasswordProc();
      }
      else {
        throw LdapMessages.Error("LDAP ADO StoredProcedures", "The operation {0} has not been mapped.", spName);
      }

      // Copying happens before the mappings below, so admindn and dn are overwritten whenever
      // adminuser or user are set on the result request.
      LdapConnectionAttributes.CopyConnectionAttributes(request, resultRequest);
      if (!Lfg.YB(resultRequest.GetAttr("AdminUser"))) {
        resultRequest.SetAttr("admindn", resultRequest.GetAttr("adminuser"));
      }

      if (!Lfg.YB(resultRequest.GetAttr("user"))) {
        resultRequest.SetAttr("dn", resultRequest.GetAttr("user"));
      }

      this.preprocess(resultRequest);

      // If we are creating a table:
      if (spName.Equals("CreateTableFromSchema"))
      {
        // For CreateTableFromSchema no handler is invoked; this exact, case-sensitive name check
        // ends the call with req.On() right after preprocess, while every other mapped name goes
        // to request.er.
        this.req.On();
      }
      else
      {
        request.er(sp2ChainTo, resultRequest, this);
      }
    } // call

    /// <summary>
    /// Runs postprocess on the given result and only then calls req.On(), so an override sees the
    /// result before the request is finished.
    /// </summary>
    public void Wq(Lug xLOResult) {
      this.postprocess(xLOResult);
      this.req.On();
    }
    
    /// <summary>
    /// Empty hook; subclasses override it to read or change the result request before dispatch.
    /// </summary>
    protected internal virtual void preprocess(Lug xLOResult) {
    }

    /// <summary>
    /// Empty hook, run by Wq before req.On().
    /// </summary>
    protected internal virtual void postprocess(Lug xLOResult) {
    }

    /// <summary>
    /// The request from the latest WJ call, used by Wq and by preprocess overrides.
    /// </summary>
    protected internal LTv req;
    protected internal String spName;
    protected internal Hy sp2ChainTo;
  } // LdapAdoStoredProc

  ////////////////////////////////////////////////////////////
  // CreateTableFromSchemaProc
  ////////////////////////////////////////////////////////////
  internal class CreateTableFromSchemaProc
    : LdapAdoStoredProc {
    /// <summary>
    /// Parses the schema text as an LDAP objectClass definition, e.g. ( NAME 'person' SUP top MUST
    /// ( sn $ cn ) MAY ( telephoneNumber ) ), and stores the generated table script under Script on
    /// req; a missing schema or NAME throws before anything is written.
    /// </summary>
    protected internal override void preprocess(Lug xLOResult) {
      // Make sure schema exists
      if (Lfg.YB(xLOResult.GetAttr("schema")))
      {
          throw LdapMessages.Error("CreateTableFromSchemaException", "The schema must be included as input.");
      }

      // Process the schema
      string ruleString = xLOResult.GetAttr("schema");

      // Defaults
      string rwTableName = "";
      string rwDescription = "";
      string rwSuperclass = "";

      string[] requiredAttributes = null;
      string[] optionalAttributes = null;
      int offset = 0;
      string currentStep = "";

      // See if NAME exists and parse rwTableName
      if (ruleString.IndexOf(nameTag) < 0)
      {
        throw LdapMessages.Error("CreateTableFromSchemaException", "The schema element NAME is required.");
      }

      // offset lands just past NAME ' because the tag includes the quote; the next quote in the
      // step is the end bound, giving person in the example.
      offset = ruleString.IndexOf(nameTag) + nameTag.Length;
      currentStep = LvS.X(ruleString, offset);
      rwTableName = LvS.B(currentStep, 0, currentStep.IndexOf("'")).Trim();
  
      //  See if DESC exists and parse rwDescription
      if (ruleString.IndexOf(descTag) > 0)
      {
        // DESC, SUP, MUST and MAY are each parsed only when their IndexOf is above 0, so a tag at
        // position 0 counts as absent, while NAME is accepted at any position.
        offset = ruleString.IndexOf(descTag) + descTag.Length;
        currentStep = LvS.X(ruleString, offset);
        rwDescription = LvS.B(currentStep, 0, currentStep.IndexOf("'")).Trim();
      }

      // See if SUP exists and parse rwSuperclass
      if (ruleString.IndexOf(supTag) > 0)
      {
        offset = ruleString.IndexOf(supTag) + supTag.Length;
        currentStep = LvS.X(ruleString, offset);
        // The superclass ends at the first space or the first newline in the step, whichever this
        // comparison selects; in the example the space after top ends it.
        if (currentStep.IndexOf(" ") < currentStep.IndexOf("\n"))
        {
            rwSuperclass = LvS.B(currentStep, 0, currentStep.IndexOf(" ")).Trim();
        }
        else
        {
            rwSuperclass = LvS.B(currentStep, 0, currentStep.IndexOf("\n")).Trim();
        }
      }
  
      // See if MUST exists and parse requiredAttributes
      if (ruleString.IndexOf(mustTag) > 0)
      {
        offset = ruleString.IndexOf(mustTag) + mustTag.Length;
        currentStep = LvS.X(ruleString, offset);
        // By default the required list runs up to the MAY tag in the whole string; when the list
        // opens with a parenthesis, offset skips it and the first ) in the whole string becomes
        // the end, which is also the end when there is no MAY.
        int endIndex = ruleString.IndexOf(mayTag);
        if (currentStep.StartsWith("("))
        {
          offset++;
          endIndex = ruleString.IndexOf(")");
        } else if (endIndex < 0)
        {
          endIndex = ruleString.IndexOf(")");
        }
        currentStep = LvS.B(ruleString, offset, endIndex);
        // Lfg.E receives the list with the delimiter string " $"; any $ left in an item is removed
        // when the item is written below.
        requiredAttributes = Lfg.E(currentStep, true, " $");
      }
  
      // See if MAY exists and parse optionalAttributes
      if (ruleString.IndexOf(mayTag) > 0)
      {
        offset = ruleString.IndexOf(mayTag) + mayTag.Length;
        currentStep = LvS.X(ruleString, offset);

        // For MAY, offset skips an opening parenthesis and the end is the first ) within the step
        // itself, unlike the MUST branch, which searches the whole string.
        if (currentStep.StartsWith("("))
        {
          offset++;
        }

        currentStep = LvS.X(ruleString, offset);
        int endIndex = currentStep.IndexOf(")");
        currentStep = LvS.B(currentStep, 0, endIndex);
        optionalAttributes = Lfg.E(currentStep, true, " $");
      }

      // The script is built in this order: header with the table name, optional description and
      // superclass banner, five fixed key columns, one line per MUST and per MAY attribute, then
      // fixed GET, POST, MERGE and DELETE script blocks.
      Lvy writer = new Lvy();
      writer.VS("");

      // Beginning of an Odbc schema for our table
      writer.VS("  <rsb:info title=\"" + rwTableName
          + "\" description=\"Create, retrieve, update, and delete "
          + rwTableName + " entries in LDAP.\">\n");

      // Provide the original description, if it exists
      if (!Lfg.YB(rwDescription)) {
        writer.VS("    <!-- Schema Description of " + rwTableName
            + ": " + rwDescription + " -->\n");
      }

      // Provide the superclass, if it exists
      if (!Lfg.YB(rwSuperclass)) {
        // The banner appears only when SUP was found; it tells the user to copy the parent's
        // columns, since they are not generated here.
        writer.VS("    <!-- ********************************************************************************"
            + Lfg.t(rwSuperclass, ".", "*")
            + " -->\n");
        writer.VS("    <!-- *Parent column definitions from the schema for "
            + rwSuperclass
            + " are inherited by this object.* -->\n");
        writer.VS("    <!-- *Please copy these columns from the table generated from the "
            + rwSuperclass + " schema.        * -->\n");
        writer.VS("    <!-- ********************************************************************************"
            + Lfg.t(rwSuperclass, ".", "*")
            + " -->\n");
      }

      // Required basic fields
      writer.VS("\n    <!-- Required Columns -->\n");
      writer.VS( "    <attr name=\"Id\"          xs:type=\"string\" readonly=\"true\"  key=\"true\"       desc=\"The full distinguished name.\" />\n");
      writer.VS( "    <attr name=\"DN\"          xs:type=\"string\" readonly=\"true\"  key=\"true\"       desc=\"The full distinguished name.\" />\n");
      writer.VS( "    <attr name=\"RDN\"         xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The relative distinguished name.\"/>\n");
      writer.VS( "    <attr name=\"BaseDN\"      xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The base distinguished name.\" />\n");
      writer.VS( "    <attr name=\"ObjectClass\" xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The objectClass of the entity.\" />");

      // Required elements (MUST)
      writer.VS("\n    <!-- " + rwTableName + " Required Attributes -->\n");
      if (requiredAttributes != null)
      {
        string attribute;
        for (int i = 0; i < requiredAttributes.Length; i++)
        {
          attribute = requiredAttributes[i].Replace("$", "").Trim();

          // Check dataFormat:
          if (isMultiValue(attribute))
          {
            // Names in multiValueCols are upper-cased in full, so cn becomes CN; other names are
            // rebuilt from LvS.B(attribute, 0, 1) upper-cased plus LvS.X(attribute, 1). Both forms
            // are then wrapped in double quotes.
            attribute = "\"" + attribute.ToUpper() + "\"";
          } else {
            attribute = "\"" + LvS.B(attribute, 0, 1).ToUpper()
              + LvS.X(attribute, 1) + "\"";
          }

          // Padding
          for (int j = attribute.Length; j < 30; attribute = attribute + " ", j++) ;

          // The padding loop above appends spaces until the quoted name is 30 characters, so "CN"
          // (4 characters with its quotes) gets 26 spaces; the padded text is reused inside desc
          // as well.
          writer.VS("    <attr name=" + attribute
              + "other:dataFormat=\"delimitedData\" xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The required attribute " + attribute + " for the " + rwTableName + " objectClass.\"/>\n");
        }
      }

      // Optional elements (MAY)
      writer.VS("\n    <!-- " + rwTableName + " Optional Attributes -->\n");
      if (optionalAttributes != null)
      {
        string attribute;
        for (int i = 0; i < optionalAttributes.Length; i++)
        {
          // Optional attributes are cleaned, cased and padded exactly like the required ones; only
          // the heading comment and the word optional in desc differ.
          attribute = optionalAttributes[i].Replace("$", "").Trim();

          // Check dataFormat:
          if (isMultiValue(attribute))
          {
            attribute = "\"" + attribute.ToUpper() + "\"";
          } else {
            attribute = "\"" + LvS.B(attribute, 0, 1).ToUpper()
                + LvS.X(attribute, 1) + "\"";
          }

          // Padding
          for (int j = attribute.Length; j < 30; attribute = attribute + " ", j++) ;

          writer.VS("    <attr name=" + attribute + "other:dataFormat=\"delimitedData\" xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The optional attribute "
              + attribute + " for the " + rwTableName + " objectClass.\"/>\n");
        }
      }

      // Body
      writer.VS("\n    <!-- Psuedo-Column Definitions -->\n    <input name=\"*\"            desc=\"Passes through all inputs.\"/>  </rsb:info>\n  \n  <!-- Important Table Settings -->  \n  <rsb:set attr=\"splitColumns#\" value=\"\"/>\n  <rsb:set attr=\"delimiter\" value=\";\"/>\n\n  <!-- Operation Definitions -->\n  <rsb:script method=\"GET\">\n    <rsb:set attr=\"action\" value=\"Get\" />\n    <rsb:call op=\"ldapadoLDAP\" out=\"toout\" ignoreprefix=\"ldap\">\n      <rsb:push item=\"toout\"/>\n    </rsb:call>\n  </rsb:script>\n  \n  <rsb:script method=\"POST\">\n    <rsb:set attr=\"action\" value=\"Post\" />\n    <rsb:call op=\"ldapadoLDAP\" out=\"toout\" ignoreprefix=\"ldap\">\n      <rsb:push item=\"toout\"/>\n    </rsb:call>\n  </rsb:script>\n  \n  <rsb:script method=\"MERGE\">\n    <rsb:set attr=\"action\" value=\"Merge\" />\n    <rsb:call op=\"ldapadoLDAP\" out=\"toout\" ignoreprefix=\"ldap\">\n      <rsb:push item=\"toout\"/>\n    </rsb:call>\n  </rsb:script>\n  \n  <rsb:script method=\"DELETE\">\n    <rsb:set attr=\"action\" value=\"Delete\" />\n    <rsb:call op=\"ldapadoLDAP\" out=\"toout\" ignoreprefix=\"ldap\">\n      <rsb:push item=\"toout\"/>\n    </rsb:call>\n  </rsb:script>\n\n</rsb:script>");
      // Script is stored on this.req, the request set by WJ, not on the xLOResult passed in; WJ
      // then ends with req.On() for this operation.
      this.req.mS("Script", writer.ToString());
    }
    
    /// <summary>
    /// Returns true at the first entry of multiValueCols that LvS.v matches against the attribute,
    /// and false when none does.
    /// </summary>
    private bool isMultiValue(String attribute) {
      foreach (String multiValueCol in multiValueCols) {
        if (LvS.v(attribute, multiValueCol)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Each tag carries its trailing quote or space, so its index plus its length gives the offset
    /// of the value itself.
    /// </summary>
    private static readonly string nameTag = "NAME '";
    private static readonly string descTag = "DESC '";
    private static readonly string supTag = "SUP ";
    private static readonly string mustTag = "MUST ";
    private static readonly string mayTag = "MAY ";
    /// <summary>
    /// Attribute names for which isMultiValue returns true, so they are written fully upper-cased.
    /// </summary>
    private static readonly string[] multiValueCols = { "SN", "CN", "OU", "ST", "L" };
  } // CreateTableFromSchemaProc
}
