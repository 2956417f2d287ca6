/*
 * Uploads one chunk with a single media-type POST to the Cloud Storage upload address. The folder
 * and object path, passed through aa.PY, go in the name parameter. The bytes are taken once in the
 * constructor through chunk.B, so each retry from RetryingCloudJob sends the same bytes on a fresh
 * request and connection. Nb errors are rethrown for the retry loop to handle. Other failures
 * become errors from GoogleStorageUrls.ToError.
 */
using System;

namespace dbo230h
{
  internal sealed class UploadChunkJob : RetryingCloudJob
  {
    private CloudUploadTarget target = null;

    private byte[] data;

    public UploadChunkJob(NC chunk, CloudUploadTarget target, YS settings)
      : base(settings)
    {
      this.target = target;
      data = chunk.B();
    }

    protected internal override void Execute()
    {
      Kqf inputs = SlN.X();
      jD.d(inputs, this.settings);

      KKl url = new KKl();

      String objectPath = CloudRequestBase.CombinePath(this.target.Folder, this.target.ObjectName);

      url.at(GoogleStorageUrls.UploadUrl(this.target.Bucket)).at("?uploadType=media&name=").at(aa.PY(objectPath, true));

      Kj request = new Kj(inputs, this.settings.fa());
      request.Nk(url.ToString());
      CloudRequestBase.AddHeaders(request, this.target.Headers);
      request.tW("Bearer " + this.target.AccessToken);
      request.tv("application/octet-stream");
      request.NU(true);

      KE connection = new KE(request, true);
      connection.k(data);

      Kf client = new Kf();
      try
      {
        client.E(connection, "POST");
      }
      catch (Nb)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw GoogleStorageUrls.ToError(client.A(), ex);
      }
      finally
      {
        connection.F();
      }
    }

  }

}
