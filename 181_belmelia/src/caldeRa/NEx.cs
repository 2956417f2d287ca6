/*
 * Tests a Microsoft Graph connection. After setup through J, it sends one request carrying the
 * bearer token from the "oauthaccesstoken" property to the current-user endpoint, or to a one-user
 * listing when NGN.I(cof) holds. The client is closed in finally, so a failed request still
 * releases it while the error propagates.
 */
using System;
using MelmeTro;
using DT = System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Transactions;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Web;
using System.Dynamic;

using System.Security.Cryptography.X509Certificates;
using System.Security;


namespace caldeRa {
internal class NEx : NGG, dE {
  public void at(RjO __RSBInput) {
  	((NCR)this).J(__RSBInput);
    cog = "4.0";
    NLR.X(v);
    
    String graphUrl = "https://graph.microsoft.com/v1.0/me";
    
    if (NGN.I(cof))
    {
      graphUrl = "https://graph.microsoft.com/v1.0/users?$top=1";
    }
    
    NC httpTransport = new NC(v);
    RI httpClient = new RI(httpTransport);  
    httpTransport.tv("application/json");  
    httpTransport.tP("Bearer " + v.Cw("oauthaccesstoken"));
    httpTransport.tL("application/json");    
    httpTransport.sF(graphUrl);
    
    try
    {
	httpClient.G();
    }  
    finally
    {
	httpClient.y();
    } 
  }

  /// <summary>
  /// Always returns null.
  /// </summary>
  public string nB() {
    string __RSBResult = null;
    return __RSBResult;
  }
}
}
