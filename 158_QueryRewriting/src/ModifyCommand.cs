/*
 * Applies a numbered list of attribute changes to one LDAP entry and reports the rows affected.
 * Execute either short-circuits on EmptyUpdateBehavior or validates the DN and then opens and
 * binds a session. It queues the attribute changes, runs the modify, checks the server result and
 * unbinds. A zero result code sets IsReferral, which here acts as the success flag for the result
 * row and the info message.
 */
using System;

namespace QueryRewriting {
  internal class ModifyCommand : LdapOperationBase, IPathProvider {
		public string GetDescription() {
			string s = "";
			return s;
		}

    public void Execute(IFileSystemView proceduredata) {
		this.proceduredata = proceduredata;

		// When EmptyUpdateBehavior is given, no server call is made: only the exact text
		// ONEROWSAFFECTED reports one affected row, and any other value reports zero.
		if (!StringUtil.IsNullOrEmpty(proceduredata.GetParam("EmptyUpdateBehavior"))) {
				string emptyUpdateBehavior = proceduredata.GetParam("EmptyUpdateBehavior");
				if (emptyUpdateBehavior.Equals("ONEROWSAFFECTED")) {
					proceduredata.AddResultKey("@affectedrows", "" + 1);
				} else {
					proceduredata.AddResultKey("@affectedrows", "" + 0);
				}
				proceduredata.EmitResults();
				return;
      }

      if (StringUtil.IsNullOrEmpty(proceduredata.GetParam("dn"))) {
			throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "DN");
      }
      
      // The session must be created, named and configured before Bind, and bound before any
      // changes are queued.
      Session = new LdapClient(this);
      OperationName = "modify";
      ConfigureSession(OperationName);
      
      Bind();

      Trace("LDAP Modify: DN='" + proceduredata.GetParam("dn") + "'", 3, true, false, true);

      // Inputs are numbered from 1 as attrModOp#k, attrType#k and attrValue#k. The do-while
      // handles #1 unconditionally and continues while attrType#(k+1) exists, so with types #1 and
      // #2 set and #3 absent, two changes are queued at session indices 0 and 1.
      int k = 1;
      do {
	      int modType = 0;
	      string modOp = proceduredata.GetParam("attrModOp#" + k).ToUpper();
	      // ADD maps to 0, DELETE to 1 and REPLACE to 2; an unrecognized operation keeps 0.
	      if (modOp.Equals("ADD")) {
		      modType = 0;
	      } else if (modOp.Equals("DELETE")) {
		      modType = 1;
	      } else if (modOp.Equals("REPLACE")) {
		      modType = 2;
	      }
	      if (proceduredata.GetParam("attrType#" + k).Equals("BASE64")) {
		  Session.AddAttribute(proceduredata.GetParam("attrType#" + k));
		  Session.SetAttributeValue(k - 1, StringUtil.ToBinary(proceduredata.GetParam("attrValue#" + k)));
		  Session.SetModificationType(k - 1, modType);
	      } else {
		  Session.SetModifyTypes(proceduredata.GetParam("attrType#" + k), proceduredata.GetParam("attrValue#" + k), modType);
	      }
	      Trace("LDAP " + modOp + ": AttributeValue: " + proceduredata.GetParam("attrType#" + k) + 
		  "=" + 
		  proceduredata.GetParam("attrValue#" + k) + 
		  "\t", 3, true, false, true);
	      k++;
      } while (proceduredata.GetParam("attrType#" + k) != null);
      
      Session.SetEntry(proceduredata.GetParam("dn"));

      try {      
	      Session.Modify();
      } catch (WebRequestException e) {
		ExceptionScope.LogAndRethrow(e);
      }

      // Must run before the result code is read below.
      HandleServerResult();

      if (Session.GetResultCode() == 0) {
		IsReferral = true;
      }
      if (IsReferral == true) {
				proceduredata.AddResultKey("@affectedrows", "" + 1);
				proceduredata.EmitResults();
		proceduredata.AddResultKey("dn", proceduredata.GetParam("dn"));
		proceduredata.AddResultKey("resultcode", "" + Session.GetResultCode());
		proceduredata.AddResultKey("result", Session.GetResultDescription());
		proceduredata.AddResultKey("success", "" + IsReferral);
      }
      Unbind();
      if (IsReferral == true) {
				proceduredata.EmitInfo("Entry modified successfully.", null);
				Trace("LDAP Modify: Entry modified successfully.", 3, true, false, true);
      }
    }
  }
}
