/*
 * Sends one write as JSON to the files, assets or projects API. URL choice depends on f and m. The
 * xmlRequestPath/xmlRequestPathValue pairs fill an NB JSON body, except that the pair matching the
 * id path supplies resourceId. Ids are appended to the URL according to the operation, and the
 * operation may then be overridden. The raw response is always returned as responseXml.
 */
namespace dxo230F {
internal class ksN : kHj, us {
  public string UJ() {
    string text = "";
    return text;
  }

  private void AddRequestPaths(vHL<string> paths, vHL<string> values) {
    for (int num = 0; num < U.Yd("xmlRequestPath"); num++) {
      string text = U.dh("xmlRequestPath", num);
      if (!AQ.hL(text)) {
        paths.Add(U.dh("xmlRequestPath", num));
        values.Add(U.dh("xmlRequestPathValue", num));
      }
    }
  }

  public void ki(CGt context) {
    l(context);
    if (AQ.hL(m)) {
      throw new yw("XeroOpsSendJsonData", "Resource must be set.");
    }

    // Associations post to the Files URL, and the file id and "/Associations" are added later. For
    // other f values the url stays null.
    bool isAssociations = f == kHj.Px.XeroFiles && m.Equals("Associations");
    string url = null;
    if (isAssociations) {
      url = "https://api.xero.com/files.xro/1.0/Files";
    } else if (f == kHj.Px.XeroFiles) {
      url = "https://api.xero.com/files.xro/1.0/" + m;
    } else if (f == kHj.Px.XeroAssets) {
      url = "https://api.xero.com/assets.xro/1.0/" + m;
    } else if (f == kHj.Px.XeroProjects) {
      url = "https://api.xero.com/projects.xro/2.0/projects";
    }

    NB json = new NB();
    if (context.Yd("xmlRequestPath") != context.Yd("xmlRequestPathValue")) {
      throw new yw("Xero", "You must specify an xmlRequestPath for each xmlRequestPathValue, and vice versa.");
    }

    vHL<string> paths = new vHL<string>();
    vHL<string> values = new vHL<string>();
    AddRequestPaths(paths, values);
    string resourceId = "";
    string operation = context.Yf("Operation");
    if (AQ.hL(operation)) {
      throw new yw("XeroOpsSendJsonData", "Operation must be set");
    }

    // Upper-casing makes every later operation comparison case-insensitive.
    operation = operation.ToUpper();
    string idPath = null;
    // idPath picks the pair whose value becomes resourceId instead of body content. The tasks/time
    // INSERT entry has no leading slash. For tasks/time non-inserts idPath stays null, so no path
    // matches and ResourceId comes from the context.
    if (isAssociations) {
      idPath = "/FileId";
    } else if (f == kHj.Px.XeroFiles) {
      idPath = "/Id";
    } else if (f == kHj.Px.XeroProjects) {
      if (m.Equals("projects")) {
        idPath = "/projectId";
      } else if (m.Equals("tasks") || m.Equals("time")) {
        if (operation.Equals("INSERT")) {
          idPath = "projectId";
        } else {
          resourceId = context.Yf("ResourceId");
        }
      }
    }

    // When f has no prefix, itemPrefix stays empty, which every path starts with, so kkx.n is
    // called with length 0.
    string itemPrefix = "";
    if (f == kHj.Px.XeroFiles) {
      itemPrefix = "/Items/";
    } else if (f == kHj.Px.XeroAssets || f == kHj.Px.XeroProjects) {
      itemPrefix = "items/";
    }

    bool hasStatus = false;
    for (int i = 0; i < paths.ho(); i++) {
      string path = paths.fC(i);
      if (path.StartsWith(itemPrefix)) {
        path = kkx.n(path, itemPrefix.Length);
      }

      // Any path ending in "status" switches a projects write to PATCH further down.
      if (path.EndsWith("status")) {
        hasStatus = true;
      }

      // The id value is not written into the JSON. A project estimate value is stored as
      // estimateAmount with Ny<NA>.akb, and every other path uses Ny<NA>.aka.
      if (path.Equals(idPath)) {
        resourceId = values.fC(i);
      } else if (f == kHj.Px.XeroProjects && m.Equals("projects") && (path.Equals("estimate/value") || path.Equals("/estimate/value"))) {
        json.r("/json/estimateAmount", values.fC(i), Ny<NA>.akb);
      } else {
        json.r("/json/" + path, values.fC(i), Ny<NA>.aka);
      }
    }

    // Examples: projects UPDATE with id abc gives ".../projects/abc"; tasks INSERT with projectId
    // p1 gives ".../projects/p1/tasks"; tasks UPDATE with "p1/t9" gives
    // ".../projects/p1/tasks/t9".
    if (f == kHj.Px.XeroFiles && operation.Equals("UPDATE")) {
      q(resourceId);
      url = url + "/" + resourceId;
    } else if (f == kHj.Px.XeroProjects) {
      if (m.Equals("projects") && operation.Equals("UPDATE")) {
        q(resourceId);
        url = url + "/" + resourceId;
      } else if (m.Equals("tasks") || m.Equals("time")) {
        if (operation.Equals("INSERT")) {
          url = url + "/" + resourceId + "/" + m;
        } else if (operation.Equals("UPDATE")) {
          string[] array = AQ.WF(resourceId, '/');
          // A malformed compound id raises an error before anything is sent.
          if (array.Length != 2) {
            throw new yw("XeroOpsSendJsonData", "ResourceId must be in the form projectId/itemId.");
          }

          q(array[0]);
          q(array[1]);
          url = url + "/" + array[0] + "/" + m + "/" + array[1];
        }
      }
    } else if (isAssociations) {
      q(resourceId);
      url = url + "/" + resourceId + "/Associations";
    }

    // Assets always send as INSERT, and this happens after the URL is built.
    if (f == kHj.Px.XeroAssets) {
      operation = "INSERT";
    }

    if (f == kHj.Px.XeroProjects && m.Equals("projects") && hasStatus) {
      operation = "PATCH";
    }

    string body = json.ToString();
    ktM settings = context.pd();
    settings.TR(context.ps());
    H(settings);
    ki request = new ki(settings, OH.ts(context));
    request.Gu(url);
    request.Af("application/json");
    request.Z("UTF-8");
    // Any other operation throws after the URL and body are built but before sending.
    if (operation.Equals("UPDATE") || operation.Equals("INSERT") || operation.Equals("PATCH")) {
      request.D(x());
    } else {
      throw new yw("XeroOpsSendData", "Invalid operation type specified.");
    }

    D(request, m, true);
    kj client = new kj(request);
    client.E(body.Trim());
    kL response = new kL();
    client.c(response);
    try {
      // Here UPDATE calls H() and INSERT calls r(), the reverse of the mapping in ksC.
      if (operation.Equals("UPDATE")) {
        client.H();
      } else if (operation.Equals("INSERT")) {
        client.r();
      } else if (operation.Equals("PATCH")) {
        client.q();
      }
    } catch (yw ex) {
      if (kkx.l(operation, "INSERT")) {
        A = true;
      } else {
        A = false;
      }

      E(context, ex, response, client.N());
    } finally {
      kHr.G(context, client.N());
      client.O();
    }

    // No jv parsing happens here; the raw response is returned.
    context.@do("success", "true");
    context.@do("responseXml", response.M());
    context.pf();
  }
}
}
