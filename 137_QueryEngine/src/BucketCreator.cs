/*
 * Creates one S3 bucket named by the editor's "Bucket" value and also serves as the event listener
 * for that request. WriteReport stores the editor in classBase_, configures an S3RequestBuilder
 * with the optional platform HTTP client, access policy, bucket name and connection settings,
 * calls C(), and writes the bucket plus a confirmation back. The error, warning, request-start and
 * payload callbacks log through ConnectionHelper using that stored editor. OnData sets a cancel
 * flag, and the remaining callbacks do nothing.
 */
namespace QueryEngine {
  // Called as needed to create a new bucket
  internal class BucketCreator : IReportWriter, IRequestListener, IStreamListener {
    private IDocumentEditor classBase_;

    public string GetReport() { return ""; }

    public void WriteReport(IDocumentEditor classBase) {
      // The callbacks receive no editor, so they log through this field; it stays null until
      // WriteReport sets it.
      classBase_ = classBase;
      string bucket = classBase.vN("Bucket");

      S3RequestBuilder sqlsvrS3Connection = new S3RequestBuilder();
      if (StringUtil.V()) {
        StringUtil.Mo(classBase, null);
        sqlsvrS3Connection.NF("UsePlatformHTTPClient=true");
      }

      // ACL
      ConnectionHelper.ApplyAccessPolicy(classBase, sqlsvrS3Connection);

      // bucket name
      sqlsvrS3Connection.W(bucket);

      // Applied after the ACL and bucket name and before C(), so credentials, proxy and endpoint
      // options are in place for the request.
      ConnectionHelper.ApplyConnectionSettings(classBase, sqlsvrS3Connection);

      sqlsvrS3Connection.C(); // actually creates the bucket
      classBase.bm("Bucket", bucket);
      classBase.bX("Bucket Created", "Bucket " + bucket + " created.");
    }


    #region IStreamListener

    public void OnBucketListed(string filePath, string bucket, string objectName, string partName) { }

    public void OnStatus(int part) { }

    // error message
    public void OnError(int code, string description) {
      // Category -1 matches neither 0 nor 1, so the hidingrequest and hidingresponse flags never
      // suppress error entries.
      ConnectionHelper.LogMessage(classBase_, -1, 1, "Error: " + code, description);
    }

    public void OnFlags(int progress, int part, bool[] cancel) { }

    public void OnPair(string fileName, string contentType) { }

    public void OnWarning(int eventType, string description, string log) {
      ConnectionHelper.LogMessage(classBase_, -1, 2, log, description);
    }

    public void OnRedirect(string objectName, string xml) { }

    public void OnObjectListed(string partName, string objectName, string uploadID, long contentLength, string etag, string version, string acl, string contentType, string requestedContentType, bool decompress, bool isMultipart) { }

    public void OnPrefixListed(int part, string bucket, string fileName, long contentLength, string etag, string version, string contentType) { }

    public void OnHeader(string objectName, string xml) { }

    public void OnProgress(int part, long contentLength, long lastModifiedDate, int downloadStatus) { }

    /// <summary>
    /// Sets the first cancel flag for every data chunk delivered.
    /// </summary>
    public void OnData(byte[] payload, string fileName, string objectName, string versionId, bool[] cancel) { cancel[0] = true; }

    public void OnMessage(string etag) { }

    public void OnRequestStarted(int eventType) {
      ConnectionHelper.LogMessage(classBase_, eventType, 1, eventType == 0 ? "S3 Request" : "S3 Response", "Creating bucket.");
    }

    // Get details of request/response for debugging
    public void OnPayload(int category, long threadId, int eventType, byte[] payload) {
      ConnectionHelper.LogBytes(classBase_, category, 3, category == 0 ? "S3 Request" : "S3 Response", payload);
    }
    #endregion
  }
}
