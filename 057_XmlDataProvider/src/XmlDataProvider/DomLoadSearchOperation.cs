/*
 * Runs an XPath search and, for each match, sets xpath and xname on the context and calls CJ. The
 * document stored under _xml is reused when its MatchesUri agrees with the uri or text input.
 * Otherwise a tracker from CreateTracker streams the source, or a handle is opened for the search
 * and closed after it. While the matches are walked, _xml points at the searched document, and a
 * finally block restores the previous value.
 */
namespace XmlDataProvider {
internal class DomLoadSearchOperation  : ICommand {
public string GetDescription(){
  return @"";
}
public void Execute(IExecutionContext context){
  string xpath= context.Ys("xpath");
  if (StringHelper.LJ(xpath)) {
    throw new ProviderException("DOMSearch", "XPath required by DOMSearch operation");
  }

  string handle= null;
  bool recurse= StringHelper.bF(context.Ys("recursenodes"), false);
  object previous= context.Yb("_xml");
  IXmlDocument document= ((IXmlDocument)(previous));
  string uri= context.Ys("uri");
  string text= context.Ys("text");
  if (!(StringHelper.LJ(uri))) {
    // The stored document is reused only when it was loaded from this exact uri, so a repeat
    // search does not reopen it.
    if (!((document != null) && document.MatchesUri(uri))) {
      XPathRowTracker tracker= CreateTracker(context, uri);
      if (tracker != null) {
        // The tracker does its own matching while it loads and then returns, so no handle is
        // opened in this case.
        tracker.RunLoad(context, previous, recurse, true);
        return ;
      }
      handle= XmlHandleRegistry.OpenHandle(1, uri, context.Ys("schemafile"), context);
      document= XmlHandleRegistry.GetReaderHandle(context, handle);
    }
  } else {
    if (!(StringHelper.LJ(text))) {
      if (!((document != null) && document.MatchesUri(text))) {
        XPathRowTracker tracker= CreateTracker(context, text);
        if (tracker != null) {
          tracker.RunLoad(context, previous, recurse, false);
          return ;
        }
        handle= XmlHandleRegistry.OpenHandle(3, text, context.Ys("schemafile"), context);
        document= XmlHandleRegistry.GetReaderHandle(context, handle);
      }
    } else {
      if (document == null) {
        throw new ProviderException("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
      }
    }
  }

  try {
    // A newly opened handle starts from "/", while a reused document keeps its own current
    // position so it can be put back after each match.
    string currentPath= (handle == null) ? (document.vm()) : ("/");
    ObservableList<string> matches= XmlPathQuery.c(document, xpath, recurse);
    context.JW("_xml", document);
    try {
      for (int i= 0;(i < matches.H());i += 1) {
        document.Jt(matches.P(i));
        context.Jf("xpath", matches.P(i));
        context.Jf("xname", document.vk());
        context.CJ();
        if (currentPath != null) {
          document.Jt(currentPath);
        }
      }
    } finally {
      if (currentPath != null) {
        document.Jt(currentPath);
      }
      context.JW("_xml", previous);
    }
  } finally {
    if (handle != null) {
      XmlHandleRegistry.CloseHandle(handle);
    }
  }

}
private static XPathRowTracker CreateTracker(IExecutionContext context, string source){
  string xpath= context.Ys("xpath");
  // Only plain absolute paths with at least two steps can be streamed: "/a/b" passes, while "/a",
  // "a/b", "/a[1]/b" and "/a/@id" return null and fall back to a full load.
  if (StringHelper.LJ(xpath) || xpath[0] != '/' || xpath.LastIndexOf('/') <= 1 || xpath.IndexOf('[') >= 0 || xpath.IndexOf('@') >= 0) {
    return null;
  }
  string[] segments= StringHelper.lO(PathComparer.P(xpath, 1), true, '/');
  // With one segment or none, null is returned, so every tracker has at least two segments to
  // match.
  if (segments == null || segments.Length <= 1) {
    return null;
  }
  return new XPathRowTracker(source, StringHelper.bF(context.Ys("preservewhitespace"), false), segments);
}

}
}
