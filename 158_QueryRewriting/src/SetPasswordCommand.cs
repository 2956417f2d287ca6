/*
 * Replaces the password attribute of one LDAP entry and reports the server's result. The attribute
 * defaults to unicodePwd unless passwordAttribute is given. The new value is encoded to bytes to
 * suit that attribute before a single replace modification is sent.
 */
using System;
using System.Text;

using EvdeFen.Sql;

namespace QueryRewriting {
  /// <summary>
  /// A procedure class to replace the password attribute of an LDAP entry
  /// </summary>
  internal class SetPasswordCommand : LdapOperationBase, IPathProvider {
		public string GetDescription() {
			string s = "";
			return s;
		}


    public void Execute(IFileSystemView proceduredata) {
       this.proceduredata = proceduredata;
       
      string passwordAttribute = "unicodePwd";
      string newPassword = null;
    
      if (StringUtil.IsNullOrEmpty(proceduredata.GetParam("DN"))) {
		  throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "DN");
      }

      if (StringUtil.IsNullOrEmpty(proceduredata.GetParam("newpassword"))) {
		  throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "NewPassword");
      }
      
      if (!StringUtil.IsNullOrEmpty(proceduredata.GetParam("passwordAttribute"))) {
		  passwordAttribute = proceduredata.GetParam("passwordAttribute");
      }
      
      Session = new LdapClient(this);
      OperationName = "setpassword";
      ConfigureSession(OperationName);
      Bind();
      
      newPassword = null;
      byte[] pwdBytes = null;
      if (StringSlice.AreEqual(passwordAttribute, "unicodePwd")) {
		// unicodePwd takes the password enclosed in double quotes and encoded as UTF-16LE, which
		// is what Encoding.Unicode produces; for example secret becomes 8 characters with the
		// quotes, or 16 bytes.
		newPassword = "\"" + proceduredata.GetParam("newpassword") + "\"";
		try {
				pwdBytes = System.Text.Encoding.Unicode.GetBytes(newPassword);
		} catch (Exception) {
				throw ExceptionFactory.NewErrorException(LdapErrorMessages.CreateError("The password text can't be encoded to UTF-16LE bytes.").Build());
		}
      } else {
		newPassword = proceduredata.GetParam("newpassword"); 
		// Other attributes get the plain text without quotes, encoded by StringUtil.GetBytes.
		pwdBytes = StringUtil.GetBytes(newPassword);
      }
      
      Session.AddAttribute(passwordAttribute);
      Session.SetAttributeValue(0, pwdBytes);
      // Type 2 is replace, matching the mapping in ModifyCommand, and index 0 is the only
      // attribute queued.
      Session.SetModificationType(0, 2);
      Session.SetEntry(proceduredata.GetParam("dn"));
      
      try {
		Session.Modify();
      } catch (WebRequestException e) {
		ExceptionScope.LogAndRethrow(e);
      }

      HandleServerResult();
      if (Session.GetResultCode() == 0) {
		IsReferral = true;
      }
      proceduredata.AddResultKey("resultcode", "" + Session.GetResultCode());
      proceduredata.AddResultKey("result", Session.GetResultDescription());
      proceduredata.AddResultKey("success", "" + IsReferral);
      Unbind();

      // Both texts are keys in the LdapErrorMessages table; the failure text is first formatted
      // with the code and the description.
      string message = !IsReferral 
				    ? StringUtil.Format("LDAP Code: {0}. Description: {1}", new string[] { "" + Session.GetResultCode(), Session.GetResultDescription() })
				    : "Password modified successfully";
      proceduredata.EmitInfo(message, null);
    }
  }
}
