/*
 * Wraps a cloud file client so that each public method turns a path operation into one or more
 * base-class calls, such as metadata lookup, folder listing, move, copy or upload. The only state
 * it adds is an optional transfer client, which receives local-file updates when one is present.
 */
namespace DataProvider {
  internal sealed class TransferSession2 : CloudFileClient {
    private TransferClient transferClient;
    public TransferSession2(object context, object settings, TransferClient client) : base(context, settings) {
      transferClient = client;
    }
    protected internal override void OnLocalFilesSet(TextHolder localFiles) {
      // The constructor accepts a null client, and in that case local-file updates are dropped.
      bool noClient = transferClient == null;
      if (!noClient) {
        transferClient.SetLocalFiles(localFiles);
      }
    }
    public void Resume(string path) {
      DeleteResource(path);
    }
    public void SetSourcePath(string path) {
      try {
        TokenRequest request = new TokenRequest();
        this.GetMetadata(path, request);
        // The writer is cleared and then given the filled request, and both steps happen before
        // DownloadResource runs.
        InitContentWriter().Clear();
        InitContentWriter().Add((object)request);
      } finally {
      }
      this.DownloadResource(path);
    }
    public bool TryOpen(string path) {
      TokenRequest request = new TokenRequest();
      try {
        this.GetMetadata(path, request);
        return true;
      } catch (ArchiveException) {
      }
      return false;
    }
    public void ProcessAll(string path) {
      bool more;
      // Lists the folder again for as long as m over GetNodes() returns a positive value.
      do {
        ListFolder(path);
        more = ((ByteConstants)this).m(GetNodes()) > 0;
      } while (more);
    }
    public void Cancel(string path) {
      this.CreateFolder(path);
    }
    public void Restart(string path) {
      Resume(path);
    }
    public void WriteAttribute(string path, string newName) {
      TextBuilder target = new TextBuilder();
      target.C(path);
      target.d(0, target.GA('/') + 1);
      target.q(newName);
      this.MoveResource(path, target.E());
    }
    public void SetFolderCursor(string path) {
      // The resume and fragment settings are applied before UploadFile, so this upload uses them.
      SetResumeEnabled(true);
      SetFragmentSize(5242880);
      UploadFile(path);
    }
    public void CancelFile(string source, string destination) {
      CopyFileAndGetId(source, destination);
    }
  }
}
