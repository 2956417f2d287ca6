/*
 * Routes a named operation to an executor chosen from the auth scheme and then from the connection
 * type. For azuread, the Azure client credentials first overwrite client_id, client_secret and the
 * OAuth client keys on Y. Before that, the original client_id is saved as WorkdayClientId. The
 * SOAP and REST checks run after the scheme branches and replace any executor picked there. The
 * result goes to the context's FB together with Y, and an operation that matches nothing does
 * nothing.
 */
using System;

namespace jwo230I {
  internal class WorkdayOperationExecutor : DgP, bP {
    //Temporary variables to avoid having to pass this values between each function in the case of oauth
    internal string OperationName = null;
    internal fbM Context = null;

    public new void xw(fbM asdfasd) {
      vZ(asdfasd, true);
      Context = asdfasd;
      // Lowercasing lets every comparison below use lowercase literals, so the operation name
      // matches in any case.
      OperationName = asdfasd.dT("operationName").ToLower();

      string authMethod = WorkdayConnectionUtil.GetAuthScheme(this.A);
      string name = k != null && k.a() != null ? k.a().M() : null;

      bP executor = null;
      if (Hw.HY(authMethod, "azuread")) {
        DcT.a(this.A, this.Y);
        // client_id must be read before it is overwritten two lines later; otherwise the original
        // value would be lost.
        string clientId = this.Y.Kx("client_id");
        this.Y.vL("WorkdayClientId", clientId);
        string azureClientId = this.Y.Kx("AzureClientId");
        string azureClientSecret = this.Y.Kx("AzureClientSecret");
        this.Y.vL("client_id", azureClientId);
        this.Y.vL("client_secret", azureClientSecret);
        this.Y.vL("OAuthClientId", azureClientId);
        this.Y.vL("OAuthClientSecret", azureClientSecret);
 
        if (OperationName.Equals("getoauthauthorizationurl")) {
          executor = new DUU();

        } else if (OperationName.Equals("getoauthaccesstoken")) {
          executor = new DUo();

        } else if (OperationName.Equals("refreshoauthaccesstoken")) {
          // Refresh reuses the DUo executor, with GrantType and AuthMode set on Y beforehand.
          this.Y.vL("GrantType", "REFRESH");
          this.Y.vL("AuthMode", "WEB");
          executor = new DUo();

        } else if (OperationName.Equals("executesoapoperation")) {
          executor = new DUA();
        }
      } else if (Hw.HY(authMethod, "oauthjwt")) {
        if (!Hw.Fe(this.A.AP("HTTPTestFile"))) {
          //Only needed for tests
          this.Y.vL("OAuthJWTIssuedAt", "0");
          this.Y.vL("OAuthJWTExpiration", "300");
        }

        // Under oauthjwt, only getoauthaccesstoken gets an executor.
        if (OperationName.Equals("getoauthaccesstoken")) {
          executor = new DUg();
        }
      } else if (!Hw.HY(authMethod, "basic")) {
        if (OperationName.Equals("getoauthauthorizationurl")) {
          executor = new DUx();
        } else if (OperationName.Equals("getoauthaccesstoken")) {
          executor = new DUg();
        } else if (OperationName.Equals("refreshoauthaccesstoken")) {
          executor = new DUb();
        }
       }

       int connectionType = WorkdayConnectionUtil.GetConnectionType(this.A);

       // This runs for every scheme, so for executesoapoperation or the REST operations it
       // replaces the executor chosen above. A wrong connection type throws even under azuread.
       if (OperationName.Equals("executesoapoperation")) {
         if (connectionType != 3) {
           throw DND.H("Operation [{0}] can only be be executed with ConnectionType={1}.", new string[] {name, "SOAP"});
         }
         executor = new DUA();
       } else if (OperationName.Equals("beginrestchange") || OperationName.Equals("submitrestchange") || OperationName.Equals("executerestaction")) {
         if (connectionType != 2) {
           throw DND.H("Operation [{0}] can only be be executed with ConnectionType={1}.", new string[] {name, "REST"});
         }
       	  executor = new DNl();
       }

      if (executor != null) {
        asdfasd.FB(executor, this.Y);
      }
    }
    public new string PB() {
      return null;
    }
  }
}
