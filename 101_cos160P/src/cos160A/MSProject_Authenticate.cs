/*
 * Holds two commands. One obtains an OAuth access token by running Init and then
 * ProcessAccessToken. AuthenticateCommand checks the url, user and password inputs, asks
 * MSProjectAuthenticator for an auth cookie, and stores that cookie in the connection cache. Both
 * commands return fixed XML metadata, and AuthenticateCommand also gathers records it receives
 * into cachedData.
 */
using System.Data.SqlClient;

namespace cos160A {
  class GetOAuthAccessTokenCommand : OAuthAccessTokenProcessor, ICommand {
    #region ICommand members

    public void Execute(RequestState state) {
      Init(state);
      ProcessAccessToken(state);
    }

    #endregion

    public string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      writer.WriteLine("<input name='*'               desc='Inputs may vary for various operations.' />");
      writer.WriteLine("<output name='id'             desc='Id of the returned entity.' />");
      writer.WriteLine("<output name='*'              desc='Entities may be returned with many values.' />");
      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }
  }

  class AuthenticateCommand : CmdProcessor, ICommand, IMetaInfo {

    public void Execute(RequestState state) {
      Init(state);
      ProcessAuthentication(state);
    }

    public void ProcessAuthentication(RequestState state) {
      string cookie;
      // The url check comes first, so a request missing both url and credentials reports the url
      // error.
      if (StringUtil.IsEmpty(this.Input.GetAttr("url")))
        throw new RSBException("MSProject", "Please specify the URL to connect to.");
      // Both user and password must be non-empty; if either is missing the method throws before
      // any authentication call.
      if (StringUtil.IsEmpty(this.Input.GetAttr("user")) || StringUtil.IsEmpty(this.Input.GetAttr("password")))
        throw new RSBException("MSProject", "Please specify either the user and password or the authcookie to authenticate to MSProject.");
      // The full input is passed along with the three values it was read from.
      cookie = MSProjectAuthenticator.GetAuthCookie(this.Input.GetAttr("user"), this.Input.GetAttr("password"), this.Input.GetAttr("url"), this.Input);
      // The cache is only written after all three inputs are present and GetAuthCookie returns
      // without throwing.
      connectionCache.Put("cookie", cookie);
      connectionCache.Save();
    }

    public string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      writer.WriteLine("<input name='*'               desc='Inputs may vary for various operations.' />");
      writer.WriteLine("<output name='id'             desc='Id of the returned entity.' />");
      writer.WriteLine("<output name='*'              desc='Entities may be returned with many values.' />");
      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }

    /// <summary>
    /// Each record received is unwrapped to its DataItem and appended to cachedData.
    /// </summary>
    public void OnRecord(Record record) {
      // Casting through object makes this a runtime check; a record that is not an ItemRecord
      // throws InvalidCastException.
      DataItem cacheObject = ((ItemRecord) ((object) record)).GetItem();
      cachedData.Add(cacheObject);
    }
  }
 }
