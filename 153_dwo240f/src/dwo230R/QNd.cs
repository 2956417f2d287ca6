using System;
using MelmeTro;

namespace dwo230R
{
  /// <summary>
  /// Operation that updates list properties; each property that is present is sent as its own
  /// request.
  /// </summary>
  class QNd : RSBOperation
  {
    /// <summary>
    ///Exec method accepts:
    ///The list and the list properties to update.
    ///</summary>
    public void Exec(RSBContext context) {
      Qja objUpdateListItems = new Qja((Object)this);
      Qjl.Y(context, objUpdateListItems);
      //Verify the platform.
      bool isWSPP = KK.F();
      if(isWSPP){
        KK.CU(context, (string[])null);
        objUpdateListItems.qo("UsePlatformHTTPClient=true");
      }
      string strListName = context.GetInput("list");
      //
      //  Process the referenced input parameters.
      //
      try{
        // - Set multiple responses if needed.
        if (!KK.aG(context.GetInput("allowmultiresponses"))) {
          // Each property is followed by a completion call, so the updates go out in sequence and
          // in the order written here.
          objUpdateListItems.Q(strListName, "AllowMultiResponses", context.GetInput("allowmultiresponses"));
          Qjl.L(context, objUpdateListItems);
        }
        // - Set the description, if present.
        if (!KK.aG(context.GetInput("description"))) {
          objUpdateListItems.Q(strListName, "Description", context.GetInput("description"));
          Qjl.L(context, objUpdateListItems);
        }
        // - Set the direction, if present.
        if (!KK.aG(context.GetInput("direction"))) {
          objUpdateListItems.Q(strListName, "Direction", context.GetInput("direction"));
          Qjl.L(context, objUpdateListItems);
        }
        // - Enable E-Mail if requested.
        if (!KK.aG(context.GetInput("enableassignedtoemail"))) {
          objUpdateListItems.Q(strListName, "EnableAssignedToEmail", context.GetInput("enableassignedtoemail"));
          Qjl.L(context, objUpdateListItems);
        }
        // -- Set attachment support when present.
        if (!KK.aG(context.GetInput("enableattachments"))) {
          objUpdateListItems.Q(strListName, "EnableAttachments", context.GetInput("enableattachments"));
          Qjl.L(context, objUpdateListItems);
        }
        // - Set moderation support when requested.
        if (!KK.aG(context.GetInput("enablemoderation"))) {
          objUpdateListItems.Q(strListName, "EnableModeration", context.GetInput("enablemoderation"));
          Qjl.L(context, objUpdateListItems);
        }
        // - Enable version control if present.
        if (!KK.aG(context.GetInput("enableversioning"))) {
          objUpdateListItems.Q(strListName, "EnableVersioning", context.GetInput("enableversioning"));
          Qjl.L(context, objUpdateListItems);
        }
        // - Hide this list if present.
        if (!KK.aG(context.GetInput("hidden"))) {
          objUpdateListItems.Q(strListName, "Hidden", context.GetInput("hidden"));
          Qjl.L(context, objUpdateListItems);
        }
        // - Set multiple data list support when present.
        if (!KK.aG(context.GetInput("multipledatalist"))) {
          objUpdateListItems.Q(strListName, "MultipleDataList", context.GetInput("multipledatalist"));
          Qjl.L(context, objUpdateListItems);
        }
        // - Set ordering support if needed.
        if (!KK.aG(context.GetInput("ordered"))) {
          objUpdateListItems.Q(strListName, "Ordered", context.GetInput("ordered"));
          Qjl.L(context, objUpdateListItems);
        }
        //  - Enable user information when needed.
        if (!KK.aG(context.GetInput("showuser"))) {
          objUpdateListItems.Q(strListName, "ShowUser", context.GetInput("showuser"));
          Qjl.L(context, objUpdateListItems);
        }
        //Update the title when specified.
        if (!KK.aG(context.GetInput("title"))) {
          // Title differs from the other properties: the completion call below runs whether or not
          // a title was given.
          objUpdateListItems.Q(strListName, "Title", context.GetInput("title"));
        }
        Qjl.L(context, objUpdateListItems);
      }
      catch (Exception e) {
        Qjl.X(context, objUpdateListItems, e);
        Qjl.T(context, e);
      }
      //
      //Identify the completion of this operation.
      //
      context.SetOutput("Success", "true");
      //Data is ready to send to output. Pushes to the client as a result row.
      context.PushItem();
    }
    /// <summary>
    /// Provide any useful information about the class and Exec method when returning errors.
    /// </summary>
    public String Info() {
      string retStr = "";
      return retStr;
    }
  }
}
