/*
 * Serves a SharePoint SOAP endpoint through one SeJ client. The constructor requires
 * StorageBaseURL, picks authentication from the edition and scheme settings, applies either
 * cookies or user and password, and then lets SMM apply shared settings. Download and listing
 * toggle the client's AllowTransferEventOnly and StoreDocumentList flags around SMM calls and
 * restore them in finally blocks. The existence check splits the path into folder and name. Copy,
 * move and upload always throw pS.
 */
namespace rxo220u {
  internal class SIk:SMQ, IX {
    private readonly Seh settings;
    private readonly SeV progress;
    private readonly SeJ client;
    public SIk(Seh settings,SeV progress):base() {
      this.settings=settings;
      this.progress=progress;
      client=new SeJ (this.settings);
      client.cW("AllowTransferEventOnly=true");
      client.cW("TransferredDataLimit=10000000");
      string user=this.settings.K("user");
      string password=this.settings.K("password");
      string storageUrl=this.settings.K("StorageBaseURL");
      bool missing=pO.YF(storageUrl);
      if (missing) {
        // Without StorageBaseURL the constructor fails before any client options are set.
        throw new Af("","StorageBaseURL is required to connect to SharePoint SOAP service!");
      }
      bool useSso=pO.QH(this.settings.K("UseSSO"),false);
      string edition=pO.Qf(this.settings.K("sharepointedition"),"SharepointOnline");
      // The edition defaults to SharepointOnline and the scheme to "None". The scheme is
      // lowercased, so the comparisons below ignore its case.
      string authScheme=pO.Qf(this.settings.U(""),"None").ToLower();
      // For on-premise, the scheme maps to a number: basic 0, digest 1, proprietary 2, none 3,
      // ntlm 4, negotiate 5. Forms only sets FormBasedAuth, and an unknown scheme sets nothing.
      // Every other edition uses the SPONLINE mode.
      bool check=!pO.QN(edition,"SharepointOnPremise");
      if (!check) {
        check=!authScheme.Equals("basic");
        if (!check) {
          this.client.C(0);
        }
        else {
          check=!authScheme.Equals("digest");
          if (!check) {
            this.client.C(1);
          }
          else {
            check=!authScheme.Equals("proprietary");
            if (!check) {
              this.client.C(2);
            }
            else {
              check=!authScheme.Equals("none");
              if (!check) {
                this.client.C(3);
              }
              else {
                check=!authScheme.Equals("ntlm");
                if (!check) {
                  this.client.C(4);
                }
                else {
                  check=!authScheme.Equals("negotiate");
                  if (!check) {
                    // Negotiate also allows NTLM fallback, pre-authenticates and retries on status
                    // 415.
                    this.client.C(5);
                    this.client.cW("AllowNTLMFallback=True");
                    this.client.cW("PreAuthenticate=True");
                    this.client.cW("RetryErrorCodes=415");
                  }
                  else {
                    check=!authScheme.Equals("forms");
                    if (!check) {
                      this.client.cW("FormBasedAuth=True");
                    }
                  }
                }
              }
            }
          }
        }
      }
      else {
        this.client.G("SPONLINE");
      }
      this.client.cW("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
      this.client.T(storageUrl);
      this.client.cH(progress);
      check=!useSso;
      if (!check) {
        // SSO turns on online SSO and redirect following, for any edition.
        this.client.cW("SPOnlineSSO=true");
        this.client.cW("FollowRedirects=1");
      }
      string cookies=this.settings.K("cookies");
      check=pO.YF(cookies);
      if (!check) {
        // Cookies are sent as plain HTTP cookies only for on-premise with SSO; every other case
        // sends them as online security cookies. When cookies are given, user and password are
        // never set.
        check=!pO.QN(edition,"SharepointOnPremise") || !useSso;
        if (!check) {
          this.client.cW("httpcookies="+cookies);
        }
        else {
          this.client.cW("SPOnlineSecurityCookies="+cookies);
        }
      }
      else {
        this.client.m(user);
        this.client.A(password);
      }
      SMM.i((SMM.ei)this.client,settings);
      SMM.m(this.client,settings);
      SMM.A((SMM.eb)this.client,settings);
      SMM.h(this.client,settings);
    }
    public void Fr(SeS file) {
      try {
        this.client.cW("AllowTransferEventOnly=true");
        SMM.i((SMM.Pz)this.client,progress,file);
      }
      finally {
        // Resets the flag whether the transfer succeeded or threw.
        this.client.cW("AllowTransferEventOnly=false");
      }
    }
    public SIl Fv(SeS folder) {
      try {
        // Listing switches document-list storage on and transfer-event-only off; the finally block
        // turns them back to the opposite values.
        this.client.cW("StoreDocumentList=true");
        this.client.cW("AllowTransferEventOnly=false");
        return SMM.i((SMM.Pz)this.client,settings,progress,folder.S());
      }
      finally {
        this.client.cW("StoreDocumentList=false");
        this.client.cW("AllowTransferEventOnly=true");
      }
    }
    public void Bk() {
      bool check=progress==null;
      if (!check) {
        progress.w();
      }
      this.client.Bt();
    }
    public bool Fu(SeS file) {
      try {
        string path=file.S();
        // The path is made absolute and split at its last slash into a folder and a name. A
        // trailing slash gives an empty name, without calling cuZ.l.
        bool check=path.StartsWith("/");
        if (!check) {
          path="/"+path;
        }
        int slash=path.LastIndexOf("/");
        string folder=cuZ.m(path,0,slash);
        string name=slash + 1 == path.Length?"":cuZ.l(path,slash+1);
        this.client.co(folder);
        this.client.V(name);
        // True only means co and V did not throw; any exception is logged and gives false.
        return true;
      }
      catch(System.Exception ex) {
        Sen.E(settings.R(),ex);
        return false;
      }
    }
    public void NP(SeS source,SeS target) {
      throw new pS("The 'COPY' operation is not supported for this storage.");
    }
    public void NQ(SeS source,SeS target) {
      throw new pS("The 'MOVE' operation is not supported for this storage.");
    }
    public void Ng(SeS file,cIZ data) {
      throw new pS("The 'UPLOAD' operation is not supported for this storage.");
    }
    public void yI() {
      bool check=progress==null;
      if (!check) {
        progress.O();
      }
      this.client.Dispose();
    }
    public static Sec[] K() {
      Sec[] kinds=new Sec[]{Sec.SharePointSOAP};
      return kinds;
    }
  }
}
