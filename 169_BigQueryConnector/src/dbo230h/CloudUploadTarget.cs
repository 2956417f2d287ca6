/*
 * Plain holder of bucket, folder, object name, token and headers for storage jobs.
 */
namespace dbo230h
{
  internal class CloudUploadTarget
  {
    public string Bucket;
    public string AccessToken;
    public string ObjectName;
    public string Folder;
    public KKq Headers;
    public CloudUploadTarget()
    { }
  }

}
