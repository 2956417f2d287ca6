using System;

namespace SharePointConnector {
  internal class ServiceDocumentWriter : ODataWriterBase {
    public override void CompleteDocument(ODataContext context) {
      bool started = cvt;
      if (!started) {
        this.BeginDocument(context);
      }

      WriteServiceFooter();
      YR(context);
    }

    protected internal string baseUri = "";
    public override void WriteResourceEntry(ODataContext context, ODataMessage entry) {
      bool skip = cvt;
      if (!skip) {
        this.BeginDocument(context);
      }

      skip = entry == null
         || ODataHelper.hY(entry.k(
        "odata:kind")) || ODataHelper.hY(entry.k("odata:name")) || !entry.k("odata:kind")
        .ToLower().Equals("entityset");
      if (!skip) {
        this.WriteCollection(entry.k("odata:name"));
      }
      else {
        skip = entry == null || ODataHelper.hY(entry.k("odata:kind")) || ODataHelper.hY(entry.k("odata:name")) ||
          !entry.k("odata:kind").ToLower().Equals("singleton") || !(e >= ODataWriterBase.C);
        if (!skip) {
          this.WriteCollection("metadata:singleton", entry.k("odata:name"));
        }
      }

      YR(context);
    }
    /// <summary> Writes the preamble for the Workspace response. </summary>
    ///  <param name="name"> the name of the workspace to output </param>
    protected internal virtual void WriteServiceHeader(string name) {
      cvs.vc("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
      cvs.vc("<service xml:base=\"");
      bool skip = !(name == null);
      if (!skip) {
        name = "Default";
      }

      cvs.vc(baseUri);
      cvs.vc("\" ");
      cvs.vc("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
      cvs.vc("xmlns:app=\"http://www.w3.org/2007/app\" ");
      skip = !(e >= ODataWriterBase.C);
      if (!skip) {
        cvs.vc("xmlns:metadata=\"")
          .vc("http://docs.oasis-open.org/odata/ns/metadata")
          .vc("\" ");
        cvs.vc("metadata:context=\"$metadata\" ");
      }

      cvs.vc("xmlns=\"http://www.w3.org/2007/app\">\r\n");
      cvs.vc(ODataWriterBase.a + "<workspace>\r\n");
      cvs.vc(ODataWriterBase.s + "<atom:title>" + name + "</atom:title>\r\n");
    }
    /// <summary> Outputs the specified collection name into the Workspace Response. </summary>
    ///  <param name="name"> The name of the resource collection </param>
    protected internal virtual void WriteCollection(string name) {
      this.WriteCollection("collection", name);
    }
    /// <summary> Outputs the specified resource name into the specified element in the Workspace
    /// Response. </summary>
    ///  <param name="element">The element to output into </param> <param name="name">The name of the resource collection </param>
    protected internal virtual void WriteCollection(string element, string name) {
      cvs.vc(ODataWriterBase.s + "<" + element + " href=\"");
      cvs.vc(StringHelper.C(name));
      cvs.vc("\">\r\n");
      cvs.vc(ODataWriterBase.Q + "<atom:title>");
      cvs.vc(StringHelper.C(name));
      cvs.vc("</atom:title>\r\n");
      cvs.vc(ODataWriterBase.s + "</" + element + ">\r\n");
    }

    /// <summary> Writes the trailer for the Response. </summary>
    protected internal virtual void WriteServiceFooter() {
      cvs.vc(ODataWriterBase.a + "</workspace>\r\n</service>\r\n");
    }
    /// <summary> Sets the base URI from the specified request and writes the header. </summary>
    ///  <param name="context">The context describing the request </param>
    protected internal void BeginDocument(ODataContext context) {
      cvt = true;
      ODataMessage request = context.p();
      baseUri = request.k("rss:link");
      int index;
      string identity;
      bool skip = request == null || request.k("odata:link") == null;
      if (!skip) {
        baseUri = request.k("odata:link");
        skip = !(baseUri == null);
        if (!skip) {
          baseUri = "";
        }

        index = baseUri.IndexOf(".rsc");
        skip = index <= -1;
        if (!skip) {
          baseUri = StringUtil.H(baseUri, 0, index + 4) + "/";
        }

        identity = IdentityEncoder.t(RequestIdentity.S());
        skip = ODataHelper.hY(identity);
        if (!skip) {
          baseUri = baseUri + "@" + identity + "/";
        }
      }

      WriteServiceHeader(W);
      YR(context);
    }
    /// <summary> Returns the appropriate content type according to the requested format. </summary>
    ///  <returns> the content type </returns>
    protected internal override string GetContentType(ODataContext context) {
      ODataMessage request = context.p();
      string format = request.k("odata:format");
      string accept, contentType;
      bool skip = !StringHelper.S(format);
      if (!skip) {
        accept = context.I("").k("Accept");
        skip = StringHelper.S(accept);
        if (!skip) {
          skip = accept.IndexOf("application/xml") <= -1 && !(accept.IndexOf(
            "application/atom+xml") > -1);
          if (!skip) {
            contentType = "application/xml;charset=utf-8";
          }
          else {
            contentType = "application/atomsvc+xml;charset=utf-8";
          }

        }
        else {
          contentType = "application/atomsvc+xml;charset=utf-8";
        }

      }
      else {
        skip = !StringUtil.I(format, "xml") && !StringUtil.I(format, "application/atom+xml");
        if (!skip) {
          contentType = "application/xml;charset=utf-8";
        }
        else {
          contentType = "application/atomsvc+xml;charset=utf-8";
        }
      }

      return contentType;
    }
  }
}
