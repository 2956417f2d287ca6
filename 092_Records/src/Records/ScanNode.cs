/*
 * Tree node with child nodes, a map from attribute keys to nodes, an index starting at -1, text
 * and a closed flag.
 */
using System;
using System.Xml.Xsl;
namespace Records {
  sealed class ScanNode {
    internal ItemList<ScanNode> Children;
    internal KeyValueStore<object,ScanNode> Attributes;
    internal Int32 Index;
    internal String Text;
    internal Boolean IsClosed;
    public ScanNode () {
      Children = new ItemList<ScanNode>();
      Attributes = new KeyValueStore<Object,ScanNode>();
      Index=-1;
      Text="";
      IsClosed=false;
    }
  }
}
