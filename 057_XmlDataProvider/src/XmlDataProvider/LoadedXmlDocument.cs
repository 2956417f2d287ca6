/*
 * An XML document that keeps the uri it came from and applies ResolveXPathOnSet=False and a
 * PreserveWhitespace setting when it is built. LookupMapping scans entries in index order and
 * returns the first one that matches the key, or null for an empty key or when nothing matches.
 */
namespace XmlDataProvider {
internal class LoadedXmlDocument  : DocumentBase, IXmlDocument {
public LoadedXmlDocument(string uri,bool preserveWhitespace){
  documentUri= uri;
  this.E(true);
  this.V("ResolveXPathOnSet=False");
  this.V(("PreserveWhitespace=" + StringHelper.Ln(preserveWhitespace)));
}
protected internal string documentUri= null;
public string LookupMapping(string key){
  if (StringHelper.LJ(key)) {
    return null;
  }
  int count= this.u();
  for (int i= 0;(i < count);i += 1) {
    if (PathComparer.q(key, this.K(i))) {
      return this.w(i);
    }
  }

  return null;
}
public bool MatchesUri(string uri){
  // The comparison is exact, and a document with no uri matches nothing.
  return (documentUri != null) && (documentUri.Equals(uri));
}
}
}
