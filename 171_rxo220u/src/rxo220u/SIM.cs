/*
 * Queue job that uploads one part of a multipart upload. aa builds its own SIh, attaches the part
 * bytes and a content type derived from the key and ExtensionMap, then sends part partNumber under
 * uploadId.
 */
namespace rxo220u {
  internal sealed class SIM:JJc {
    private readonly int partNumber;
    private readonly byte[] partData;
    private readonly string key;
    private readonly string uploadId;
    private readonly Seh settings;
    public SIM(int partNumber, string key, string uploadId, byte[] partData, Seh settings):base() {
      this.partNumber=partNumber;
      this.partData=partData;
      this.key=key;
      this.uploadId=uploadId;
      this.settings=settings;
    }
    public void aa(JcY queue) {
      SIh client=new SIh(settings);
      client.R(partData);
      client.S(SRe.C(key,settings.K("ExtensionMap")));
      client.j(key,partNumber,uploadId);
    }
    public string NQ() {
      // The name includes the part number, so part 3 is named "S3UploadPartJob-3".
      string jobName="S3UploadPartJob-"+partNumber;
      return jobName;
    }
  }
}
