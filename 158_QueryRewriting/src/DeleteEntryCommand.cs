/*
 * Deletes the directory entry named by the required dn input. Execute validates dn, configures and
 * binds Session, sends the delete, and runs HandleServerResult before Unbind.
 */
using System;

namespace QueryRewriting
{
  internal class DeleteEntryCommand:LdapOperationBase, IPathProvider {

    public String GetDescription() { String description = ""; return description;}
    
    public void Execute ( IFileSystemView input )
    {
    
      H =input;
      
       if(StringUtil.uu(input.Xa("dn"))){ 
          throw LdapErrorMessages.CreateValidationError("Property ' {0} ' must be specified in the input.", "DN"); 
      }
      
      Session = new LdapClient(this);
      OperationName = "delete";

      ConfigureSession(OperationName);

      Bind();

      Trace("LDAP Delete: DN='" + input.Xa("dn") + "'", 3,true,false,true);
      
      Session.Y(input.Xa("dn"));

      try
      {
          Session.aN();
          
      }
      catch (WebRequestException ex)
      {
          ExceptionScope.LogAndRethrow(ex);
      }

      HandleServerResult();

      // Output is written only on result code 0. In that case @affectedrows is set to 1, and after
      // input.ac the dn, resultcode, result and success values follow. A non-zero code writes
      // nothing here and produces no success message.
      if (Session.HB() == 0)
      {
          IsReferral = true;

          input.lg("@affectedrows", "" + 1);
          input.ac();
          input.lg("dn", input.Xa("dn"));
          input.lg("resultcode", "" + Session.HB());
          input.lg("result", Session.HC());
          input.lg("success", "" + IsReferral);
      }
      
      Unbind();
      
      if (IsReferral)
      {
          input.ly( "Entry deleted successfully.", null);
          Trace("LDAP Delete: Entry deleted successfully.", 3,true,false,true);
      }

      
    }
  }
  }
