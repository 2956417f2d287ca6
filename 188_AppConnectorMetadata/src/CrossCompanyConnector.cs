/*
 * Connector for the cross-company case. ConfigureConnection runs the base setup and may append
 * cross-company=true to CustomURLParams. It throws for the OnPremise edition when Ov holds for the
 * ADFS server key. BuildServiceUrl chooses the data path by edition, and GetCrossCompanySuffix
 * gives the handlers' nf overrides the matching query suffix.
 */
using System;

using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class CrossCompanyConnector : ConnectorBase {
    public override void ConfigureConnection (ConnectionContext context, AuthParameters parameters) {
      // The base step adds the token, version and URL entries before anything below is added.
      base.ConfigureConnection (context, parameters);

      ConnectionProperties connection = (ConnectionProperties) context.oC ("connection");

      if (StringHelper.Ym (connection.CC ("CrossCompany"), false)) {
        TableSource query = (TableSource) context.oC ("query");

        // Stays true for a null query or any other node kind. It is turned off when the kind is
        // vp, vo, vq or vn and the matching child's nested part is non-null.
        bool addCrossCompany = true;

        if (query != null) {
          bool hasNestedSource = (query.U() == NodeKind.vp && query.s().m() != null) ||
                       (query.U() == NodeKind.vo && query.O().m() != null) ||
                       (query.U() == NodeKind.vq && query.z().Q() != null) ||
                       (query.U() == NodeKind.vn && query.c().E() != null);
          if (hasNestedSource) {
            addCrossCompany = false;
          }
        }

        if (addCrossCompany) {
          string customParams = connection.CC ("CustomURLParams");
          // Example: a CustomURLParams value of "a=1" becomes "a=1&cross-company=true", and a null
          // value gives just "cross-company=true".
          parameters.aI ("CustomURLParams", customParams != null ? customParams + "&cross-company=true" : "cross-company=true");
        }
      }
      if (StringHelper.YU ("OnPremise", connection.CC ("Edition")) && StringHelper.Ov (AzureOAuth.AdfsServerKey)) {
        throw new ConnectorException ("500", "The ADFS Server must also be specified when connecting to OnPremse edition!");
      }

      // oR is called for an empty name, "user" and "Password" only after every aI call has run.
      parameters.oR ("");
      parameters.oR ("user");
      parameters.oR ("Password");
    }

    public override string ODataVersion (ConnectionContext context) {
      string version = "4.0";
      return version;
    }

    public override string ClientKey () {
      string key = "CLIENT_KEY_PLACEHOLDER";
      return key;
    }

    public override string SecondaryKey () {
      string key = "SECONDARY_KEY_PLACEHOLDER";
      return key;
    }

    public override string BuildServiceUrl (string url, string apiVersion, ConnectionProperties connection) {
      // Example: after Yf, "host" gives "host/namespaces/AXSF/data/" for the OnPremise edition and
      // "host/data/" otherwise. A trailing slash is not doubled.
      url = StringHelper.Yf (url, true);
      string serviceUrl;
      if (StringHelper.YU ("OnPremise", connection.CC ("Edition"))) {
        serviceUrl = url + (!url.EndsWith ("/") ? "/" : "") + "namespaces/AXSF/data/";
      } else {
        serviceUrl = url + (!url.EndsWith ("/") ? "/" : "") + "data/";
      }
      return serviceUrl;
    }

    public static string GetCrossCompanySuffix (ConnectionProperties connection) {
      string suffix;
      if (StringHelper.Ym (connection.CC ("CrossCompany"), false)) {
        suffix = "?cross-company=true";
      } else {
        suffix = "";
      }
      return suffix;
    }
  }
}
