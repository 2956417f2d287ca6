/*
 * Moves one LDAP entry under a new parent DN after validating DN and NewParentDN, using the shared
 * session steps of create, configure, bind, act, check the result and unbind.
 */
namespace QueryRewriting {
  /// <summary>
  /// A simple procedure class to move an LDAP entry under a new parent DN- underlying code is not complex.  The LDAP client handles everything
  /// </summary>
  internal class MoveCommand : LdapOperationBase, IPathProvider {
		public string GetDescription() {
			string s = "";
			return s;
		}

    public void Execute(IFileSystemView proceduredata) {
      this.proceduredata = proceduredata;

		if (StringUtil.IsNullOrEmpty(proceduredata.GetParam("DN"))) {
					throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "DN");
		}
		
		if (StringUtil.IsNullOrEmpty(proceduredata.GetParam("NewParentDN"))) {
					throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "NewParentDN");
		}
		
	    Session = new LdapClient(this);
	    OperationName = "movetodn";
	    ConfigureSession(OperationName);
	    Bind();
	    
	    Session.SetEntry(proceduredata.GetParam("DN"));
	    
	    try {
			Session.MoveToDn(proceduredata.GetParam("NewParentDN"));
	    } catch (WebRequestException e) {
				ExceptionScope.LogAndRethrow(e);
	    }

      HandleServerResult();
      if (Session.GetResultCode() == 0) {
		IsReferral = true;
      }
      // These keys are written whatever the result code. The info message below reads resultcode
      // and result back from the results list to describe a failure, so they must be added first.
      proceduredata.AddResultKey("resultcode", "" + Session.GetResultCode());
      proceduredata.AddResultKey("result", Session.GetResultDescription());
      proceduredata.AddResultKey("modified", "" + IsReferral);
      Unbind();

	  proceduredata.EmitInfo("The movement was " + (IsReferral ? "successful" : "unsuccessful with code " + proceduredata.GetResultsKeyValueList().GetKeyByName("resultcode") + ": " + proceduredata.GetResultsKeyValueList().GetKeyByName("result")) + ".", null);
    }
  }
}
