/*
 * Removes the target object from Google Cloud Storage with two requests to the same object
 * address: a PATCH that sets eventBasedHold to false, then a DELETE. Both requests carry the
 * target's extra headers and its access token as bearer, and each connection is closed whether or
 * not its request succeeds. Nb errors pass through unchanged, and GoogleStorageUrls.ToError
 * rebuilds other failures from the response body.
 */
using System;

namespace dbo230h
{
  internal sealed class ReleaseAndDeleteJob : CloudJob
  {
    private CloudUploadTarget target = null;

    public ReleaseAndDeleteJob(CloudUploadTarget target, YS settings)
      : base(settings)
    {
      this.target = target;
    }

    public override void Run()
    {
      Kqf inputs = SlN.X();
      jD.d(inputs, this.settings);

      KKl url = new KKl();

      String objectPath = CloudRequestBase.CombinePath(this.target.Folder, this.target.ObjectName);

      url.at(GoogleStorageUrls.ObjectUrl(this.target.Bucket, objectPath));

      Kj request = new Kj(inputs, this.settings.fa());
      request.Nk(url.ToString());
      CloudRequestBase.AddHeaders(request, this.target.Headers);
      request.tW("Bearer " + this.target.AccessToken);
      request.tv("application/json");

      KE connection = new KE(request, true);
      // The hold is released first because Cloud Storage refuses to delete an object under an
      // event-based hold; if the PATCH fails, the DELETE is never sent.
      connection.P("{\"eventBasedHold\": false}");

      Kf client = new Kf();
      try
      {
        client.E(connection, "PATCH");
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

      request = new Kj(inputs, this.settings.fa());
      request.Nk(url.ToString());
      CloudRequestBase.AddHeaders(request, this.target.Headers);
      request.tW("Bearer " + this.target.AccessToken);

      connection = new KE(request, true);

      client = new Kf();
      try
      {
        client.E(connection, "DELETE");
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
