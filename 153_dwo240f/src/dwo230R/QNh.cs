using System;
using MelmeTro;


namespace dwo230R {
  /// <summary>
  /// Operation that adds a user; the callback methods are empty because results are read from the
  /// processor after the call.
  /// </summary>
  class QNh : RSBOperation, Qll {
    private bool pushOutput = true;
    private Qjj processor;
    private RSBContext currentContext;
    /// <summary>
    ///Exec method accepts:
    ///The name, login name, email and notes of the user, and the group name.
    /// </summary>
    public void Exec(RSBContext context) {
      //Ensure access to the context to other methods.
      currentContext = context;
      //Define the method processing class instance.
      processor = new Qjj((Object)this);
      Qjl.Y(context, processor);

      if (KK.F()) {
        KK.CU(context, (string[])null);
        processor.qo("UsePlatformHTTPClient=true");
      }
      //
      // -- Perform the user addition process.
      //
      try {
        processor.p();
        // - Process the update logic from the input parameters.
        if (!KK.aG(context.GetInput("name"))) {
          processor.U(0, context.GetInput("name"));
        }
        // -  Supplement the login name when specified.
        if (!KK.aG(context.GetInput("loginname"))) {
          processor.b(0, context.GetInput("loginname"));
        }
        // -  Identify an email address when needed.
        if (!KK.aG(context.GetInput("email"))) {
          processor.Y(0, context.GetInput("email"));
        }
        // -  Add user notes when specified.
        if (!KK.aG(context.GetInput("notes"))) {
          processor.J(0, context.GetInput("notes"));
        }
        //
        //Invoke the update process.
        //
        processor.nL();
      }
      // - Accomodate a relative failure when the user is already present in the target container.
      catch (QNs e) {
        Qjl.X(context, processor, e);
        // A SoapServerException, such as a user who is already present, suppresses the output row;
        // the error still reaches the shared handler.
        if (KK.mY(KK.BG(e), "SoapServerException", true)) {
          pushOutput = false;
        }
        Qjl.T(context, e);
      }
      catch (RSBException e) {
        Qjl.X(context, processor, e);
        throw;
      }

      //Post-processing
      //
      //Verify if the processor has outputs to add to the output population buffer.
      //
      if (pushOutput) {
        //
        // - Update the output parameters.
        //
        context.SetOutput("@affectedrows", "1");

        context.SetOutput("name", processor.b(0));
        context.SetOutput("loginname", processor.z(0));
        context.SetOutput("email", processor.SC(0) ?? "");
        context.SetOutput("notes", processor.SS(0) ?? "");
        // The groupname is echoed from the input, and a null value becomes an empty string.
        context.SetOutput("groupname", context.GetInput("groupname") ?? "");
        //Data is ready to send to output. Pushes to the client as a result row.
        context.PushItem();
      }
      Qjl.L(context, processor);
    }
    /// <summary>
    /// Provide any useful information about the class and Exec method when returning errors.
    /// </summary>
    public String Info() {
      string retStr = "";
      return retStr;
    }

    public void iZ(int parameter0, String parameter1) {
    }

    public void ja(string parameter0, string parameter1, string parameter2, string parameter3, string parameter4) {
    }

    public void s(String parameter0, bool parameter1, String parameter2, String parameter3, long parameter4, String parameter5) {
    }

    public void j(string parameter0, string parameter1, bool parameter2, bool parameter3, string parameter4, string parameter5, string parameter6, string parameter7) {
    }
  }
}
