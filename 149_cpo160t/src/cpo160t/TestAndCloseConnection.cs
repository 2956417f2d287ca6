/*
 * Two stored-procedure handlers: INE describes its URL, User, Password and AuthScheme inputs in RX
 * and, in GX, runs Ry on a session built from the call's parameters; INN passes its connectionid
 * input to INa.i.
 */
using System;

namespace cpo160t {
/// <summary>
/// Tests the connection to PreEmptive Analytics Workbench.
/// </summary>
internal class INE : qE {
   public string RX()
   {
      IGh metadata = new IGh();
      metadata.cb("<rsb:info                     desc='Test the connection to PreEmptive Analytics Workbench.'>");
      metadata.cb("<input name='URL'             desc='The URL, including query parameters, to the PreEmptive Analytics Workbench.' />");
      metadata.cb("<input name='User'            desc='The user who is authenticating to the PreEmptive Analytics Workbench.' />");
      metadata.cb("<input name='Password'        desc='The password used to authenticate to the PreEmptive Analytics Workbench.' />");
      metadata.cb("<input name='AuthScheme'      desc='The authorization method to use.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='NONE' />");
      metadata.cb("<output name='success'        desc='Whether the test was successful or not.' />");
      metadata.cb("</rsb:info>");
      return metadata.ToString();
  }


  public void GX(IuS pCall) {
     // Setup the session
     IkE pdsi = pCall.LK();
     // Copy the stored procedure parameter resultset
     pdsi.CopyFrom(pCall.yZ());
     // INT.J runs after the parameters are copied, so it sees them in pdsi.
     INT.J(pCall, pdsi);

     // Any failure, including one from Ry, surfaces as an IuE titled Connection failed carrying
     // only the original message; success sets the success output to true, never false.
     try
     {
        pCall.Ry(new INm(), pdsi);
        pCall.RR("success", "true");
        pCall.LR();
     }
     catch (System.Exception e)
     {
        throw new IuE("Connection failed", e.Message);
     }
  }
}
/// <summary>
/// Class to handle closing of the http connections for the given connection id.
/// </summary>
internal class INN : qE {
   public string RX() {
      string desc = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
      return desc;
   }

   public void GX(IuS pCall) {
      INa.i(pCall.Lt("connectionid"));
   }
}
}
