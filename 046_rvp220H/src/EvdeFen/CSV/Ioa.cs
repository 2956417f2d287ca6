/*
 * Implements the storage interface for SFTP on one IoX client that is created in the constructor
 * and shared by every call. Listing and download are delegated to Itj helpers. Delete and upload
 * use paths made absolute by GetRemotePath. Copy and move always throw Snh.
 */
using System;

namespace EvdeFen.CSV {
  internal sealed class Ioa : Ita, Soe {
    private readonly IoX client;
    private readonly Iod config;
    private readonly Ioh observer;

    internal Ioa(Iod config, Ioh observer) {
      this.config = config;
      this.observer = observer;
      this.client = new IoX(config);
    }

    public void ivv(Ion entry) {
      Itj.I((Itj.Jh)this.client, this.observer, entry);
    }

    public IuZ ivi(Ion entry) {
      IuZ entries = IoK.x(this.config);
      try {
        entries = Itj.e(this.client, this.config, this.observer, entry.J());
      }
      catch (Exception e) {
        // A message containing "path does not exist" (ordinal match) yields the empty list created
        // before the call. Any other error is wrapped in Snh.
        String message = ShP.YR(e);
        if (!message.Contains("path does not exist")) {
          throw new Snh(e);
        }
      }
      return entries;
    }

    public void ivE() {
      if (this.observer != null)
        this.observer.P();
      this.client.ph();
    }

    /// <summary>
    /// The path is made absolute first; any exception from V is logged through IoK.n and becomes
    /// false.
    /// </summary>
    public bool ivL(Ion entry) {
      try {
        this.client.V(GetRemotePath(entry));
        return true;
      }
      catch (Exception e) {
        IoK.n(this.config.m(), e);
        return false;
      }
    }

    public void hf(Ion source, Ion dest) {
      throw new Snh("The 'COPY' operation is not supported for this storage.");
    }

    public void ht(Ion source, Ion dest) {
      throw new Snh("The 'MOVE' operation is not supported for this storage.");
    }

    /// <summary>
    /// aM, ivf and pw run in that order on the shared client. Any failure is logged, then rethrown
    /// as an Snh that carries only the message text.
    /// </summary>
    public void hk(Ion entry, CoY data) {
      try {
        this.client.aM(GetRemotePath(entry));
        this.client.ivf(data);
        this.client.pw();
      }
      catch (Exception e) {
        IoK.n(this.config.m(), e);
        throw new Snh(ShP.YR(e));
      }
    }

    public void Ya() {
      if (this.observer != null)
        this.observer.A();
      this.client.Dispose();
    }

    public static IoF[] x() {
      return new IoF[] {IoF.SFTP};
    }

    /// <summary>
    /// Relative paths get a leading slash, so "data/x.csv" becomes "/data/x.csv"; empty or already
    /// absolute paths come back unchanged.
    /// </summary>
    private String GetRemotePath(Ion entry) {
      String path = entry.J();
      if (!(ShP.wL(path) || path.StartsWith("/")))
        path = "/" + path;
      return path;
    }
  }
}
