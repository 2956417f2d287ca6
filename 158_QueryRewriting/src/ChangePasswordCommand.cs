/*
 * Changes the password of the bound user through a single modify request on a password attribute.
 * Execute first validates NewPassword and picks the attribute, which is unicodePwd unless
 * passwordAttribute is given. It then calls ConfigureSession and Bind, encodes the current and new
 * passwords, and queues both values on Session before sending. Finally it writes resultcode,
 * result and success to the input, calls Unbind, and reports the final message.
 */
namespace QueryRewriting {
using System;

/*


SET PASSWORD

Set the password of the currently authenticated user.

Input:
    Property                    Description
    -----------                 -------------------------
    NewPassword                 The new password to be set.
    Password                    The current password.
    PasswordAttribute           The attribute used to read/write passwords on users. Default is unicodePwd.

 */

    using System.Text;

   
internal  class ChangePasswordCommand: LdapOperationBase, IPathProvider { 
  

    public String GetDescription() { String description = ""; return description;}

    public void Execute(IFileSystemView input) {
    H =input;
    String passwordAttribute = "unicodePwd";
  
    
    if(StringUtil.uu(input.Xa("newpassword"))){ 
      throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "NewPassword"); 
    }
    
    if (!(StringUtil.uu(input.Xa("passwordAttribute")))){
      passwordAttribute = input.Xa("passwordAttribute");
    }

    Session = new LdapClient(this);
    OperationName = "changepassword";

    ConfigureSession(OperationName);

    Bind();

    String newPassword = null;
    String currentPassword = null;
    byte[] newPasswordBytes = null;
    byte[] currentPasswordBytes = null;

    // For unicodePwd, each password is wrapped in double quotes and then encoded with
    // Encoding.Unicode, which is UTF-16LE. For example, abc becomes "abc", which is five
    // characters and ten bytes. A null input concatenates as empty, leaving just the two quotes.
    if (StringSlice.F(passwordAttribute, "unicodePwd")) {
      // Special handling for Unicode passwords
      newPassword = "\"" + input.Xa("newpassword") + "\"";
      currentPassword = "\"" + input.Xa("password") + "\"";
      // UTF-16LE encoding for password attributes defined as unicodePwd.
      try
      {
          newPasswordBytes = Encoding.Unicode.GetBytes(newPassword);
          currentPasswordBytes = Encoding.Unicode.GetBytes(currentPassword);
      }
      catch (Exception)
      {
          throw ExceptionFactory.r(LdapErrorMessages.CreateError("The password text can't be encoded to UTF-16LE bytes.", new object[0]).Build());
      }
    }
    else {
      newPassword = input.Xa("newpassword");
      currentPassword = input.Xa("password");
      newPasswordBytes = StringUtil.hc(newPassword);
      currentPasswordBytes = StringUtil.hc(currentPassword);
    }

    // Both entries target the same attribute. Index 0 carries the current password and index 1 the
    // new one, and the two differ only in the arguments passed to C.
    Session.o(passwordAttribute);
    Session.aQ(0, currentPasswordBytes);
    Session.C(0, 1);
    Session.o(passwordAttribute);
    Session.aQ(1, newPasswordBytes);
    Session.C(1, 0);

    try {
      Session.vK();
    }
    catch (WebRequestException ex) {
      ExceptionScope.LogAndRethrow(ex);
    }

    HandleServerResult();

    // Only result code 0 sets IsReferral, and that flag is what both the success value and the
    // final message report.
    if (Session.HB() == 0) {
      IsReferral = true;
    }

    input.lg("resultcode", "" + Session.HB());
    input.lg("result", Session.HC());
    input.lg("success", "" + IsReferral);
    
    Unbind();
    
    input.ly( IsReferral?"Password modified successfully.":"Error " + Session.HB() + ": "+ Session.HC(), null);
    
  }
   
  }
}
