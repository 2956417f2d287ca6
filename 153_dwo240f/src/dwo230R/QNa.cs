using System;
using MelmeTro;

namespace dwo230R {
  /// <summary>
  /// Operation that updates a view; viewid and type are required, and all other inputs are passed
  /// through as they come, including nulls.
  /// </summary>
  class QNa : RSBOperation, Qlj {
    private RSBContext currentContext;
    /// <summary>
    ///Exec method accepts:
    ///The list, view id, name, fields, default flag, query and type of the view to update.
    ///</summary>
    public void Exec(RSBContext context) {
      //Required context to collect input parameters.
      currentContext = context;
      //Set up the invocation processor.
      Qjc viewProcessor = new Qjc((Object)this);
      Qjl.Y(context, viewProcessor);
      //Verify the platform.
      bool isWSPP = KK.F();
      if(isWSPP){
        KK.CU(context, (string[])null);
        viewProcessor.qo("UsePlatformHTTPClient=true");
      }
      //Verify the required parameter exists in the invocation context.
      Qjl.k("viewid", context);
      Qjl.k("type", context);
      // - Set the listName attribute from the list input parameter.
      viewProcessor.o(context.GetInput("list"));
      //Tentatively set the name and viewId attributes.
      viewProcessor.I(context.GetInput("name"));
      viewProcessor.W(context.GetInput("viewid"));
      viewProcessor.b(context.GetInput("fields"));
      // An isdefault value that is missing or unparsable counts as false.
      viewProcessor.J(KK.Rk(context.GetInput("isdefault"), false));
      viewProcessor.E(context.GetInput("query"));
      viewProcessor.F(context.GetInput("type"));
      try { //Process any errors in the update.
        //Submit the update request.
        viewProcessor.xv();
        Qjl.L(context, viewProcessor);
        //Audit the request.
        context.SetOutput("result", "true");
        context.SetOutput("viewid", viewProcessor.R());
        context.SetOutput("name", viewProcessor.Q());
        context.SetOutput("list", viewProcessor.S());
        context.SetOutput("fields", viewProcessor.M());
        context.SetOutput("isdefault", "" + viewProcessor.L());
        context.SetOutput("query", viewProcessor.v());
        context.SetOutput("type", viewProcessor.H());
        // The output reports the view as the processor returns it after the update.
        context.PushItem("Successfully updated the view.", null);
      }
      catch (Exception e) {
        //Process the failure.
        Qjl.X(context, viewProcessor, e);
        Qjl.T(context, e);
      }
    }
    /// <summary>
    /// Provide any useful information about the class and Exec method when returning errors.
    /// </summary>
    public String Info() {
      string retStr = "";
      return retStr;
    }

    public void ql(int nTarget, String parameter1) {
    }

    public void jr(string parameter0, string parameter1, string parameter2, string parameter3, bool parameter4) {
    }
  }
}
