/*
 * Runs an operation through context.qy with this object as the row sink, then copies the first
 * collected row's session id, server URL and metadata server URL into the public fields and sets R
 * to an expiry time in ticks.
 */
namespace rfo200D {
  using System;

  internal class WAB : Nt {
    
    public string o = "";
    
    public string E = "";
    
    public string t = "";
    
    public string R = "";
    
    private fLN results = new fLN();
    
    public WAB() {
    }
    
    public void J(fRY context, fYC input, int expiryMinutes) {
      // The flag is set only for the duration of the qy call and set back to null afterwards, so
      // later requests on the same input are logged again.
      input.bu("hiderequestfromlogfile", "true");
      context.qy(new WSX(), input, this);
      input.bu("hiderequestfromlogfile", null);
      if ((results.L() > 0)) {
        fRi session = ((fRi)(results.F(0)));
        this.o = session.D("sessionid");
        this.E = session.D("serverurl");
        this.t = session.D("metadataserverurl");
        if ((expiryMinutes > 0)) {
          // A tick is 100 ns, so 600000000 ticks is one minute; expiryMinutes 30 adds 18000000000
          // ticks to now.
          this.R = System.Convert.ToString((System.DateTime.Now.Ticks + (600000000L * expiryMinutes)));
        }
        else {
          this.R = System.Convert.ToString(System.DateTime.Now.Ticks);
        }
      }
      // Clearing the rows makes a later J call read only its own results through F(0).
      results.Clear();
    }
    
    public void MN(fYC row) {
      fRi session = ((fYN)(row)).X();
      results.Add(session);
    }
  }
}
