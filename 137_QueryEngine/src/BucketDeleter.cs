/*
 * Deletes the bucket named by the editor's "Bucket" value. It uses the same builder setup as
 * bucket creation but without an access policy, then calls H() on the builder, then writes Bucket,
 * success=true and a confirmation back.
 */
namespace QueryEngine {
  // Called to delete a bucket
  internal class BucketDeleter : IReportWriter {
    public string GetReport() { return ""; }

    public void WriteReport(IDocumentEditor classBase) {
      string bucket = classBase.vN("Bucket");
      S3RequestBuilder sqlsvrS3Connection = new S3RequestBuilder();

      if (StringUtil.V()) {
        StringUtil.Mo(classBase, null);
        sqlsvrS3Connection.NF("UsePlatformHTTPClient=true");
      }
      sqlsvrS3Connection.W(bucket);
      ConnectionHelper.ApplyConnectionSettings(classBase, sqlsvrS3Connection);
      sqlsvrS3Connection.H();

      classBase.bm("Bucket", bucket);
      classBase.bm("success", "true");
      classBase.bX("Bucket Deleted", "Bucket " + bucket + " deleted.");
    }
  }
}
