/*
 * Copies a Box folder into another folder, optionally renaming it, and reports Success True. Exec
 * registers the error and success JSON paths M and Y through Hv.Fe and sets the bearer and As-User
 * headers. It builds a JSON body with the parent id and an optional name and sends it with aQ to
 * the folder's copy endpoint. The reply is parsed at /json through dG, whose dr handler aj clears
 * every output attribute except id.
 */
namespace dwo200f
{
  using System;

  using MelmeTro;

  internal class dcH : MelmeTro.RSBOperation, dr
  {
    public static string[] M =
    {
      #region ErrorPaths-0
      #region Exception
      "/json/message",
      "/json/context_info/errors/*/message"
      #endregion
      #endregion
    };

    public static string[] Y =
    {
      #region SuccessPaths-0
      "/json/status"
      #endregion
    };

    public void Exec(MelmeTro.RSBContext context)
    {
      MelmeTro.RSBItem item = context.CreateItem();
      Hv.iL(context.GetInputItem(), item, false);
      Hv.Fe(item, M, Y);
      dG logger = new dG(context);
      logger.s((dr)this);
      dp client = new dp(item);
      client.YY("Bearer " + item.GetAttr("accesstoken"));
      client.c("*/*");
      client.U("Expect", "100-Continue");
      client.U("Proxy-Connection", "Keep-Alive");
      string asUserId = context.GetInput("AsUserId");
      if (!Hv.xz(asUserId))
      {
        client.U("As-User", asUserId);
      }
      // FolderID and DestinationFolderId are both required and checked before any request is sent;
      // NewName is optional.
      string folderId = context.GetOutputItem().GetAttr("FolderID");
      if (Hv.xz(folderId))
      {
        throw new RSBException("500", "folderID input is required.");
      }
      string destinationFolderId = context.GetOutputItem().GetAttr("DestinationFolderId");
      string newName = context.GetOutputItem().GetAttr("NewName");
      jq body = new jq();

      if (!Hv.xz(destinationFolderId))
      {
        body.b("/json/parent/id", destinationFolderId, dm.J);
      }
      else
      {
        throw new RSBException("500", "DestinationFolderId input is required.");
      }
      if (!Hv.xz(newName))
      { 
        body.b("/json/name", newName, dm.J);
      }
      string url = "https://api.box.com/2.0/folders/" + folderId + "/copy";
      client.RL(url);
      qi response = new qi();
      qy http = new qy(client);
      http.aj(response);
      http.aQ(body.ToString());
      // http.w() runs even when g throws.
      try
      {
        http.g();
      }
      finally
      {
        http.w();
      }
      logger.x(response.b(), "/json");
      context.SetOutput("Success", "True");
      context.PushItem();
    }

    public string Info()
    {
      string result = null;
      return result;
    }

    public void aj(MelmeTro.RSBContext context)
    {
      string[] attributes = context.GetOutputItem().ListAttrs();
      for (int i = 0; (i < attributes.Length); i++)
      {
        if (!Hv.of(attributes[i], "id"))
        {
          context.GetOutputItem().ClearAttrs(attributes[i]);
        }
      }
    }

    public void ay(pjk<MelmeTro.RSBItem> items)
    {
    }
  }
}
