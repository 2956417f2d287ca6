/*
 * Reads values from an XML document found by the handle input, using the map:* entries: each
 * entry's name is the output name and its value is a path relative to a base path. Base paths come
 * from the repeatelement inputs, either as an empty path or as the matches XmlPathQuery.c returns,
 * and each entry is read at base path plus relative path. In ITEM repeat mode CJ runs once per
 * base path and only non-null values are set; otherwise values go in by index and CJ runs once at
 * the end.
 */
namespace XmlDataProvider {
internal class DomGetOperation  : ICommand {
public string GetDescription(){
  return @"";
}
public void Execute(IExecutionContext context){
  IXmlDocument document= XmlHandleRegistry.GetReaderHandle(context, context.Ys("handle"));
  SeenSet map= StringHelper.ad(context.Cg(), "map:*");
  if (map.T() == 0) {
    throw new ProviderException("DOMGet", "At least one entry for map:* required by DOMGet operation");
  }

  ObservableList<string> basePaths= new ObservableList<string>();
  if (context.YJ("repeatelement") > 0) {
    bool recurse= StringHelper.bF(context.Ys("recursenodes"), false);
    for (int i= 0;(i < context.YJ("repeatelement"));i += 1) {
      string repeatElement= StringHelper.bt(context.Jb("repeatelement", i), "");
      if (StringHelper.LJ(repeatElement)) {
        basePaths.Add("");
      } else {
        basePaths.T(XmlPathQuery.c(document, repeatElement, recurse));
      }
    }
  } else {
    basePaths.Add("");
  }

  bool itemMode= StringHelper.bo(StringHelper.bt(context.Ys("repeatmode"), "ITEM"), "ITEM");
  for (int index= 0;(index < basePaths.H());index += 1) {
    string basePath= basePaths.P(index);
    // An empty base path stays empty so relative paths are used unchanged; any other path gets a
    // trailing slash, so "/a/b" plus "c" reads "/a/b/c".
    if (!(StringHelper.LJ(basePath) || basePath.EndsWith("/"))) {
      basePath= (basePath + "/");
    }
    KeyEnumerator keys= map.S();
    while (keys.Zp()) {
      string name= (string)keys.ZQ();
      string relativePath= (string)map.H(name);
      string value= XmlHandleRegistry.ReadXPathValue(document, basePath + relativePath);
      if (itemMode) {
        if (value != null) {
          context.Jf(name, value);
        }
      } else {
        // A missing value becomes "" here, so every index keeps an entry for every map name.
        context.gf(name, (value == null) ? "" : value, index);
      }
    }
    if (itemMode) {
      context.CJ();
    }
  }
  if (!itemMode) {
    context.CJ();
  }
}

}
}
