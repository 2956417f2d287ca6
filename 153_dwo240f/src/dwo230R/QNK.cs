using System;
using MelmeTro;

namespace dwo230R 
{
  /// <summary>
  /// Operation that updates a group by name, with optional description, permissions and new name.
  /// </summary>
  class QNK : RSBOperation {

    /// <summary>
    ///Exec method accepts:
    ///The group name, and optionally a description, the permissions and a new name.
    /// </summary>
    public void Exec(RSBContext context) {
      //Declare an instance of a SOAP processing class.
      processor = new Qjj();
      //Process the connection configuration.
      Qjl.Y(context, processor);
      //Verify the invocation method.
      bool isVRf = KK.F();
      if(isVRf){
        KK.CU(context, (string[])null);
        processor.qo("UsePlatformHTTPClient=true");
      }
      //Retrieve the required invocation arguments.
      try {
        processor.T();
        // - Specify the current SharePoint group name.
        String value = context.GetInput("name");
        if (!KK.aG(value)) { processor.N(0, value); }
        // - Specify an updated description if present.
        value = context.GetInput("description");
        if (!KK.aG(value)) { processor.v(0, value); }
        // - Specify the access permissions if present.
        value = context.GetInput("permissions");
        // Permissions are converted by KK.Rp before they are sent.
        if (!KK.aG(value)) { processor.E(0, KK.Rp(value)); }
        // - Specify the new group name if present.
        value = context.GetInput("newname");
        if (!KK.aG(value)) { processor.M(0, value); }
        //Submit the update request.
        processor.o();
      }
      //Identify failures in the current buffer.
      catch (QNs e) {
        Qjl.X(context, processor, e);
        Qjl.T(context, e);
      }
      catch (RSBException e) {
        Qjl.X(context, processor, e);
        throw;
      }
      //Post-processing            
      //
      //Audit the state of the operation and update.
      //

      context.SetOutput("@affectedrows", "1");
      // The output reports the state the processor holds after the call, not the raw inputs.
      context.SetOutput("name", processor.A(0));
      context.SetOutput("description", processor.R(0));
      context.SetOutput("permissions", "" + processor.L(0));
      //Data is ready to send to output. Pushes to the client as a result row.
      context.PushItem();
      // Completion runs after the row is pushed, and it is skipped if the catch block rethrows.
      Qjl.L(context, processor);
    }
    /// <summary>
    /// Provide additional information about the class and Exec method when errors are returned.
    /// </summary>
    public String Info() {
      string retStr = "";
      return retStr;
    }
    private Qjj processor;
  }
}
