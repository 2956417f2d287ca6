/*
 * Empties a Box trash. Exec lists trashed items through a SQL query on the connection, limited to
 * AsUserId when given, after checking that this user exists. It then calls DeleteTrashedItem for
 * each item in order, stops at the first failure and throws a 500 error.
 */
using System;

namespace dwo240f
{
  internal class JhJ : MelmeTro.RSBOperation
  {
    public void Exec(MelmeTro.RSBContext context)
    {
      string query = "SELECT Id, type FROM TrashedItems";
      if (!LA.Gh(context.GetInput("AsUserId")))
      {
        // Single quotes are doubled before the id goes into the SQL text; for example, O'Neil
        // becomes O''Neil.
        string userId = context.GetInput("AsUserId").Replace("'", "''");
        string sql = "SELECT Id FROM Users WHERE Id = '" + userId + "'";
        if (JYN.x(sql, (fk) context.GetObject("connection")).Length == 0)
          throw JXY.c("Box | EmptyTrash", "User with id {0} does not exist.", new object[1] { context.GetInput("AsUserId") });
        query = query + " WHERE AsUserId ='" + userId + "'";
      }
      MelmeTro.RSBItem[] trashedItems = JYN.x(query, (fk) context.GetObject("connection"));
      // This starts true, so an empty trash still reports success. Items deleted before a failure
      // stay deleted.
      bool deleted = true;
      foreach (MelmeTro.RSBItem rsbItem in trashedItems)
      {
        deleted = JhJ.DeleteTrashedItem(context, rsbItem.GetAttr("id"), rsbItem.GetAttr("type"));
        if (!deleted)
          break;
      }
      if (!deleted)
        throw JXY.c("500", "Trash could not be deleted successfully", new object[0]);
      context.SetOutput("success", "true");
      context.PushItem();
    }

    private static bool DeleteTrashedItem(MelmeTro.RSBContext context, string itemId, string itemType)
    {
      // Type file picks the files trash endpoint, type folder the folders one, and any other type
      // the web_links one.
      string URL = LA.NL(itemType, "file") ? "https://api.box.com/2.0/files/{0}/trash" : (LA.NL(itemType, "folder") ? "https://api.box.com/2.0/folders/{0}/trash" : "https://api.box.com/2.0/web_links/{0}/trash");
      VJ vJ = new VJ(context.GetInputItem(), IO.cQ(context));
      vJ.Q("Bearer " + context.GetInput("accesstoken"));
      string asUserId = context.GetInput("AsUserId");
      if (!LA.Gh(asUserId))
        vJ.G("As-User", asUserId);
      vJ.jQ(LA.EY(URL, itemId));
      Ju ju = new Ju(vJ);
      try
      {
        ju.R();
      }
      catch (Exception)
      {
        return false;
      }
      finally
      {
        ju.v();
      }
      return true;
    }

    public string Info()
    {
      string str = "";
      return str;
    }
  }
}
