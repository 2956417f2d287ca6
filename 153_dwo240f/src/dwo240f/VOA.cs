/*
 * Runs one download request through a VqT helper and reports the result as one output item. After
 * VqM.y has set the helper up from the context, the run throws at once when LA.R() is true.
 * Otherwise the helper gets the local path, a stream object from the context if there is one, and
 * the remote URL. Success and, in one case, FileData are exported through exportValues. An
 * exception during the transfer is reported through VqM and becomes a Success=false row; it is not
 * rethrown.
 */
namespace dwo240f
{
  using System;

  using MelmeTro;

  class VOA : RSBOperation, VWu
  {
    private RSBContext context;

    public void Exec(RSBContext context)
    {
      this.context = context;

      // Get a new operation implementation
      VqT operationImpl = new VqT(this);

      VqM.y(context, operationImpl);
      if (LA.R())
      {
        throw VAB.y("SharePoint Exception", "This operation is not supported in the GAE platform.");
      }

      String downloadPath = LA.LU(context.GetInput("localfile"), "");

      String remoteUrl = context.GetInput("remotefile");
      var streamObject = context.GetObject("stream:filestream");
      // hasStream is taken before the try and decides two things: whether Et receives the stream
      // and whether FileData is filled at the end.
      Boolean hasStream = (streamObject != null);
      if (!LA.Gh(downloadPath))
      {
        fk connection = (fk) context.GetObject("connection");
        connection.G(hD.W, "DownloadAttachment");
      }
      try
      {
        operationImpl.m(downloadPath);
        if (hasStream)
        {
          operationImpl.Et((JDW)context.GetObject("stream:filestream"));
        }
        operationImpl.Ez(false);
        // The URL is rewritten by LA.ot with space and %20 arguments only when both LA checks on
        // remoteUrl pass. Otherwise it reaches operationImpl.c unchanged.
        if ((LA.oY(remoteUrl, "", true) || LA.oY(remoteUrl, "", true)) && LA.ob(remoteUrl, " ", false))
        {
          remoteUrl = LA.ot(remoteUrl, " ", "%20");
        }
        operationImpl.c(remoteUrl);
        VqM.w(context, operationImpl);

        String file = null;
        // FileData is filled only when there is no stream and the downloadPath check passes. Every
        // other successful case exports null.
        if (!hasStream && LA.Gh(downloadPath))
        {
          file = LA.sW(((VJX) operationImpl).x());
        }
        exportValues(context, true, file);
      }
      catch (System.Exception e)
      {
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
        exportValues(context, false, null);
      }
    }

    /// <summary>
    /// Writes both outputs and pushes exactly one item. On failure, FileData is null whatever
    /// fileData holds.
    /// </summary>
    private void exportValues(RSBContext context, Boolean success, String fileData)
    {
      context.SetOutput("Success", success ? "true" : "false");

      context.SetOutput("FileData", success ? fileData : null);

      // Push the default item
      context.PushItem();
    }

    public String Info()
    {
      String info = "";
      return info;
    }

    /// <summary>
    /// These VWu members have empty bodies, so any call into them through the VqT built with this
    /// has no effect here.
    /// </summary>
    public void fk(String p0)
    {
    }

    public void Lu(int p0, String p1)
    {
    }

    public void Jg(int p0, String p1, String p2, String p3)
    {
    }

  }

}
