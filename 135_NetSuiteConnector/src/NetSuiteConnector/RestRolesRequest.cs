/*
 * Calls the NetSuite REST roles endpoint with email and password credentials and writes each
 * returned account, role and data center domain set into config. The reply is read into a
 * JsonDocument2, and on failure an error message is taken from the reply body when one can be
 * read. GetJsonValue reads one path and strips surrounding quotes, returning an empty string when
 * reading fails.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;

namespace NetSuiteConnector {
  internal class RestRolesRequest : RequestBase, IRecordHandler {
    public string GetHeaderXml() {
      string st = "";
      return st;
    }

    public void Execute(ConfigSource config) {
      // This method is to get information about the session and the roles the user has.
      aek = config;
      RequireField("user"); // required
      RequireField("password"); // required
      RequireField("resturl"); // required

      ServiceProxy client = new ServiceProxy(config.Pm(), TypeMapper.ug(config));

      String user = config.nn("user");
      String password = config.nn("password");

      // The authentication header.
      client.O("NLAuth nlauth_email=" + user + ", nlauth_signature=" + password);

      // The REST site online login instructions.
      client.mF(config.nn("resturl") + "/rest/roles");

      // The stream is released in the finally block whether or not reading succeeds.
      ResourceStream stream = CreateClient(client);

      JsonDocument2 json = new JsonDocument2();
      JsonReader reader = new JsonReader();
      try {
        String inbuff = "";

        inbuff = reader.e(stream);
        json.E(inbuff);
      }

      catch (Exception ex) {
        String ErrorDesc = "";
        try {
          // An error description is tried only when Ot reports false for what U returns. Any
          // failure while parsing it is swallowed so the original exception is still reported.
          if (!StringUtil.Ot(reader.U())) {
            json.E(reader.U());
            ErrorDesc = GetJsonValue(json, "/json/error/message");
          }
        }

        catch (Exception) {
          //Couldn't Read Error.
        }

        // Without a description, the original exception text is thrown. With one, both are
        // combined into a single message.
        if (StringUtil.Ot(ErrorDesc)) {
          throw (new ConnectorException(StringUtil.kl(ex)));
        } else {
          throw (ErrorMessages2.CreateException("Core", "{0}\r\n Inner Exception: {1}", new object[] { StringUtil.kl(ex), ErrorDesc }));
        }
      }

      finally {
        stream.l();
      }

      json.p("/json");
      // The value d returns after /json is selected bounds the loop over role entries.
      int count = json.d();
      for (int i = 0; i < count; i++) {
        // Array paths here are 1-based, so loop index 0 reads /json/[1].
        config.qY("account_internalId", GetJsonValue(json, "/json/[" + (1 + i) + "]/account/internalId"));
        config.qY("account_name", GetJsonValue(json, "/json/[" + (1 + i) + "]/account/name"));

        config.qY("role_internalId", GetJsonValue(json, "/json/[" + (1 + i) + "]/role/internalId"));
        config.qY("role_name", GetJsonValue(json, "/json/[" + (1 + i) + "]/role/name"));

        config.qY("restDomain", GetJsonValue(json, "/json/[" + (1 + i) + "]/dataCenterURLs/restDomain"));
        config.qY("systemDomain", GetJsonValue(json, "/json/[" + (1 + i) + "]/dataCenterURLs/systemDomain"));
        config.qY("webservicesDomain", GetJsonValue(json, "/json/[" + (1 + i) + "]/dataCenterURLs/webservicesDomain"));

        // Pc runs once per entry, after all seven values for that entry are set.
        config.Pc();
      }
    }

    /// <summary>
    /// Returns an empty string when the path can't be read. An empty value skips the quote check
    /// because IndexOf returns -1 first. A value that starts and ends with a quote is passed to l
    /// with 1 and Length - 1 before OF runs.
    /// </summary>
    private String GetJsonValue(JsonDocument2 json, String path) {
      String Value = "";

      try {
        json.p(path);
        Value = json.B();
        if (Value.IndexOf('"') == 0 && Value[Value.Length - 1] == '"') {
          Value = TextSlicer.l(Value, 1, Value.Length - 1);
        }

        Value = StringUtil.OF(Value);
      }

      catch (Exception) {
        //Moving on.
      }

      return Value;
    }
  }
}
