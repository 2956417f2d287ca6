/*
 * Permanently deletes Dropbox paths: either the single path input, or every path row from a query
 * given in ObjectPathAggregate, run on the context's connection object. Unless ForceDelete is
 * true, each path must first appear in the DeletedResources result. The delete call posts a JSON
 * path to the permanently_delete endpoint and pushes success true only on status 200.
 */
namespace dwo200f
{
  using System;

  using MelmeTro;

  internal class dcW : MelmeTro.RSBOperation
  {
    private xj connection;

    private bool forceDelete;

    public void Exec(MelmeTro.RSBContext context)
    {
      string inputName = "ObjectPathAggregate";
      string objectPathAggregate = context.GetInput(inputName);
      this.connection = ((xj)(object)(context.GetObject("connection")));
      this.forceDelete = Hv.ol(context.GetInput("ForceDelete"), false);
      // An empty aggregate query falls back to the single path input.
      if (Hv.xz(objectPathAggregate))
      {
        DeletePath(context.GetInput("path"), this.forceDelete, context);
      }
      else
      {
        oE rows;
        try
        {
          rows = this.connection.oy().N(new pri(objectPathAggregate));
        }
        catch (Exception exception)
        {
          // Failures while running the aggregate query are wrapped in Hk.
          throw new Hk(exception);
        }
        if ((rows.je() > 0))
        {
          int pathColumn = rows.jl("path");
          while (rows.jX())
          {
            string path = rows.jK(pathColumn);
            DeletePath(path, this.forceDelete, context);
          }
        }
      }
    }

    private void DeletePath(string path, bool force, MelmeTro.RSBContext context)
    {
      if (!(force))
      {
        bool deleted = false;
        // Single quotes are doubled, so O'Neil becomes 'O''Neil', and a null path is queried as
        // empty.
        string query = "SELECT Path FROM DeletedResources WHERE Path='" + (path ?? "").Replace("'", "''") + "'";
        RSBItem[] items = djq.q(query, this.connection);
        foreach (RSBItem i in items)
        {
          // Each matching row triggers its own PermanentlyDelete call.
          if (Hv.FG(i.GetAttr("path"), path, true))
          {
            deleted = true;
            this.PermanentlyDelete(path, context);
          }
        }
        // If no row matched, a 500 error is raised through dct.s.
        if (!(deleted))
        {
          throw dct.s("500", "Path that was requested for permanent deletion was not found.", new object[0]);
        }
      }
      else
      {
        this.PermanentlyDelete(path, context);
      }
    }

    private void PermanentlyDelete(string path, RSBContext context)
    {
      dci request = new dci(context);
      // The path is escaped for the JSON body.
      request.nd("{\"path\":\"" + JsonEscape(path) + "\"}", "https://api.dropboxapi.com/2/files/permanently_delete");
      request.cqa.Pj(this);
      request.N("post");
      // Statuses other than 200 push no item here.
      if ((request.f.ao() == 200))
      {
        context.SetOutput("success", "true");
        context.PushItem();
      }
    }

    private static string JsonEscape(string value)
    {
      if (value == null)
      {
        return "";
      }
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      foreach (char c in value)
      {
        if (c == '"' || c == '\\')
        {
          sb.Append('\\').Append(c);
        }
        else if (c < ' ')
        {
          sb.Append("\\u").Append(((int)c).ToString("x4"));
        }
        else
        {
          sb.Append(c);
        }
      }
      return sb.ToString();
    }

    public string Info()
    {
      string result = null;
      return result;
    }
  }
}
