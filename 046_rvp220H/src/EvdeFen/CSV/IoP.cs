/*
 * Adapts one IoS connection, built once in the constructor, to the storage interface for the
 * provider kinds listed by u. Downloads, listings, deletes and the teardown calls ivE and Ya all
 * go through that shared connection. Uploads in hk never touch it: they build a fresh IoS or hand
 * the data to Ioe. Copy and move always throw Snh.
 */
using System;
using System.IO;

namespace EvdeFen.CSV {
  internal sealed class IoP : Ita, Soe {
    private readonly IoS connection;
    private readonly Iod config;
    private readonly Ioh observer;

    internal IoP(Iod config, Ioh observer) {
      this.config = config;
      this.observer = observer;
      this.connection = new IoS(config);
    }

    public void ivv(Ion entry) {
      try {
        // This check comes first, so nothing is pushed onto the connection when downloading is
        // refused; the finally block still runs and resets AllowTransferEventOnly.
        if (ShP.F()) {
          throw new SFC("S3Storage", "The download operation is not supported for the GAE platform.");
        }

        if (!ShP.wL(this.config.l("Range")))
          this.connection.vJ(this.config.l("Range"));
        // Both settings are pushed before the observer is attached and the transfer starts. The
        // finally block turns AllowTransferEventOnly back to false so later calls on the same
        // shared connection, such as a listing, do not keep it.
        this.connection.aw("TransferredDataLimit=10000000");
        this.connection.aw("AllowTransferEventOnly=true");
        this.connection.y(this.observer);
        String bucketpath = entry.J();
        // A null path skips vb, so the call returns without a transfer while the observer stays
        // attached.
        if (bucketpath != null)
          this.connection.vb(bucketpath);
      } finally {
        this.connection.aw("AllowTransferEventOnly=false");
      }
    }

    public IuZ ivi(Ion entry) {
      String parentPath = entry.J();
      // Non-empty paths get a trailing slash, so "a/b" becomes "a/b/"; an empty path stays empty.
      if (parentPath.Length > 0 && !parentPath.EndsWith("/")) {
        parentPath = parentPath + "/";
      }
      this.connection.o(parentPath);

      IuZ entries = IoK.x(this.config);
      // Each pass calls H() and reads the results it leaves on the connection; the loop repeats
      // until ShP.wL accepts A(), so results from several H() calls end up in one list.
      do {
        this.connection.H();

        for (int i = 0; i < this.connection.P(); i++) {
          String fileName = this.connection.n(i);
          // The trailing slash is cut and only the text after the last slash is kept, so
          // "docs/reports/" gives "reports". The full n(i) value is still given to Ion as its
          // path.
          if (fileName.EndsWith("/"))
            fileName = ICY.F(fileName, 0, fileName.Length - 1);

          if (fileName.LastIndexOf('/') != -1)
            fileName = ICY.J(fileName, fileName.LastIndexOf('/') + 1);

          // -1 marks a missing timestamp.
          long lastModified = 
            !ShP.wL(this.connection.H(i)) ? SFP.r(this.connection.H(i)).Xi() : -1L;

          entries.Add(new Ion(this.config.T(), this.connection.n(i), fileName, this.connection.z(i) != 0L, lastModified));
        }
      } while(!ShP.wL(this.connection.A()));

      return entries;
    }

    public void ivE() {
      if (this.observer != null) {
        this.observer.P();
      }
      this.connection.K();
    }

    /// <summary>
    /// Returns true only when the path is non-null and vX returns normally; an exception is passed
    /// to IoK.n and turns into false.
    /// </summary>
    public bool ivL(Ion entry) {
      String path;
      try {
        path = entry.J();
        if (path != null) {
          this.connection.vX(path);
          return true;
        }
      }
      catch (Exception e) {
        IoK.n(this.config.m(), e);
      }
      return false;
    }

    public void hf(Ion source, Ion dest) {
      throw new Snh("The 'COPY' operation is not supported for this storage.");
    }

    public void ht(Ion source, Ion dest) {
      throw new Snh("The 'MOVE' operation is not supported for this storage.");
    }

    public void hk(Ion entry, CoY data) {
      // ChunkSize is read through l, then W, then falls back to 5. Only -1 selects a single
      // upload; any other value goes to the multipart path in Ioe.
      int chunksize = ShP.yR(this.config.l("ChunkSize"), ShP.yR(this.config.W("ChunkSize"), 5));
      String bucketpath = entry.J();
      if (chunksize == -1) {
        // A separate IoS is built so the upload uses neither the shared connection nor its
        // observer.
        IoS rsManager = new IoS(this.config);
        // The cast throws InvalidCastException when data is not a Stream.
        rsManager.vL(new System.IO.BufferedStream((System.IO.Stream)data));
        rsManager.g(IWh.l(bucketpath, this.config.l("ExtensionMap")));
        rsManager.vi(bucketpath);
      }
      else {
        new Ioe(this.config).J(bucketpath, data);
      }
    }

    public void Ya() {
      if (this.observer != null) {
        this.observer.A();
      }
      // Once disposed, the shared connection is unusable for every other method of this instance.
      this.connection.Dispose();
    }

    public static IoF[] u() {
      return (new IoF[]{IoF.WASABI, IoF.ORACLE, IoF.S3_COMP, IoF.S3});
    }
  }
}
