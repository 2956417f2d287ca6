/*
 * Serves the object-store kinds listed by n through one SIh client, which the constructor creates
 * and every method shares. Downloads set transfer options and the progress handler on that shared
 * client before calling wR. Listings page through prefix results and turn each entry into an SeS.
 * Uploads use either a single request on a fresh SIh or SIn, depending on the chunk size setting.
 * Copy and move always throw pS.
 */
namespace rxo220u {
  internal sealed class SII:SMQ, IX {
    private readonly SIh client;
    private readonly Seh settings;
    private readonly SeV progress;
    internal SII(Seh settings,SeV progress):base() {
      this.settings=settings;
      this.progress=progress;
      client=new SIh (settings);
    }
    public void Fr(SeS file) {
      try {
        bool check=!pO.S();
        if (!check) {
          // The download is refused with Af whenever pO.S() is true.
          throw new Af("S3Storage","The download operation is not supported for the GAE platform.");
        }
        check=pO.YF(settings.K("Range"));
        if (!check) {
          client.wD(settings.K("Range"));
        }
        client.cW("TransferredDataLimit=10000000");
        client.cW("AllowTransferEventOnly=true");
        client.l(progress);
        string path=file.S();
        check=path==null;
        if (!check) {
          client.wR(path);
        }
      }
      finally {
        // This runs even when the download fails, so the shared client leaves transfer-event-only
        // mode before the next operation uses it.
        client.cW("AllowTransferEventOnly=false");
      }
    }
    public SIl Fv(SeS folder) {
      string prefix=folder.S();
      // A non-empty prefix gets a trailing slash, so "docs" becomes "docs/". An empty prefix is
      // passed unchanged.
      bool check=prefix.Length>0 && !prefix.EndsWith("/");
      if (check) {
        prefix+="/";
      }
      client.Y(prefix);
      SIl files=Sen.K(settings);
      // Each pass calls client.p() and appends that page's entries to the same list. The loop
      // repeats while client.h() returns a value for which pO.YF is false.
      do {
        client.p();
        long modified;
        for(int index=0;index<client.Y();index++) {
          string name=client.E(index);
          check=name.EndsWith("/");
          if (check) {
            // For the display name, a trailing slash is cut off first, then everything up to the
            // last slash. The full value from client.E(index) is still stored as the entry's path.
            name=cuZ.m(name,0,name.Length-1);
          }
          check=name.LastIndexOf('/')!=-1;
          if (check) {
            name=cuZ.l(name,name.LastIndexOf('/')+1);
          }
          // An entry whose timestamp fails pO.YF gets -1 as its modified time. The flag passed to
          // SeS is true when client.T(index) is non-zero.
          modified=!pO.YF(client.f(index))?AG.w(client.f(index)).nb():-1L;
          files.Add(new SeS(settings.Y(),client.E(index),name,!(client.T(index)==0L),modified));
        }
        check=!pO.YF(client.h());
      }
      while (check);
      SIl result=files;
      return result;
    }
    public void Bk() {
      bool check=progress==null;
      if (!check) {
        progress.w();
      }
      client.n();
    }
    public bool Fu(SeS file) {
      string path;
      bool result;
      try {
        path=file.S();
        bool check=path==null;
        if (!check) {
          // A null path gives false without calling the client. A thrown exception is logged and
          // also gives false.
          client.wv(path);
          result=true;
        }
        else {
          result=false;
        }
      }
      catch(System.Exception ex) {
        Sen.E(settings.R(),ex);
        result=false;
      }
      return result;
    }
    public void NP(SeS source,SeS target) {
      throw new pS("The 'COPY' operation is not supported for this storage.");
    }
    public void NQ(SeS source,SeS target) {
      throw new pS("The 'MOVE' operation is not supported for this storage.");
    }
    public void Ng(SeS file,cIZ data) {
      // ChunkSize is read from K, then from U, then defaults to 5. Only -1 selects the
      // single-request upload; any other value goes through SIn.
      int chunkSize=pO.Qw(settings.K("ChunkSize"),pO.Qw(settings.U("ChunkSize"),5));
      string path=file.S();
      bool check=!(chunkSize==-1);
      if (!check) {
        SIh uploader=new SIh(settings);
        uploader.wY(new System.IO.BufferedStream((System.IO.Stream)data));
        uploader.S(SRe.C(path,settings.K("ExtensionMap")));
        uploader.wm(path);
      }
      else {
        new SIn(settings).p(path,data);
      }
    }
    public void yI() {
      bool check=progress==null;
      if (!check) {
        progress.O();
      }
      client.Dispose();
    }
    public static Sec[] n() {
      Sec[] kinds=new Sec[]{Sec.AmazonS3,Sec.Wasabi,Sec.DigitalOceanSpaces,Sec.GoogleCloudStorage};
      return kinds;
    }
  }
}
