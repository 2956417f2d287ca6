/*
 * Writes the service document as JSON instead of the XML of ServiceDocumentWriter. The first
 * WriteResourceEntry call runs BeginDocument, which sets cvt and baseUri and calls the overridden
 * WriteServiceHeader. Each later entry is separated by a comma counted through entriesWritten, and
 * the base CompleteDocument finishes with WriteServiceFooter. Comparing e with ODataWriterBase.C,
 * v and b picks the header, entry and footer shapes.
 */
namespace SharePointConnector {
  internal sealed class JsonServiceDocumentWriter : ServiceDocumentWriter {
    int entriesWritten = 0;

    public override void WriteResourceEntry(ODataContext context, ODataMessage entry) {
      bool skip = cvt;
      if (!skip) {
        this.BeginDocument(context);
      }

      // Entries that are null, have a name for which ODataHelper.hY holds, or have kind
      // "FunctionImport" per StringHelper.p, are not written and are not counted.
      skip = entry == null || ODataHelper.hY(entry.k("odata:name")) || StringHelper.p(entry.k("odata:kind"),
        "FunctionImport");
      if (!skip) {
        skip = entriesWritten <= 0;
        if (!skip) {
          cvs.vc(",");
        }

        // Above ODataWriterBase.v an entry is an object with name, kind and url; above b it has
        // name and url only; otherwise it is just the escaped url string.
        skip = !(e > ODataWriterBase.v);
        string[] parts;
        if (!skip) {
          TextBuffer output = cvs;
          parts = new string[7];
          parts[0] = "{\"name\":\"";
          parts[1] = ValueEscaper.S(entry.k("odata:name"));
          parts[2] = "\",\"kind\":\"";
          parts[3] = ValueEscaper.S(entry.k("odata:kind"));
          parts[4] = "\",\"url\":\"";
          parts[5] = ValueEscaper.S(ODataHelper.hj(entry.k("odata:name")));
          parts[6] = "\"}";
          output.vc(string.Concat(parts));
        }
        else {
          skip = !(e > ODataWriterBase.b);
          if (!skip) {
            TextBuffer output = cvs;
            parts = new string[5];
            parts[0] = "{\"name\":\"";
            parts[1] = ValueEscaper.S(entry.k("odata:name"));
            parts[2] = "\",\"url\":\"";
            parts[3] = ValueEscaper.S(ODataHelper.hj(entry.k("odata:name")));
            parts[4] = "\"}";
            output.vc(string.Concat(parts));
          }
          else {
            cvs.vc("\"").vc(ValueEscaper.S(ODataHelper.hj(entry.k("odata:name")))).vc("\"");
          }

        }

        entriesWritten++;
      }

      YR(context);
    }
    protected internal override bool SupportsNestedResults() {
      bool supported = true;
      return supported;
    }
    protected internal override string GetContentType(ODataContext context) {
      string contentType = "application/json;charset=utf-8";
      return contentType;
    }
    protected internal override void WriteServiceHeader(string name) {
      // The header opens the array that WriteResourceEntry fills, with "value" for e above
      // ODataWriterBase.b and "EntitySets" otherwise.
      bool skip = !(e >= ODataWriterBase.C);
      if (!skip) {
        cvs.vc("{\"@odata.context\":\"" + baseUri + "$metadata\",\"value\":[");
      } else {
        skip = !(e > ODataWriterBase.b);
        if (!skip) {
          cvs.vc("{\"odata.metadata\":\"" + baseUri + "$metadata\",\"value\":[");
        }
        else {
          cvs.vc("{\r\n");
          cvs.vc("");
          cvs.vc("\"EntitySets\" : [\r\n");
        }
      }
    }
    protected internal override void WriteServiceFooter() {
      // The footer follows the same e above ODataWriterBase.b split as the header.
      bool skip = !(e > ODataWriterBase.b);
      if (!skip) {
        cvs.vc("]}");
      }
      else {
        cvs.vc("\r\n]");
        cvs.vc("\r\n}");
        cvs.vc("\r\n}");
      }
    }
  }
}
