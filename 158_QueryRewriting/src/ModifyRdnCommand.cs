/*
 * Renames one LDAP entry by giving it a new relative distinguished name, using the same session
 * sequence as the other commands: validate, create and configure the session, bind, act, check the
 * result, unbind.
 */
namespace QueryRewriting {
  /// <summary>
  /// A simple procedure class to change the relative distinguished name of an LDAP entry
  /// </summary>
  internal class ModifyRdnCommand : LdapOperationBase, IPathProvider {
		public string GetDescription() {
			string s = "";
			return s;
		}

    public void Execute(IFileSystemView proceduredata) {
      this.proceduredata = proceduredata;

		if (StringUtil.IsNullOrEmpty(proceduredata.GetParam("DN"))) {
					throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "DN");
		}

		if (StringUtil.IsNullOrEmpty(proceduredata.GetParam("NewRDN"))) {
					throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "NewRDN");
		}

	    Session = new LdapClient(this);
	    OperationName = "modifyrdn";
	    ConfigureSession(OperationName);
	    Bind();

	    Session.SetEntry(proceduredata.GetParam("dn"));

	    try {
			Session.ModifyRdn(proceduredata.GetParam("newRDN"));
	    } catch (WebRequestException e) {
				ExceptionScope.LogAndRethrow(e);
	    }

      HandleServerResult();
      // Only a zero result code produces the affected-row result and the success info message; any
      // other code still unbinds but reports nothing.
      if (Session.GetResultCode() == 0) {
		IsReferral = true;
		proceduredata.AddResultKey("@affectedrows", "" + 1);
		proceduredata.EmitResults();
		proceduredata.AddResultKey("dn", proceduredata.GetParam("dn"));
		proceduredata.AddResultKey("resultcode", "" + Session.GetResultCode());
		proceduredata.AddResultKey("result", Session.GetResultDescription());
		proceduredata.AddResultKey("modified", "" + IsReferral);
      }
      Unbind();
      if (IsReferral) {
		proceduredata.EmitInfo("The modification was successful.", null);
      }
    }
  }
}
