/*
 * Copies settings from the language service's _connection row onto a request row, renaming them on
 * the way. For example, Url becomes url, _userconnection becomes connectionid and httptestfile
 * becomes __httptestfile.
 */
using System;
namespace Compression.Tables {
    internal class ConnectionSettingsCopier
    {
        public static void CopyConnectionAttributes(IServiceContext ctxt, ResultRow Query)
        {
          ILanguageService languageService = (ILanguageService) ctxt.hk("language.service");
          ResultRow connection = languageService.hG("_connection");
          // TextValidator.Rp is called on both rows before any of the named attributes below is
          // set.
          TextValidator.Rp(Query, connection);
          // Each setting is written only when TextValidator.Tw returns false for its value;
          // otherwise the request row keeps whatever it already holds under that key.
          if (!TextValidator.Tw(connection.GetAttr("Url")))
            Query.SetAttr("url", connection.GetAttr("Url"));
          if (!TextValidator.Tw(connection.GetAttr("User")))
            Query.SetAttr("user", connection.GetAttr("User"));
          if (!TextValidator.Tw(connection.GetAttr("Password")))
            Query.SetAttr("password", connection.GetAttr("Password"));
          // The value is stored as connectionid, the same input name that
          // CloseAliveConnectionsOperation reads.
          if (!TextValidator.Tw(connection.GetAttr("_userconnection")))
            Query.SetAttr("connectionid", connection.GetAttr("_userconnection"));
          if (!TextValidator.Tw(connection.GetAttr("httptestfile")))
            Query.SetAttr("__httptestfile", connection.GetAttr("httptestfile"));
          if (!TextValidator.Tw(connection.GetAttr("Location")))
            Query.SetAttr("location", connection.GetAttr("Location"));
          if (!TextValidator.Tw(connection.GetAttr("Cluster")))
            Query.SetAttr("cluster", connection.GetAttr("Cluster"));
          if (!TextValidator.Tw(connection.GetAttr("InternalConfig")))
            Query.SetAttr("internalconfig", connection.GetAttr("InternalConfig"));
          if (!TextValidator.Tw(connection.GetAttr("Version")))
            Query.SetAttr("version", connection.GetAttr("Version"));
        }
    }
}
