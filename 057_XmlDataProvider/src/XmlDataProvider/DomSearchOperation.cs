/*
 * Runs an XPath search and reports each match by setting xpath and calling CJ. When a handle input
 * is given, its registered reader is searched directly and only xpath is set. Otherwise the
 * document stored under _xml is reused when MatchesUri agrees with the uri or text input, or a
 * temporary handle is opened. In that path _xml points at the document during the loop and xname
 * is set too. A finally block restores the previous _xml and closes any handle this method opened.
 */
namespace XmlDataProvider {
internal class DomSearchOperation  : ICommand {
public string GetDescription(){
  return @"";
}
public void Execute(IExecutionContext context){
  bool recurse= StringHelper.bF(context.Ys("recursenodes"), false);
  string xpath= context.Ys("xpath");
  if (StringHelper.LJ(xpath)) {
    throw new ProviderException("DOMSearch", "XPath required by DOMSearch operation");
  }
  // Trimming comes after the empty check, so surrounding spaces never reach XmlPathQuery.c.
  xpath= xpath.Trim();

  string handle= context.Ys("handle");
  if (!(StringHelper.LJ(handle))) {
    ObservableList<string> found= XmlPathQuery.c(XmlHandleRegistry.GetReaderHandle(context, handle), xpath, recurse);
    for (int i= 0;(i < found.H());i += 1) {
      context.Jf("xpath", found.P(i));
      context.CJ();
    }
    return ;
  }
  // Reset so that the final block closes only a handle opened below; a supplied handle has already
  // returned above.
  handle= null;
  object previous= context.Yb("_xml");
  IXmlDocument document= ((IXmlDocument)(previous));
  string uri= context.Ys("uri");
  string text= context.Ys("text");
  if (!(StringHelper.LJ(uri))) {
    if (!((document != null) && document.MatchesUri(uri))) {
      handle= XmlHandleRegistry.OpenHandle(1, uri, context.Ys("schemafile"), context);
      document= XmlHandleRegistry.GetReaderHandle(context, handle);
    }
  } else {
    if (!(StringHelper.LJ(text))) {
      if (!((document != null) && document.MatchesUri(text))) {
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
    string currentPath= (handle == null) ? (document.vm()) : ("/");
    ObservableList<string> matches= XmlPathQuery.c(document, xpath, recurse);
    context.JW("_xml", document);
    try {
      for (int i= 0;(i < matches.H());i += 1) {
        document.Jt(matches.P(i));
        context.Jf("xpath", matches.P(i));
        context.Jf("xname", document.vk());
        context.CJ();
        // Restoring after each match puts the document back at its starting position before the
        // next match is visited.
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

}
}
