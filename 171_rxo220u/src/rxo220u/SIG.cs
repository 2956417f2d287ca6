/*
 * Adapts an SFTP connection to the storage interface IX. Downloads and listings go through SMM
 * helpers, passing the SIO connection, while existence checks, uploads and teardown call SIO
 * directly. The constructor builds SIO once from settings, so every operation on one SIG instance
 * shares that connection. Copy and move always throw pS.
 */
namespace rxo220u {
  internal sealed class SIG:SMQ, IX {
    private readonly SIO sftp;
    private readonly Seh settings;
    private readonly SeV progress;
    internal SIG(Seh settings,SeV progress):base() {
      this.settings=settings;
      this.progress=progress;
      sftp=new SIO (settings);
    }
    public void Fr(SeS file) {
      SMM.i((SMM.Pz)sftp,progress,file);
    }
    public SIl Fv(SeS folder) {
      SIl files=Sen.K(settings);
      try {
        // If the listing throws and the error text contains "path does not exist", the exception
        // is swallowed and the empty list created above is returned. Any other error is wrapped in
        // pS.
        files=SMM.i((SMM.Pz)sftp,settings,progress,folder.S());
      }
      catch(System.Exception ex) {
        string message=pO.Fh(ex);
        bool missingPath=message.Contains("path does not exist");
        if (!missingPath) {
          throw new pS(ex);
        }
      }
      SIl result=files;
      return result;
    }
    public void Bk() {
      bool check=progress==null;
      if (!check) {
        progress.w();
      }
      sftp.Bt();
    }
    public bool Fu(SeS file) {
      try {
        // Existence is judged only by whether sftp.n succeeds on the normalized path. Any
        // exception is logged and turned into false rather than rethrown.
        sftp.n(this.NormalizePath(file));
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
      try {
        // The remote path must be set before the stream is sent, and BF runs last. Errors are
        // logged and rethrown as pS carrying the text from pO.Fh.
        sftp.cr(this.NormalizePath(file));
        sftp.cI(data);
        sftp.BF();
      }
      catch(System.Exception ex) {
        Sen.E(settings.R(),ex);
        throw new pS(pO.Fh(ex));
      }
    }
    public void yI() {
      bool check=progress==null;
      if (!check) {
        progress.O();
      }
      sftp.Dispose();
    }
    public static Sec[] n() {
      Sec[] kinds=new Sec[]{Sec.SFTP};
      return kinds;
    }
    private string NormalizePath(SeS file) {
      string path=file.S();
      // A slash is prefixed unless pO.YF(path) holds or the path already starts with one, so
      // "docs/a.txt" becomes "/docs/a.txt".
      bool check=pO.YF(path) || path.StartsWith("/");
      if (!check) {
        path="/"+path;
      }
      string result=path;
      return result;
    }
  }
}
