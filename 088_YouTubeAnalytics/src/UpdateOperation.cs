/*
 * Update command. After K runs, it targets D plus the 'tableName' value. 'postdata' is set to the
 * result of f for that table with an empty list. HttpRequestOperation then runs with requesttype
 * PUT, which it handles in its own branch with JsonContentType.
 */
namespace YouTubeAnalytics
{
  #region UpdateOperation
  internal class UpdateOperation : YouTubeOperationBase, ICommand
  {
    #region ICommand Members
    public void Execute(CommandRequest request) {
      this.K(request);

      string tableName = this.p.bS("tableName");
      string url = YouTubeOperationBase.D + tableName;

      this.p.Ry("url", url);
      // An empty list is passed to f on every call, so no caller-supplied list reaches it.
      this.p.Ry("postdata", this.f(tableName, new ItemList<string>()));
      this.p.Ry("requesttype", "PUT");
      
      this.P.yb(new HttpRequestOperation(), this.p);
    }
    /// <summary>
    /// Returns the same rsb:info block as HttpRequestOperation.GetDescription, with wildcard inputs
    /// and outputs.
    /// </summary>
    public string GetDescription() {
      TextBuilder description = new TextBuilder();
      description.ix("<rsb:info                     desc='Executes a request against Hubspot.'>");
      description.ix("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      description.ix("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      description.ix("</rsb:info>");

      string result = description.ToString();
      return result;
    }
    #endregion
  }
  #endregion
}
