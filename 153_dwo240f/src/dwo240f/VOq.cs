/*
 * Downloads a document from a site library through a VJZ helper and reports Success and FileData
 * in one pushed item. The remote file is resolved, together with the site URL and library, into a
 * VqO whose M and B parts configure the helper and whose W part names the document. The content
 * goes to a JDW stream when one is supplied in the context, otherwise to the local path. When
 * there is neither, it is returned as FileData. An exception in the transfer becomes Success=false
 * and is not rethrown.
 */
namespace dwo240f
{
  using System;
  using System.Web;

  using MelmeTro;

  class VOq : RSBOperation, VDZ
  {
    private RSBContext context;

    public void Exec(RSBContext context)
    {
      this.context = context;

      // Get a new operation implementation
      VJZ operationImpl = new VJZ(this);

      VqM.y(context, operationImpl);
      if (LA.R())
      {
        throw VAB.y("SharePoint Exception", "This operation is not supported in the GAE platform.");
      }

      String downloadPath = context.GetInput("localfile");

      var streamObject = context.GetObject("FileDownloadStream");

      String siteURL = context.GetInput("siteurl");
      String library = context.GetInput("library");
      String remoteFile = context.GetInput("remotefile");
      if (remoteFile.ToLower().StartsWith("http://") || remoteFile.ToLower().StartsWith("https://"))
      {
        VqM.l(siteURL, library, remoteFile);
      }
      VqO instance = VqM.w(siteURL, library, remoteFile);
      // isStreaming is true for any stream object, even one that is not a JDW. Such an object is
      // not given to the helper, yet it still stops FileData from being returned.
      Boolean isStreaming = (streamObject != null);

      // The check is made on the VqO's W part, so it applies after the inputs have been resolved.
      if (LA.Gh(instance.W))
      {
        throw VAB.y("SharePoint Exception", "The remote file must be specified.");
      }
      if (!LA.Gh(downloadPath))
      {
        fk connection = (fk) context.GetObject("connection");
        connection.G(hD.W, "DownloadDocument");
      }
      try
      {
        operationImpl.l(instance.M);
        operationImpl.BR(instance.B);

        // Name of local file for temporary storage while being transferred
        operationImpl.t(downloadPath);
        operationImpl.x("DownloadDocument");
        if (streamObject is JDW)
        {
          operationImpl.Et((JDW) streamObject);
        }
        else
        {
          operationImpl.t(downloadPath);
        }

        // Ez(false) is called only when there is neither a stream object nor a local path, the
        // same case in which FileData is filled from LA.sW of the VJX x() result.
        if (!isStreaming && LA.Gh(downloadPath))
        {
          operationImpl.Ez(false);
        }
        operationImpl.Be(instance.W);
        VqM.w(context, operationImpl);

        String file = null;
        if (!isStreaming && LA.Gh(downloadPath))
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

    private void exportValues(RSBContext context, bool success, String fileData)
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

    public void s(String p0, String p1, String p2, String p3, String p4, String p5, String p6, bool p7)
    {
    }

    public void B(String p0, String p1, String p2, long p3, String p4, String p5)
    {
    }

    public void k(int p0, String p1, String p2)
    {
    }

    public void V(byte[] p0, String p1, String p2, String p3, bool[] p4)
    {
      try
      {
        p4[0] = VB.n(context, p0, p4[0]);
      }
      catch (System.Exception) 
      {
      }
    }
  }

}
