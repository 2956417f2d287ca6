/*
 * Streams an XML source and reports the elements whose element path matches a fixed list of name
 * segments, without an XPath query over a loaded tree. StartElement records the name and sibling
 * position at each depth. EndElement checks for a match at exactly the segment depth, builds a
 * positional path, sets xpath and xname and calls CJ. RunLoad prepares the arrays and points _xml
 * at the tracker during the load, restoring the previous value afterwards.
 */
using System;

namespace XmlDataProvider {
internal sealed class XPathRowTracker  : LoadedXmlDocument {
public XPathRowTracker(string uri,bool preserveWhitespace,string[] pathSegments): base (uri, preserveWhitespace){
  this.segments= pathSegments;
}
private IExecutionContext context= null;
private string[] segments= null;
private string[] currentNames= null;
private int[] positions= null;
private int[] matchCounts= null;
private ValueJoiner pathBuilder= new ValueJoiner();
private bool recurse= false;
private int depth= 0;
public void RunLoad(IExecutionContext executionContext,object previous,bool recurseNodes,bool fromUri){
  this.context= executionContext;
  this.recurse= recurseNodes;
  this.currentNames= new string[this.segments.Length];
  // positions has one extra slot so StartElement can clear the child counter at depth + 1 even at
  // the deepest segment.
  this.positions= new int[this.segments.Length + 1];
  this.matchCounts= new int[this.segments.Length];
  positions[0]= matchCounts[0]= 0;
  this.depth= 0;
  try {
    executionContext.JW("_xml", this);
    if (fromUri) {
      this.im(this.documentUri);
    } else {
      this.z(this.documentUri);
    }
    this.c();
  } finally {
    executionContext.JW("_xml", previous);
  }
}
public override void StartElement(string prefix,string namespaceUri,string name,bool empty){
  if (depth < this.segments.Length) {
    this.currentNames[depth]= name;
    // Positions count every sibling at a depth whatever its name, so a matching element that is
    // the third child gets position 3.
    this.positions[depth]++;
    this.positions[depth + 1]= 0;
    if (!this.recurse && name.Equals(segments[depth])) {
      this.matchCounts[depth]++;
    }
  }
  this.depth++;
}
public override void EndElement(string prefix,string namespaceUri,string name,bool empty){
  if (this.IsRowMatch()) {
    this.pathBuilder.y(0);
    this.pathBuilder.CX('/');
    for (int i= 0;(i < segments.Length);i += 1) {
      this.pathBuilder.CX('[').CX(positions[i]).CX("]/");
    }
    string path= this.pathBuilder.ToString();
    this.Jt(path);
    try {
      try {
        this.context.Jf("xpath", path);
        this.context.Jf("xname", name);
        this.context.CJ();
      } catch (Exception ex) {
        throw new Exception(StringHelper.VV(ex));
      }
    } finally {
      this.Jt(path);
    }
    this.ii(false);
  }
  this.depth--;
}
private bool IsRowMatch(){
  // Only elements closing at exactly the segment depth are checked: with segments {a, b}, b inside
  // a is reported and deeper elements are not.
  if (this.depth != this.segments.Length) {
    return false;
  }
  for (int i= 0;(i < segments.Length);i += 1) {
    // Without recurse, each segment except the last must have matched its name at most once at its
    // depth, and these counts are never reset. So once a second parent with the same name appears,
    // no further rows match; the last segment may repeat freely.
    if (!(segments[i].Equals(currentNames[i]) && (this.recurse || i >= segments.Length - 1 || matchCounts[i] <= 1))) {
      return false;
    }
  }
  return true;
}
}
}
