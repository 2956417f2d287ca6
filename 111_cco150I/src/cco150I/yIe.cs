/*
 * Copies connection attributes into an operation's settings, skipping any for which ynS.GG is true
 * so existing settings stay. Some keys are renamed on the way, such as oauthclientid to clientid,
 * and UseHTTPKeepAlive is always set to true.
 */
using System;


namespace cco150I
{
  internal class yIe
  {
    public static void W(yfj doc, yjS cfg)
    {
      yyz langSvc = (yyz)doc.Ie("language.service");
      yjS _connection = langSvc.IQ("_connection");

      if (!ynS.GG(_connection.GetAttr("user")))
        cfg.SetAttr("user", _connection.GetAttr("user"));

      if (!ynS.GG(_connection.GetAttr("password")))
        cfg.SetAttr("password", _connection.GetAttr("password"));

      if (!ynS.GG(_connection.GetAttr("url")))
      {
        string url = _connection.GetAttr("url");
          // The url is cut just after the first ".com", or else just before "index.php". A match
          // at index 0 fails the > 0 tests and leaves the url whole.
          if (url.IndexOf(".com") > 0)
          {
            url = ydf.y(url, 0, url.IndexOf(".com") + 4);
          }
          else if (url.IndexOf("index.php") > 0)
          {
              url = ydf.y(url, 0, url.IndexOf("index.php"));
          }
        cfg.SetAttr("url", url);
      }

      if (!ynS.GG(_connection.GetAttr("oauthclientid")))
        cfg.SetAttr("clientid", _connection.GetAttr("oauthclientid"));

      if (!ynS.GG(_connection.GetAttr("oauthclientsecret")))
        cfg.SetAttr("clientsecret", _connection.GetAttr("oauthclientsecret"));

      if (!ynS.GG(_connection.GetAttr("authsettingslocation")))
        cfg.SetAttr("oauthsettingslocation", _connection.GetAttr("authsettingslocation"));

      cfg.SetAttr("UseHTTPKeepAlive", "true");

      ynS.eX(cfg, _connection);

      if (!ynS.GG(_connection.GetAttr("recordtofile")))
        cfg.SetAttr("recordtofile", _connection.GetAttr("recordtofile"));

      if (!ynS.GG(_connection.GetAttr("__httptestfile")))
        cfg.SetAttr("__httptestfile", _connection.GetAttr("__httptestfile"));

      if (!ynS.GG(_connection.GetAttr("authtoken")))
        cfg.SetAttr("authtoken", _connection.GetAttr("authtoken"));
    }
  }
}
